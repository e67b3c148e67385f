using System.IO;
using SolnetroLib;

namespace FahrpultLib
{
	/// <summary>
	/// Train protection (Zugbeeinflussung): its settings and its running data, each arriving as a
	/// child node (2 settings, 3 running data).
	/// </summary>
	public class TrainInfluence : NotifyPropertyChangedBase, IStatusComponent
	{
		public IndusiSettings IndusiSettings
		{
			get { return _indusiSettings; }
		}

		public IndusiRunningData IndusiRunningData
		{
			get { return _indusiRunningData; }
		}

		private IndusiSettings _indusiSettings;
		private IndusiRunningData _indusiRunningData;

		public TrainInfluence()
		{
		}

		/// <summary>
		/// Reads the child nodes until a negative length, which is left unread for the caller.
		/// Further settings nodes are appended to the first one; other attributes are skipped.
		/// </summary>
		internal TrainInfluence(BinaryReader br)
		{
			int headerLength = br.ReadInt32();
			while (headerLength >= 0)
			{
				short id = br.ReadInt16();
				if (headerLength > 0)
					br.Skip(headerLength - 2);
				else
				{
					if (id == 2 && _indusiSettings == null)
						_indusiSettings = new IndusiSettings(br);
					else if (id == 2)
						_indusiSettings.Append(br);
					else if (id == 3)
						_indusiRunningData = new IndusiRunningData(br);
					// Consumes the end marker of the child node that its parser left unread.
					br.ReadInt32();
				}
				headerLength = br.ReadInt32();
			}
			br.BaseStream.Seek(-4, SeekOrigin.Current);
		}

		/// <summary>
		/// Merges both parts into the existing objects so bindings to them stay valid; a part the
		/// source lacks keeps its old data.
		/// </summary>
		public void Merge(IStatusComponent source)
		{
			var ti = source as TrainInfluence;
			if (ti == null)
				return;
			if (ti._indusiSettings != null)
			{
				if (_indusiSettings == null)
				{
					_indusiSettings = new IndusiSettings();
					OnPropertyChanged("IndusiSettings");
				}
				_indusiSettings.Merge(ti._indusiSettings);
			}
			if (ti._indusiRunningData != null)
			{
				bool changed = _indusiRunningData == null;
				if (changed)
					_indusiRunningData = new IndusiRunningData();
				System.ComponentModel.PropertyChangedEventHandler handler = (s, e) => changed = true;
				_indusiRunningData.PropertyChanged += handler;
				_indusiRunningData.Merge(ti._indusiRunningData);
				_indusiRunningData.PropertyChanged -= handler;
				if (changed)
					OnPropertyChanged("IndusiRunningData");
			}
		}
	}
}
