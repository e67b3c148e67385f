/*
 * Describes an emergency brake system's type, status, indicator flags and mode, decodes them from
 * tagged binary fields, and merges snapshots into a bound instance through notifying setters.
 * Status2String turns a status into a German display text.
 */
using System.Text;
using System.IO;
using SolnetroLib;

namespace FahrpultLib
{
	/// <summary>
	/// The stream reader casts raw bytes to this enum, so member order fixes the wire numbering,
	/// starting at 0 for NBUEaus.
	/// </summary>
	public enum StatusNotbremssystem
	{
	    NBUEaus,
	    NBUEbereit,
	    NotbremseGezogen,
	    NotbremseWirkt_NBUEbereit,
	    NBUEaktiviert,
	    NotbremseWirkt_NBUEaus,
	    NBUEdaueraktiviert,
	}
	
	/// <summary>
	/// Also cast straight from a stream byte; NoData is 0, so it is the value whenever the field is
	/// absent.
	/// </summary>
	public enum ModeNotbremssystem
	{
	    NoData,
	    NBU_Fahrschalteraktiv,
	    NBU_PZB,
	}

    public class Notbremssystem : NotifyPropertyChangedBase, IStatusComponent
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

		public StatusNotbremssystem Status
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

		public bool LM_SystemBereit
		{
		    get { return _lm_SystemBereit; }
		    private set
		    {
		        if (_lm_SystemBereit != value)
		        {
		            _lm_SystemBereit = value;
		            OnPropertyChanged("LM_SystemBereit");
		        }
		    }
		}

		public bool LM_Notbremsung
		{
		    get { return _lm_Notbremsung; }
		    private set
		    {
		        if (_lm_Notbremsung != value)
		        {
		            _lm_Notbremsung = value;
		            OnPropertyChanged("LM_Notbremsung");
		        }
		    }
		}

		public ModeNotbremssystem Mode
		{
		    get { return _mode; }
		    private set
		    {
		        if (_mode != value)
		        {
		            _mode = value;
		            OnPropertyChanged("Mode");
		        }
		    }
		}
		
		#endregion

		private string _bauart;
		private StatusNotbremssystem _status;
		private bool _lm_SystemBereit, _lm_Notbremsung;
		private ModeNotbremssystem _mode;

		/// <summary>
		/// Returns null for any number outside the seven defined states, such as a byte cast to the
		/// enum that has no matching member.
		/// </summary>
		public static string Status2String(StatusNotbremssystem snbs)
		{
			switch (snbs)
			{
				case StatusNotbremssystem.NBUEaus:
					return "NBÜ aus";

				case StatusNotbremssystem.NBUEbereit:
					return "NBÜ bereit";

				case StatusNotbremssystem.NotbremseGezogen:
					return "Notbremse gezogen";

				case StatusNotbremssystem.NotbremseWirkt_NBUEbereit:
					return "Notbremse wirkt (NBÜ bereit)";

				case StatusNotbremssystem.NBUEaktiviert:
					return "NBÜ aktiviert";

				case StatusNotbremssystem.NotbremseWirkt_NBUEaus:
					return "Notbremse wirkt (NBÜ aus)";

				case StatusNotbremssystem.NBUEdaueraktiviert:
					return "NBÜ daueraktiviert";

				default:
					return null;
			}
		}

		/// <summary>
		/// A new instance starts with a null Bauart, NBUEaus, both flags false and NoData, which
		/// are the zero values of each type.
		/// </summary>
		public Notbremssystem()
		{
		}
		
		internal Notbremssystem(BinaryReader br)
		{
			int headerLength = br.ReadInt32();
			while (headerLength >= 0)
			{
				switch (br.ReadInt16())
				{
					case 1:
						// A length of exactly 2 carries no text and leaves Bauart null; longer
						// fields are decoded as Windows-1252.
						if (headerLength > 2)
							_bauart = BinaryReaderEx.ReadString(br, headerLength - 2, Encoding.GetEncoding(1252));
						break;
						
					case 2:
						_status = (StatusNotbremssystem) br.ReadByte();
						break;
						
					case 3:
						// Unlike the flags in the other status readers, which are true only for 2,
						// any non-zero byte means true here.
						_lm_SystemBereit = br.ReadByte() != 0;
						break;
						
					case 4:
						_lm_Notbremsung = br.ReadByte() != 0;
						break;
						
					case 5:
						_mode = (ModeNotbremssystem) br.ReadByte();
						break;
						
					default:
						br.Skip(headerLength - 2);
						break;
				}
				headerLength = br.ReadInt32();
			}
			// Leaves the stream on the negative end marker for the caller.
			br.BaseStream.Seek(-4, SeekOrigin.Current);
		}
		
		public void Merge(IStatusComponent source)
		{
			var nbs = source as Notbremssystem;
			if (nbs != null)
			{
				// A snapshot without a type name keeps the last known Bauart, while every other
				// value is always overwritten.
				if (nbs._bauart != null)
					Bauart = nbs._bauart;
				Status = nbs._status;
				LM_SystemBereit = nbs._lm_SystemBereit;
				LM_Notbremsung = nbs._lm_Notbremsung;
				Mode = nbs._mode;
			}
		}
	}
}
