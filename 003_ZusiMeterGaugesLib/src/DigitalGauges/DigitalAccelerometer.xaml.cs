/*
 * Turns a selector value into one of six acceleration readings on the device. The lowest bit is
 * dropped, and the remaining number picks an entry of the device's additional IDs along with the
 * matching gauge name and unit: linear acceleration for 0 to 2, rotational acceleration for 3 to
 * 5. The chosen ID is then pushed to the device unless it is Unknown.
 */
using FahrpultLib;
using System;
using System.Linq;
using ZusiMeterGaugesLib.Gauges;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalAccelerometer.xaml
    /// </summary>
    public partial class DigitalAccelerometer : DigitalGaugeControlBase
    {
        public DigitalAccelerometer()
        {
            InitializeComponent();
        }

        protected override void UpdateDevice(uint value)
        {
            ZFtdID ftdid = ZFtdID.Unknown;
            // Example: value 7 becomes 3, which selects the X-axis rotational entry.
            value >>= 1;    //remove binary coded boolean
            // The index is capped at 5, so any larger value reuses the sixth ID, matches no case
            // below, and leaves name and unit as they were.
            device.FtdID = ftdid = device.GetAdditionalIDs().ElementAt((int)Math.Min(value, 5u));

            switch (value)
            {
                case 0:
                    device.GaugeName = "Fahren/Bremsen";
                    device.Unit = MeasuringUnit.Beschleunigung;
                    break;
                case 1:
                    device.GaugeName = "Seitenbeschl.";
                    device.Unit = MeasuringUnit.Beschleunigung;
                    break;
                case 2:
                    device.GaugeName = "Vertikalbeschl.";
                    device.Unit = MeasuringUnit.Beschleunigung;
                    break;
                case 3:
                    device.GaugeName = "Drehbeschl. X-Achse";
                    device.Unit = MeasuringUnit.Drehbeschleunigung;
                    break;
                case 4:
                    device.GaugeName = "Drehbeschl. Y-Achse";
                    device.Unit = MeasuringUnit.Drehbeschleunigung;
                    break;
                case 5:
                    device.GaugeName = "Drehbeschl. Z-Achse";
                    device.Unit = MeasuringUnit.Drehbeschleunigung;
                    break;
            }

            if (ftdid != ZFtdID.Unknown)
            {
                device.UpdateValue(ftdid);
            }
        }
    }
}
