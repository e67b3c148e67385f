/*
 * A pressure gauge control that turns a numeric selector into one of five pressure readings. For
 * each reading it sets the dial's sweep angles, maximum, tick spacing, name and passepartout, then
 * asks the device to read that value. The selector is halved first, so each pair of inputs picks
 * the same reading. Dial changes are made between BeginUpdate and EndUpdate, and EndUpdate sits in
 * a finally block.
 */
namespace ZusiMeterGaugesLib.Gauges
{
    using System.Windows.Controls;
    using FahrpultLib;

    /// <summary>
    /// Interaction logic for Manometer.xaml
    /// </summary>
    public partial class Manometer : GaugeControlBase
    {
        /// <summary>
        /// Builds the visual tree declared in the matching XAML, so the control's layout exists
        /// before any update changes the dial.
        /// </summary>
        public Manometer()
        {
            this.InitializeComponent();
        }

        protected override void UpdateDevice(uint value)
        {
            // Unknown stays set when no case matches, and that skips the reading below.
            ZFtdID ftd = ZFtdID.Unknown;

            // This runs on every call, before the update starts, even when the selector later
            // matches no case.
            this.device.ClearOverflow();
            this.device.BeginUpdate();
            try
            {
                // Shifting right drops the lowest bit, so 6 and 7 both become 3 and select
                // Bremszylinder. Any input from 10 upward becomes 5 or more, matches no case, and
                // leaves the dial settings unchanged.
                value = value >> 1;
                switch (value)
                {
                    case 0:
                        ftd = this.device.FtdID = ZFtdID.HauptluftleitungDruck;

                        // The first three cases share one layout: a 270-degree sweep from -135 to
                        // 135 and a maximum of 10, with small ticks every 0.2, giving five small
                        // steps per main tick.
                        this.device.DialStartAngle = -135;
                        this.device.DialEndAngle = 135;
                        this.device.GaugeName = "HLL";
                        this.device.LabelingFrequency = 1;
                        this.device.Maximum = 10;
                        this.device.SmallTickFrequency = 0.2;
                        this.device.TickFrequency = 1;
                        this.device.HasPassepartout = false;
                        break;
                    case 1:
                        ftd = this.device.FtdID = ZFtdID.FRM_PRESSURE_HB;

                        this.device.DialStartAngle = -135;
                        this.device.DialEndAngle = 135;
                        this.device.GaugeName = "HBL";
                        this.device.LabelingFrequency = 1;
                        this.device.Maximum = 10;
                        this.device.SmallTickFrequency = 0.2;
                        this.device.TickFrequency = 1;
                        this.device.HasPassepartout = false;
                        break;
                    case 2:
                        ftd = this.device.FtdID = ZFtdID.Manometer_HLB;

                        this.device.DialStartAngle = -135;
                        this.device.DialEndAngle = 135;
                        this.device.GaugeName = "Hilfsluft behälter";
                        this.device.LabelingFrequency = 1;
                        this.device.Maximum = 10;
                        this.device.SmallTickFrequency = 0.2;
                        this.device.TickFrequency = 1;
                        this.device.HasPassepartout = false;
                        break;
                    case 3:
                        ftd = this.device.FtdID = ZFtdID.BremszylinderDruck;

                        // Both narrower dials sweep 156 degrees and turn the passepartout on.
                        this.device.DialStartAngle = -78;
                        this.device.DialEndAngle = 78;
                        this.device.GaugeName = "Bremszylinder";
                        this.device.LabelingFrequency = 1;
                        this.device.Maximum = 4;
                        this.device.SmallTickFrequency = 0.1;
                        this.device.TickFrequency = 1;
                        this.device.HasPassepartout = true;
                        break;

                    case 4:
                        ftd = this.device.FtdID = ZFtdID.Manometer_ZEITBEH;

                        this.device.DialStartAngle = -78;
                        this.device.DialEndAngle = 78;
                        this.device.GaugeName = "Zeitbehälter";
                        this.device.LabelingFrequency = 2;
                        this.device.Maximum = 2;
                        this.device.SmallTickFrequency = 0.1;
                        // Main ticks every 0.2 up to a maximum of 2 give ten main ticks, each
                        // split into two small ticks of 0.1.
                        this.device.TickFrequency = 0.2;
                        this.device.HasPassepartout = true;
                        break;
                }

                // The check uses the local copy, not device.FtdID, which still holds its earlier
                // value when no case matched.
                if (ftd != ZFtdID.Unknown)
                {
                    this.device.UpdateValue(ftd);
                }
            }
            finally
            {
                // Being in finally, EndUpdate closes the BeginUpdate even if a setter or
                // UpdateValue throws.
                this.device.EndUpdate();
            }
        }
    }
}
