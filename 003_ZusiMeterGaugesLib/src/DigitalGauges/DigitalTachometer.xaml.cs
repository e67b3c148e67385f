/*
 * Chooses what a digital tachometer shows beside the speed. Halving the selector picks both a
 * label and an extra source: none, kilometre counter, track maximum speed or AFB target speed. No
 * ZFtdID is set here; the selection only changes ExtraSource and the name.
 */
using FahrpultLib;
using System.Windows;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalTachometer.xaml
    /// </summary>
    public partial class DigitalTachometer
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DigitalTachometer()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Update the device.
        /// </summary>
        /// <param name="value">new value</param>
        protected override void UpdateDevice(uint value)
        {
            Gauges.ExtraSource source;
            // Example: value 5 shifts to 2, giving the label "Geschw./max. Geschw." and
            // TrackMaxSpeed.
            switch (value >> 1)
            {
                case 0:
                    device.GaugeName = "Geschwindigkeit";
                    source = Gauges.ExtraSource.None;
                    break;

                case 1:
                    device.GaugeName = "Geschw./Weg";
                    source = Gauges.ExtraSource.KilometerCounter;
                    break;

                case 2:
                    device.GaugeName = "Geschw./max. Geschw.";
                    source = Gauges.ExtraSource.TrackMaxSpeed;
                    break;

                case 3:
                    device.GaugeName = "Geschw./AFB-Sollgeschw.";
                    source = Gauges.ExtraSource.AFBTargetSpeed;
                    break;

                // From 8 up the method returns before any assignment, so both the name and the
                // extra source keep their previous values.
                default:
                    return;
            }
            device.ExtraSource = source;
        }
    }
}
