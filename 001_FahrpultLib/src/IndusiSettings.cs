/*
 * Decodes train-protection settings, including three nested TrainData blocks, from tagged binary
 * fields and merges snapshots into a bound instance. The reading constructor and Append both go
 * through ReadData, so Append can layer a later record onto an existing object: fields present in
 * that record overwrite, and the rest keep their values. Merge copies a decoded snapshot through
 * the notifying setters and updates nested TrainData objects in place rather than replacing them.
 */
using System.IO;
using System.Text;
using SolnetroLib;

namespace FahrpultLib
{
	public class IndusiSettings : NotifyPropertyChangedBase, IStatusComponent
	{
		#region Properties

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
		
		public bool Hauptschalter
		{
			get
			{
				return _hauptschalter;
			}
			private set
			{
				if (_hauptschalter != value)
				{
					_hauptschalter = value;
					OnPropertyChanged("Hauptschalter");
				}
			}
		}
		
		public bool Stoerschalter
		{
			get
			{
				return _stoerschalter;
			}
			private set
			{
				if (_stoerschalter != value)
				{
					_stoerschalter = value;
					OnPropertyChanged("Stoerschalter");
				}
			}
		}
		
		public bool Luftabsperrhahn
		{
			get
			{
				return _luftabsperrhahn;
			}
			private set
			{
				if (_luftabsperrhahn != value)
				{
					_luftabsperrhahn = value;
					OnPropertyChanged("Luftabsperrhahn");
				}
			}
		}
		
		public string TfNumber
		{
			get
			{
                return _tfNumber;
			}
			private set
			{
				if (_tfNumber != value)
				{
                    _tfNumber = value;
				    OnPropertyChanged("TfNumber");
				}
			}
		}
		
		public string TrainNumber
		{
			get
			{
                return _trainNumber;
			}
			private set
			{
				if (_trainNumber != value)
				{
                    _trainNumber = value;
				    OnPropertyChanged("TrainNumber");
				}
			}
		}
		
		public TrainData BasicData
		{
			get
			{
				return _basicData;
			}
			private set
			{
				if (_basicData != value)
				{
					_basicData = value;
					OnPropertyChanged("BasicData");
				}
			}
		}

		public TrainData ReservedTrainData
		{
			get
			{
				return _reservedTrainData;
			}
			private set
			{
				if (_reservedTrainData != value)
				{
					_reservedTrainData = value;
					OnPropertyChanged("ReservedTrainData");
				}
			}
		}

		public TrainData CurrentTrainData
		{
			get
			{
				return _currentTrainData;
			}
			private set
			{
				if (_currentTrainData != value)
				{
					_currentTrainData = value;
					OnPropertyChanged("CurrentTrainData");
				}
			}
		}

		#endregion
		
		#region Fields
		
		private Zugart _zugart;
		private bool _hauptschalter;
		private bool _stoerschalter;
		private bool _luftabsperrhahn;
	    private string _tfNumber;
	    private string _trainNumber;
		private TrainData _basicData;
		private TrainData _reservedTrainData;
		private TrainData _currentTrainData;
		
		#endregion

        /// <summary>
        /// Creates an empty instance with null strings and no train data, ready to be filled by
        /// Merge.
        /// </summary>
        internal IndusiSettings() { }
	    internal IndusiSettings(BinaryReader br)
		{
			ReadData(br);
		}

        internal void Append(BinaryReader br)
        {
            ReadData(br);
        }
		
		public void Merge(IStatusComponent source)
		{
			var istd = source as IndusiSettings;
			if (istd != null)
			{
				Zugart = istd._zugart;
				Hauptschalter = istd._hauptschalter;
				Stoerschalter = istd._stoerschalter;
				Luftabsperrhahn = istd._luftabsperrhahn;
				TfNumber = istd._tfNumber;
				TrainNumber = istd._trainNumber;
				// Train data is merged into the existing object, so anything bound to BasicData
				// keeps its reference; a target without one first gets an empty TrainData, and
				// that assignment raises its own change notice. A null source block leaves the
				// target's block untouched, whereas the two strings above are copied even when
				// null.
				if (istd._basicData != null)
				{
					if (_basicData == null)
						BasicData = new TrainData();
					_basicData.Merge(istd._basicData);
				}
				if (istd._reservedTrainData != null)
				{
					if (_reservedTrainData == null)
						ReservedTrainData = new TrainData();
					_reservedTrainData.Merge(istd._reservedTrainData);
				}
				if (istd._currentTrainData != null)
				{
					if (_currentTrainData == null)
						CurrentTrainData = new TrainData();
					_currentTrainData.Merge(istd._currentTrainData);
				}
			}
		}

    	/// <summary>
    	/// Uses the same framing as the other readers: an Int32 length including the 2-byte id, an
    	/// Int16 id and the payload, repeated until a negative length, after which the stream is
    	/// moved back onto that marker.
    	/// </summary>
    	private void ReadData(BinaryReader br)
    	{
    		int headerLength = br.ReadInt32();
			while (headerLength >= 0)
			{
				switch (br.ReadInt16())
				{
					case 1:
						_zugart = (Zugart) br.ReadByte();
						break;
						
					case 2:
						// A length of exactly 2 means an empty string field; it is ignored, so the
						// previous number stays. Otherwise the remaining bytes are decoded as
						// Windows-1252 text, so a length of 7 gives a 5-byte string.
						if (headerLength > 2)
							_tfNumber = BinaryReaderEx.ReadString(br, headerLength - 2, Encoding.GetEncoding(1252));
						break;
						
					case 3:
						if (headerLength > 2)
							_trainNumber = BinaryReaderEx.ReadString(br, headerLength - 2, Encoding.GetEncoding(1252));
						break;
						
					case 4:
						// The nested reader stops on its own negative marker and rewinds onto it,
						// so the following ReadInt32 consumes that marker before this loop reads
						// its next length.
						_basicData = new TrainData(br);
						br.ReadInt32();
						break;
						
					case 5:
						_reservedTrainData = new TrainData(br);
						br.ReadInt32();
						break;
						
					case 6:
						_currentTrainData = new TrainData(br);
						br.ReadInt32();
						break;
						
					case 7:
						// As in the other status readers, only the byte value 2 counts as true.
						_hauptschalter = br.ReadByte() == 2;
						break;
						
					case 8:
						_stoerschalter = br.ReadByte() == 2;
						break;
						
					case 9:
						_stoerschalter = br.ReadByte() == 2;
						break;
						
					case 10:
						_luftabsperrhahn = br.ReadByte() == 2;
						break;
						
					default:
						br.Skip(headerLength - 2);
						break;
				}
				headerLength = br.ReadInt32();
			}
			br.BaseStream.Seek(-4, SeekOrigin.Current);
    	}
	}
}
