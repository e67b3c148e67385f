using FahrpultLib;
using System;
using System.Linq;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalTorquemeter.xaml
    /// </summary>
    public partial class DigitalTorquemeter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DigitalTorquemeter()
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
            // Zero selects the first additional ID and every other value selects the second. The
            // list must hold at least two entries.
            device.FtdID = id = device.GetAdditionalIDs().ElementAt((int)Math.Min(value, 1u));

            device.UpdateValue(id);
        }
    }
}
