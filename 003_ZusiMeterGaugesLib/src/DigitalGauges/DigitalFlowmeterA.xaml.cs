/*
 * Sets a digital flowmeter's data ID and label from a uint selector. The raw value indexes the
 * device's additional IDs, the value shifted right by one picks the name, and the new ID is pushed
 * to the device only when it is not Unknown.
 */
using FahrpultLib;
using System;
using System.Linq;
using System.Windows;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalFlowmeterA.xaml
    /// </summary>
    public partial class DigitalFlowmeterA
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DigitalFlowmeterA()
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
            // Clamping to 5 keeps the index at six entries or fewer, so value 9 reads index 5;
            // ElementAt throws if the device lists fewer IDs than that.
            device.FtdID = id = device.GetAdditionalIDs().ElementAt((int)Math.Min(value, 5u));

            // Shifting pairs the selectors: 0 and 1 give Motorlast, 2 and 3 the set force, 4 and 5
            // the absolute set force. From 6 up no case matches and the previous name stays.
            switch (value >> 1)
            {
                case 0: // Motorlast
                    device.GaugeName = "Motorlast";
                    break;

                case 1: // Zug-/Bremskraftsoll
                    device.GaugeName = "Zug-/Bremskraftsoll";
                    break;

                case 2: // Zug-/Bremskraftsoll absolut
                    device.GaugeName = "Zug-/Bremskraftsoll absolut";
                    break;
            }

            if (id != ZFtdID.Unknown)
                device.UpdateValue(id);
        }
    }
}
