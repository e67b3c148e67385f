using FahrpultLib;
using System.Linq;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalFahrstufe.xaml
    /// </summary>
    public partial class DigitalFahrstufe
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DigitalFahrstufe()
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
            // The mode value is used directly as the index into the additional IDs. It must stay
            // below their count, or ElementAt throws.
            device.FtdID = id = device.GetAdditionalIDs().ElementAt((int)value);
            device.UpdateValue(id);
        }
    }
}
