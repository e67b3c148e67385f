/*
 * Holds the Sifa state read from a binary message. The internal constructor fills the fields from
 * length-prefixed, id-tagged attributes, and Merge then copies them into a long-lived instance
 * through the private setters, which raise PropertyChanged only when a value differs.
 */
using System.IO;
using System.Text;
using SolnetroLib;

namespace FahrpultLib
{
	/// <summary>
	/// Sifa (vigilance device) state; parsed once from a message, then copied into a long-lived
	/// instance by Merge so bindings see only changes.
	/// </summary>
	public class Sifa : NotifyPropertyChangedBase, IStatusComponent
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

		public bool Leuchtmelder
		{
			get { return _leuchtmelder; }
			private set
			{
				if (_leuchtmelder != value)
				{
					_leuchtmelder = value;
					OnPropertyChanged("Leuchtmelder");
				}
			}
		}

		public bool Hupe
		{
			get { return _hupe; }
			private set
			{
				if (_hupe != value)
				{
					_hupe = value;
					OnPropertyChanged("Hupe");
				}
			}
		}

		public bool Stoerschalter
		{
			get { return _stoerschalter; }
			private set
			{
				if (_stoerschalter != value)
				{
					_stoerschalter = value;
					OnPropertyChanged("Stoerschalter");
				}
			}
		}

		#endregion

		private string _bauart;
		private bool _leuchtmelder, _hupe, _stoerschalter;

		public Sifa()
		{
		}

		/// <summary>
		/// Reads tagged fields until a negative length, which is left unread for the caller.
		/// </summary>
		internal Sifa(BinaryReader br)
		{
			int headerLength = br.ReadInt32();
			while (headerLength >= 0)
			{
				// Each attribute is an int32 length that counts the two id bytes, then an int16
				// id, then the value; for example, a length of 7 under id 1 means five bytes of
				// name.
				switch (br.ReadInt16())
				{
					case 1:
						// A length of exactly 2 carries no text and leaves _bauart null.
						if (headerLength > 2)
							_bauart = BinaryReaderEx.ReadString(br, headerLength - 2, Encoding.GetEncoding(1252));
						break;
					case 2:
						_leuchtmelder = br.ReadByte() != 0;
						break;
					case 3:
						_hupe = br.ReadByte() != 0;
						break;
					case 4:
						_stoerschalter = br.ReadByte() != 0;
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
			var sifa = source as Sifa;
			if (sifa != null)
			{
				// A message without a name leaves _bauart null, so the old name stays. The flags
				// are always copied, and any flag absent from the message becomes false.
				if (sifa._bauart != null)
					Bauart = sifa._bauart;
				Leuchtmelder = sifa._leuchtmelder;
				Hupe = sifa._hupe;
				Stoerschalter = sifa._stoerschalter;
			}
		}
	}
}
