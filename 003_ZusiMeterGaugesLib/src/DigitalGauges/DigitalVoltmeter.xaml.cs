/*
 * Switches a digital voltmeter between catenary and motor voltage. The raw selector, capped at 3,
 * indexes the device's additional IDs, and the selector shifted right by one chooses the label.
 */
using FahrpultLib;
using System;
using System.Linq;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalVoltmeter.xaml
    /// </summary>
    public partial class DigitalVoltmeter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DigitalVoltmeter()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Update the device.
        /// </summary>
        /// <param name="value">new value</param>
        protected override void UpdateDevice(uint value)
        {
            ZFtdID id = ZFtdID.Unknown;
            // Value 2 reads the third additional ID and, because 2 >> 1 = 1, gets the label Motor;
            // every value above 3 reads index 3.
            device.FtdID = id = device.GetAdditionalIDs().ElementAt((int)Math.Min(value, 3u));

            // Selectors from 4 up match no case and keep the old label.
            switch (value >> 1)
            {
                case 0: // Fahrleitung
                    device.GaugeName = "Fahrleitung";
                    break;

                case 1: // Motor
                    device.GaugeName = "Motor";
                    break;
            }

            if (id != ZFtdID.Unknown)
                device.UpdateValue(id);
        }
    }
}
