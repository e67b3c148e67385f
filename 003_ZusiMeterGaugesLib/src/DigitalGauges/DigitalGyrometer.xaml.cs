using FahrpultLib;
using System.Linq;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalGyrometer.xaml
    /// </summary>
    public partial class DigitalGyrometer
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DigitalGyrometer()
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
            // Only the lowest bit counts. Even values pick the first additional ID and odd values
            // the second, so 6 gives index 0.
            device.FtdID = id = device.GetAdditionalIDs().ElementAt((int)value & 1);
            device.UpdateValue(id);
        }
    }
}
