namespace SovomaLib
{
	/// <summary>
	/// One instance of T per process, created on first use of Instance.
	/// </summary>
	public abstract class Singleton<T> : Disposable where T : Singleton<T>, new()
	{
		private static readonly object _lock = new object();
		private static T _instance;

		public static T Instance
		{
			get
			{
				lock (_lock)
				{
					return _instance ??= new T();
				}
			}
		}

		/// <summary>
		/// True when the instance has been created.
		/// </summary>
		public static bool CheckInstance()
		{
			lock (_lock)
			{
				return _instance != null;
			}
		}
	}
}
