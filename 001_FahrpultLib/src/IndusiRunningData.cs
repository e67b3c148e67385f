using System.IO;
using SolnetroLib;

namespace FahrpultLib
{
	/// <summary>
	/// Values above zero, as the status byte carries them; zero is no 1000 Hz state.
	/// </summary>
	public enum StatusTrainInfluence : byte
	{
		Betrieb1000 = 1,
		Warnung1000 = 2,
	}

	/// <summary>
	/// The picture the lamps show; the byte value maps to these members by declaration order.
	/// </summary>
	public enum Melderbild : byte
	{
		Off,
		HaupttaktYellow,
		HaupttaktGreen,
		HaupttaktYellowFlashing,
		VorsichtFahrt,
	}

	/// <summary>
	/// Running state of the train protection: its status, the picture and the lamps.
	/// </summary>
	public class IndusiRunningData : NotifyPropertyChangedBase, IStatusComponent
	{
		#region Properties

		public StatusTrainInfluence Status
		{
			get { return _status; }
			private set
			{
				if (_status != value)
				{
					_status = value;
					OnPropertyChanged("Status");
				}
			}
		}

		public Melderbild Info
		{
			get { return _info; }
			private set
			{
				if (_info != value)
				{
					_info = value;
					OnPropertyChanged("Info");
				}
			}
		}

		public bool LMU
		{
			get { return _lmu; }
			private set
			{
				if (_lmu != value)
				{
					_lmu = value;
					OnPropertyChanged("LMU");
				}
			}
		}

		public bool LMM
		{
			get { return _lmm; }
			private set
			{
				if (_lmm != value)
				{
					_lmm = value;
					OnPropertyChanged("LMM");
				}
			}
		}

		public bool LMO
		{
			get { return _lmo; }
			private set
			{
				if (_lmo != value)
				{
					_lmo = value;
					OnPropertyChanged("LMO");
				}
			}
		}

		public bool LM1000Hz
		{
			get { return _lm1000Hz; }
			private set
			{
				if (_lm1000Hz != value)
				{
					_lm1000Hz = value;
					OnPropertyChanged("LM1000Hz");
				}
			}
		}

		#endregion

		private StatusTrainInfluence _status;
		private Melderbild _info;
		private bool _lmu, _lmm, _lmo, _lm1000Hz;

		public IndusiRunningData()
		{
		}

		/// <summary>
		/// Reads tagged fields until a negative length, which is left unread for the caller.
		/// </summary>
		internal IndusiRunningData(BinaryReader br)
		{
			int headerLength = br.ReadInt32();
			while (headerLength >= 0)
			{
				switch (br.ReadInt16())
				{
					case 1:
						_status = (StatusTrainInfluence) br.ReadByte();
						break;
					case 2:
						_info = (Melderbild) br.ReadByte();
						break;
					case 3:
						_lmu = br.ReadByte() != 0;
						break;
					case 4:
						_lmm = br.ReadByte() != 0;
						break;
					case 5:
						_lmo = br.ReadByte() != 0;
						break;
					case 6:
						_lm1000Hz = br.ReadByte() != 0;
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
			var rd = source as IndusiRunningData;
			if (rd != null)
			{
				Status = rd._status;
				Info = rd._info;
				LMU = rd._lmu;
				LMM = rd._lmm;
				LMO = rd._lmo;
				LM1000Hz = rd._lm1000Hz;
			}
		}
	}
}
