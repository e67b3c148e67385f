/*
 * Switches a digital flowmeter between two air-flow sources. It drops the selector's lowest bit,
 * then uses the result as both the index into the device's additional IDs and the choice of label,
 * and refreshes the device.
 */
using FahrpultLib;
using System;
using System.Linq;
using System.Windows;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalFlowmeterB.xaml
    /// </summary>
    public partial class DigitalFlowmeterB
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DigitalFlowmeterB()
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
            // After this shift, 0 and 1 both mean Fbv and 2 and 3 both mean Zbv.
            value >>= 1;
            // From 4 up the index is clamped to 1, so the Zbv ID is read, but no switch case
            // matches and the name stays unchanged.
            device.FtdID = id = device.GetAdditionalIDs().ElementAt((int)Math.Min(value, 1u));

            switch (value)
            {
                case 0: // Luftstrom Fbv
                    device.GaugeName = "Luftstrom Fbv";
                    break;

                case 1: // Luftstrom Zbv
                    device.GaugeName = "Luftstrom Zbv";
                    break;
            }

            if (id != ZFtdID.Unknown)
                device.UpdateValue(id);
        }
    }
}
