/*
 * Configures the shared gauge device to show one of six acceleration channels, chosen by a
 * selector value passed to UpdateDevice. The method clears the overflow, makes all changes between
 * BeginUpdate and EndUpdate, maps the halved selector to a data ID, a name and a unit, and then
 * pulls the current value.
 */
using FahrpultLib;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Interaktionslogik für Accelerometer.xaml
    /// </summary>
    public partial class Accelerometer : GaugeControlBase
    {
        public Accelerometer()
        {
            InitializeComponent();
        }

        protected override void UpdateDevice(uint value)
        {
            ZFtdID ftdId = ZFtdID.Unknown;
            device.ClearOverflow();
            device.BeginUpdate();
            try
            {
                // Halving makes each pair of selector values share one channel: 4 and 5 both
                // become 2, which picks the third ID and the vertical acceleration label.
                value = value >> 1;
                device.FtdID = ftdId = device.GetAdditionalIDs().ElementAt((int)value);
                switch (value)
                {
                    case 0: device.GaugeName = "Fahren Bremsen"; device.Unit = MeasuringUnit.Beschleunigung; break;
                    case 1: device.GaugeName = "Seitenbeschl."; device.Unit = MeasuringUnit.Beschleunigung; break;
                    case 2: device.GaugeName = "Vertikal- beschl."; device.Unit = MeasuringUnit.Beschleunigung; break;
                    case 3: device.GaugeName = "Drehbeschl. X-Achse"; device.Unit = MeasuringUnit.Drehbeschleunigung; break;
                    case 4: device.GaugeName = "Drehbeschl. Y-Achse"; device.Unit = MeasuringUnit.Drehbeschleunigung; break;
                    case 5: device.GaugeName = "Drehbeschl. Z-Achse"; device.Unit = MeasuringUnit.Drehbeschleunigung; break;
                }
                if (ftdId != ZFtdID.Unknown)
                {
                    device.UpdateValue(ftdId);
                }
            }
            finally
            {
                // Runs even if the ID lookup throws, so the device is never left inside an open
                // update.
                device.EndUpdate();
            }
        }
    }
}
