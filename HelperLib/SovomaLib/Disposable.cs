using System;
using System.Threading;

namespace SovomaLib
{
	/// <summary>
	/// Base of the disposable classes: Dispose() calls the virtual Dispose(true), which subclasses
	/// override.
	/// </summary>
	public abstract class Disposable : IDisposable
	{
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Disposes the object a field holds and sets the field to null; a null field is left alone.
		/// </summary>
		public static void Dispose<T>(ref T obj) where T : class, IDisposable
		{
			Interlocked.Exchange(ref obj, null)?.Dispose();
		}
	}
}
