/*
 * Reports the state of up to four pantographs, packed as bits in one number taken from the stream.
 * GetStatus decodes one pantograph and the SA properties are computed views over it, so Merge
 * replaces the number and announces all eight properties at once.
 */
using System;
using System.IO;
using SolnetroLib;

namespace FahrpultLib
{
	public class Stromabnehmer : NotifyPropertyChangedBase, IStatusComponent
	{
		#region Properties
		
		public bool SA1
		{
			get
			{
				return GetStatus(1) == StatusStromabnehmer.Oben;
			}
		}
		
		public bool SA1_Hebt
		{
			get
			{
				return GetStatus(1) == StatusStromabnehmer.Hebt;
			}
		}
		
		public bool SA2
		{
			get
			{
				return GetStatus(2) == StatusStromabnehmer.Oben;
			}
		}
		
		public bool SA2_Hebt
		{
			get
			{
				return GetStatus(2) == StatusStromabnehmer.Hebt;
			}
		}

		public bool SA3
		{
			get
			{
				return GetStatus(3) == StatusStromabnehmer.Oben;
			}
		}
		
		public bool SA3_Hebt
		{
			get
			{
				return GetStatus(3) == StatusStromabnehmer.Hebt;
			}
		}

		public bool SA4
		{
			get
			{
				return GetStatus(4) == StatusStromabnehmer.Oben;
			}
		}
		
		public bool SA4_Hebt
		{
			get
			{
				return GetStatus(4) == StatusStromabnehmer.Hebt;
			}
		}
		
		#endregion
		
		#region Fields
		
		private uint _value;
		
		#endregion
		
		public Stromabnehmer() {}

		internal Stromabnehmer(BinaryReader br)
		{
			// The value arrives as a float and is truncated to an unsigned integer before its bits
			// are used, so 17.0 becomes 17.
			_value = (uint) br.ReadSingle();
		}
		
		public void Merge(IStatusComponent source)
		{
			var sa = source as Stromabnehmer;
			if (sa != null)
			{
				_value = sa._value;
				OnPropertyChanged("SA1", "SA1_Hebt", "SA2", "SA2_Hebt",
				                  "SA3", "SA3_Hebt", "SA4", "SA4_Hebt");
			}
		}

		public StatusStromabnehmer GetStatus(int stromabnehmer)
		{
			if (stromabnehmer < 1 || stromabnehmer > 4)
				throw new ArgumentOutOfRangeException("stromabnehmer");
			
			unchecked
			{
				// For pantograph n, bit n-1 means Oben and bit n+3 means Hebt, checked in that
				// order. The value 17 sets bits 0 and 4, so pantograph 1 reports Oben; the value
				// 32 makes pantograph 2 report Hebt.
				uint mask = (uint) (1 << (stromabnehmer -= 1));
				if ((_value & mask) > 0)
					return StatusStromabnehmer.Oben;

				mask <<= 4;
				if ((_value & mask) > 0)
					return StatusStromabnehmer.Hebt;

				return StatusStromabnehmer.Unten;
			}
		}
	}
}
