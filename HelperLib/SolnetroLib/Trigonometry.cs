using System;

namespace SolnetroLib
{
	public static class Trigonometry
	{
		/// <summary>
		/// Converts degrees to radians, e.g. 180 gives π.
		/// </summary>
		public static double Radians(double degrees)
		{
			return degrees * Math.PI / 180.0;
		}
	}
}
