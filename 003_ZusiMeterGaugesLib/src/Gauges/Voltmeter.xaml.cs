/*
 * Reconfigures the shared gauge device for one entry of its additional IDs.
 */
using System.Linq;
using System.Windows.Controls;

namespace ZusiMeterGaugesLib.Gauges {
	/// <summary>
	/// Interaktionslogik für Voltmeter.xaml
	/// </summary>
	public partial class Voltmeter : GaugeControlBase {
		public Voltmeter() : base() {
			this.InitializeComponent();
		}

		/// <summary>
		/// value picks the ID by index and value &gt;&gt; 1 picks the dial layout, so 0 and 1 give
		/// the line scale and 2 and 3 the motor scale. For example, value 3 selects the fourth ID
		/// with the motor dial.
		/// </summary>
		protected override void UpdateDevice(uint value) {
			FahrpultLib.ZFtdID id = FahrpultLib.ZFtdID.Unknown;
			this.device.ClearOverflow();
			// The finally block ends the batch even when ElementAt throws for an index past the
			// list.
			this.device.BeginUpdate();
			try {
				this.device.FtdID = id = this.device.GetAdditionalIDs().ElementAt((int)value);
				switch((value >> 1)) {
				case 0:
					this.device.GaugeName = "Fahrleitung";
					this.device.DialScale = 1000.0;
					this.device.Maximum = 18000.0;
					this.device.LabelingFrequency = 2;
					this.device.TickFrequency = 1000.0;
					this.device.SmallTickFrequency = 500.0;
					this.device.Unit = MeasuringUnit.Voltagex1000;
					break;
				case 1:
					this.device.GaugeName = "Motor";
					this.device.DialScale = 1.0;
					this.device.Maximum = 600.0;
					this.device.LabelingFrequency = 1;
					this.device.TickFrequency = 100.0;
					this.device.SmallTickFrequency = 20.0;
					this.device.Unit = MeasuringUnit.Voltage;
					break;
				}
				// A value is read only for a real ID; Unknown leaves the dial configured but
				// unfed.
				if(id != FahrpultLib.ZFtdID.Unknown) {
					this.device.UpdateValue(id);
				}
			} finally {
				this.device.EndUpdate();
			}
		}
	}
}
