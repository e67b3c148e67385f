/*
 * Chooses which tractive or braking force the device shows. The selector, capped at 8, indexes the
 * additional IDs at positions 0 to 8, and the selector without its lowest bit picks one of five
 * labels. The device is then refreshed for any ID other than Unknown.
 */
using FahrpultLib;
using System;
using System.Linq;
using ZusiMeterGaugesLib.Gauges;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalDynamometer.xaml
    /// </summary>
    public partial class DigitalDynamometer : DigitalGaugeControlBase
    {
        public DigitalDynamometer()
        {
            InitializeComponent();
        }

        protected override void UpdateDevice(uint selectedNotch)
        {
            ZFtdID ftdid = ZFtdID.Unknown;
            // Example: notch 8 uses index 8 and the label of case 4; notch 10 also uses index 8,
            // but 10 >> 1 is 5, which matches no case, so the label stays unchanged.
            device.FtdID = ftdid = device.GetAdditionalIDs().ElementAt((int)Math.Min(selectedNotch, 8u)); //auf Maximalwert beschränken

            switch (selectedNotch >> 1) //remove binary coded boolean
            {
                case 0:
                    device.GaugeName = "Zugkraft Gesamt";
                    break;
                case 1:
                    device.GaugeName = "Zugkraft pro Achse";
                    break;
                case 2:
                    device.GaugeName = "Zug-/Bremskraftsoll Gesamt";
                    break;
                case 3:
                    device.GaugeName = "Zug-/Bremskraftsoll pro Achse";
                    break;
                case 4:
                    device.GaugeName = "Zugkraftvorschlag Autopilot";
                    break;
            }

            if (ftdid != ZFtdID.Unknown)
            {
                device.UpdateValue(ftdid);
            }
        }
    }
}
