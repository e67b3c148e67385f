using FahrpultLib;
using System;
using System.Linq;
using ZusiMeterGaugesLib.Gauges;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für AmperemeterGauge.xaml
    /// </summary>
    public partial class DigitalAmperemeter : DigitalGaugeControlBase
    {
        public DigitalAmperemeter()
        {
            InitializeComponent();
        }

        protected override void UpdateDevice(uint value)
        {
            ZFtdID ftdid = 0;
            // The clamp and ID index use the raw value, bit 0 included, so at least four IDs are
            // needed. The name below uses value >> 1; for example, 3 gives ID index 3 and
            // "Motorstrom".
            uint intValue = Math.Min(value, 3);
            device.FtdID = ftdid = device.GetAdditionalIDs().ElementAt((int)intValue);

            // Values of 4 and above match no case and keep the previous name.
            switch (value >> 1) //remove binary coded boolean
            {
                case 0:
                    device.GaugeName = "Oberstrom";
                    break;
                case 1:
                    device.GaugeName = "Motorstrom";
                    break;
            }

            if (ftdid != 0)
            {
                device.UpdateValue(ftdid);
            }
        }
    }
}
