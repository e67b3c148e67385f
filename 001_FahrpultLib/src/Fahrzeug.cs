/*
 * Holds four vehicle status values decoded from a tagged binary record and pushes later snapshots
 * into one long-lived instance. The constructor decodes a fresh snapshot, and Merge copies it
 * through the private setters, which raise change notification only for values that differ.
 */
using System.IO;
using SolnetroLib;

namespace FahrpultLib
{
	public class Fahrzeug : NotifyPropertyChangedBase, IStatusComponent
	{
		#region Properties

		public GrundNullstellungszwang NullstellungsZwang
		{
			get
			{
				return _nullstellungsZwang;
			}
			private set
			{
				if (_nullstellungsZwang != value)
				{
					_nullstellungsZwang = value;
					OnPropertyChanged("NullstellungsZwang");
				}
			}
		}
		
		public GrundTraktionssperre Traktionssperre
		{
			get
			{
				return _traktionssperre;
			}
			private set
			{
				if (_traktionssperre != value)
				{
					_traktionssperre = value;
					OnPropertyChanged("Traktionssperre");
				}
			}
		}
		
		public bool Fahrschalter
		{
			get
			{
				return _fahrschalter;
			}
			private set
			{
				if (_fahrschalter != value)
				{
					_fahrschalter = value;
					OnPropertyChanged("Fahrschalter");
				}
			}
		}

		public bool DynamischeBremse
		{
			get
			{
				return _dynamischeBremse;
			}
			private set
			{
				if (_dynamischeBremse != value)
				{
					_dynamischeBremse = value;
					OnPropertyChanged("DynamischeBremse");
				}
			}
		}

		#endregion
		
		#region Fields

		private GrundNullstellungszwang _nullstellungsZwang;
		private GrundTraktionssperre _traktionssperre;
		private bool _fahrschalter;
		private bool _dynamischeBremse;
		
		#endregion
		
		/// <summary>
		/// Each field is an Int32 length counting the 2-byte id plus the payload, then an Int16 id,
		/// then the payload; reading stops at a negative length. Known ids read a fixed-size
		/// payload whatever the length says.
		/// </summary>
		public Fahrzeug(BinaryReader br)
		{
			int headerLength = br.ReadInt32();
			while (headerLength >= 0)
			{
				switch (br.ReadInt16())
				{
					case 1:
						_nullstellungsZwang = (GrundNullstellungszwang) br.ReadUInt16();
						break;
					case 2:
						_traktionssperre = (GrundTraktionssperre) br.ReadUInt16();
						break;
					case 3:
						// The flag is true only for the byte value 2; 0, 1 or any other value
						// gives false.
						_fahrschalter = (br.ReadByte() == 2);
						break;
					case 4:
						_dynamischeBremse = (br.ReadByte() == 2);
						break;
					default:
						br.Skip(headerLength - 2);
						break;
				}
				headerLength = br.ReadInt32();
			}
			// Steps back over the negative length so the caller still finds that end marker; the
			// stream must support seeking.
			br.BaseStream.Seek(-4, SeekOrigin.Current);
		}
		
		public void Merge(IStatusComponent source)
		{
			var f = source as Fahrzeug;
			if (f != null)
			{
				NullstellungsZwang = f._nullstellungsZwang;
				Traktionssperre = f._traktionssperre;
				Fahrschalter = f._fahrschalter;
				DynamischeBremse = f._dynamischeBremse;
			}
		}
	}
}
