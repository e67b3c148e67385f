/*
 * Binds a digital manometer to one of five brake-air pressures chosen by a uint selector. Each
 * case sets a fixed ZFtdID and a short label. The device is refreshed only when a case matched.
 */
using FahrpultLib;
using System.Windows;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalManometer.xaml
    /// </summary>
    public partial class DigitalManometer
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DigitalManometer()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Update the device.
        /// </summary>
        /// <param name="value">new value</param>
        protected override void UpdateDevice(uint value)
        {
            // Stays Unknown when no case below matches. The final check then skips the update, and
            // the device keeps its earlier ID and name.
            ZFtdID id = ZFtdID.Unknown;

            // Each pair of selectors shares one pressure: value 5 shifts to 2 and selects the
            // auxiliary reservoir, while values from 10 up match no case.
            switch (value >> 1)
            {
                case 0: // Hauptluftleitung
                    device.FtdID = id = ZFtdID.HauptluftleitungDruck;
                    device.GaugeName = "HLL";
                    break;

                case 1: // Hauptbehälter
                    device.FtdID = id = ZFtdID.FRM_PRESSURE_HB;
                    device.GaugeName = "HBL";
                    break;

                case 2: // Hilfsluftbehälter
                    device.FtdID = id = ZFtdID.Manometer_HLB;
                    device.GaugeName = "Hilfsluftbehälter";
                    break;

                case 3: // Bremszylinder
                    device.FtdID = id = ZFtdID.BremszylinderDruck;
                    device.GaugeName = "Bremszylinder";
                    break;

                case 4: // Zeitbehälter
                    device.FtdID = id = ZFtdID.Manometer_ZEITBEH;
                    device.GaugeName = "Zeitbehälter";
                    break;
            }

            if (id != ZFtdID.Unknown)
                device.UpdateValue(id);
        }
    }
}
