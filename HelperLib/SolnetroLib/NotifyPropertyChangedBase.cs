/*
 * Base class for property-change notification. OnPropertyChanged reads the handler once, so every
 * given name goes to the same subscribers; with no subscribers it does nothing.
 */
using System.ComponentModel;

namespace SolnetroLib
{
	public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged once for each name.
		/// </summary>
		protected void OnPropertyChanged(params string[] propertyNames)
		{
			var handler = PropertyChanged;
			if (handler == null)
				return;
			foreach (var name in propertyNames)
				handler(this, new PropertyChangedEventArgs(name));
		}
	}
}
