using System.IO;
using System.Text;
using SolnetroLib;

namespace FahrpultLib
{
	/// <summary>
	/// Door system state; parsed once from a message, then copied into a long-lived instance by
	/// Merge so bindings see only changes.
	/// </summary>
	public class Tueren : NotifyPropertyChangedBase, IStatusComponent
	{
		#region Properties

		public string Bauart
		{
			get { return _bauart; }
			private set
			{
				if (_bauart != value)
				{
					_bauart = value;
					OnPropertyChanged("Bauart");
				}
			}
		}

		public bool Links
		{
			get { return _links; }
			private set
			{
				if (_links != value)
				{
					_links = value;
					OnPropertyChanged("Links");
				}
			}
		}

		public bool Rechts
		{
			get { return _rechts; }
			private set
			{
				if (_rechts != value)
				{
					_rechts = value;
					OnPropertyChanged("Rechts");
				}
			}
		}

		public bool Traktionssperre
		{
			get { return _traktionssperre; }
			private set
			{
				if (_traktionssperre != value)
				{
					_traktionssperre = value;
					OnPropertyChanged("Traktionssperre");
				}
			}
		}

		#endregion

		private string _bauart;
		private bool _links, _rechts, _traktionssperre;

		public Tueren()
		{
		}

		/// <summary>
		/// Reads tagged fields until a negative length, which is left unread for the caller. Links
		/// and Rechts are true while that side's doors are open.
		/// </summary>
		internal Tueren(BinaryReader br)
		{
			int headerLength = br.ReadInt32();
			while (headerLength >= 0)
			{
				switch (br.ReadInt16())
				{
					case 1:
						if (headerLength > 2)
							_bauart = BinaryReaderEx.ReadString(br, headerLength - 2, Encoding.GetEncoding(1252));
						break;
					case 2:
						_links = br.ReadByte() != 0;
						break;
					case 3:
						_rechts = br.ReadByte() != 0;
						break;
					case 4:
						_traktionssperre = br.ReadByte() != 0;
						break;
					default:
						br.Skip(headerLength - 2);
						break;
				}
				headerLength = br.ReadInt32();
			}
			br.BaseStream.Seek(-4, SeekOrigin.Current);
		}

		public void Merge(IStatusComponent source)
		{
			var t = source as Tueren;
			if (t != null)
			{
				if (t._bauart != null)
					Bauart = t._bauart;
				Links = t._links;
				Rechts = t._rechts;
				Traktionssperre = t._traktionssperre;
			}
		}
	}
}
