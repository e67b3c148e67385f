using System;
using System.Collections.Generic;
using System.Linq;

namespace SolnetroLib.Utilities
{
	public static class EnumerableEx
	{
		/// <summary>
		/// Returns the matching items as a new list, so the source may be changed while the result
		/// is iterated.
		/// </summary>
		public static List<T> FindAll<T>(this IEnumerable<T> source, Predicate<T> match)
		{
			return source.Where(item => match(item)).ToList();
		}
	}
}
