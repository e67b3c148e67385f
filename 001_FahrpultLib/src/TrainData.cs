/*
 * Holds one set of train data decoded from tagged binary fields, as read for the nested blocks in
 * IndusiSettings. The reading constructor stops on the negative length marker and rewinds onto it,
 * leaving the caller to consume it. Merge copies a decoded set into a bound instance and raises
 * change notification only for values that differ.
 */
using System.IO;
using SolnetroLib;

namespace FahrpultLib
{
	public class TrainData : NotifyPropertyChangedBase, IStatusComponent
	{
		#region Properties

		public uint BRH
		{
			get
			{
				return _brh;
			}
			private set
			{
				if (_brh != value)
				{
					_brh = value;
					OnPropertyChanged("BRH");
				}
			}
		}
		
		public uint BRA
		{
			get
			{
				return _bra;
			}
			private set
			{
				if (_bra != value)
				{
					_bra = value;
					OnPropertyChanged("BRA");
				}
			}
		}
		
		public uint ZugLaenge
		{
			get
			{
				return _zugLaenge;
			}
			private set
			{
				if (_zugLaenge != value)
				{
					_zugLaenge = value;
					OnPropertyChanged("ZugLaenge");
				}
			}
		}
		
		public uint VMZ
		{
			get
			{
				return _vmz;
			}
			private set
			{
				if (_vmz != value)
				{
					_vmz = value;
					OnPropertyChanged("VMZ");
				}
			}
		}
		
		public Zugart Zugart
		{
			get
			{
                return _zugart;
			}
			private set
			{
				if (_zugart != value)
				{
                    _zugart = value;
				    OnPropertyChanged("Zugart");
				}
			}
		}

        public IndusiModus Modus
        {
            get
            {
                return _modus;
            }
            private set
            {
                if (_modus != value)
                {
                    _modus = value;
                    OnPropertyChanged("Modus");
                }
            }
        }
		#endregion

		#region Fields
		
				
		private uint _brh;
		private uint _bra;
		private uint _zugLaenge;
		private uint _vmz;
		private Zugart _zugart;
        private IndusiModus _modus;
		
		#endregion

        /// <summary>
        /// Empty instance that IndusiSettings.Merge uses as a target before the first merge.
        /// </summary>
        internal TrainData() { }
		internal TrainData(BinaryReader br)
		{
			// Each field is an Int32 length covering the 2-byte id and the payload, an Int16 id,
			// then the payload. Ids 1 to 4 read 16-bit unsigned values widened to uint.
			int headerLength = br.ReadInt32();
			while (headerLength >= 0)
			{
				switch (br.ReadInt16())
				{
					case 1:
						 _brh = br.ReadUInt16();
						 break;
					case 2:
						 _bra = br.ReadUInt16();
						 break;
					case 3:
						 _zugLaenge = br.ReadUInt16();
						 break;
					case 4:
						 _vmz = br.ReadUInt16();
						 break;
					case 5:
						 _zugart = (Zugart) br.ReadByte();
						 break;
                    case 6:
                        // The mode is read only when the field carries exactly one payload byte;
                        // other lengths are skipped.
                        if (headerLength == 3)
                            _modus = (IndusiModus) br.ReadByte();
                        else
                            br.Skip(headerLength - 2);
                        break;
					default:
						// Unknown ids skip their payload, whose size is the header length minus
						// the 2-byte id.
						br.Skip(headerLength - 2);
						break;
				}
				headerLength = br.ReadInt32();
			}
			br.BaseStream.Seek(-4, SeekOrigin.Current);
		}
		
		/// <summary>
		/// Copies all six values. A decoded set that lacked a field holds zero for it, so that
		/// value in the target is reset to zero.
		/// </summary>
		public void Merge(IStatusComponent source)
		{
			var td = source as TrainData;
			if (td != null)
			{
				BRH = td._brh;
				BRA = td._bra;
				ZugLaenge = td._zugLaenge;
				VMZ = td._vmz;
				Zugart = td._zugart;
				Modus = td._modus;
			}
		}
	}
}
