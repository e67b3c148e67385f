/*
 * Selects which current the device shows. The full value, capped at 3, indexes the additional IDs,
 * while the value without its lowest bit picks the label, so 0 and 1 name the first current and 2
 * and 3 the second.
 */
using FahrpultLib;
using System;
using System.Linq;
using ZusiMeterGaugesLib.Gauges;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalAmperemeter.xaml
    /// </summary>
    public partial class DigitalAmperemeter : DigitalGaugeControlBase
    {
        public DigitalAmperemeter()
        {
            InitializeComponent();
        }

        protected override void UpdateDevice(uint value)
        {
            ZFtdID ftdid = ZFtdID.Unknown;
            // Example: value 2 gives ID index 2 and label Motorstrom; value 6 also uses index 3,
            // but 6 >> 1 is 3, which matches no label case.
            device.FtdID = ftdid = device.GetAdditionalIDs().ElementAt((int)Math.Min(value, 3u));

            switch (value >> 1) //remove binary coded boolean
            {
                case 0:
                    device.GaugeName = "Oberstrom";
                    break;
                case 1:
                    device.GaugeName = "Motorstrom";
                    break;
            }

            if (ftdid != ZFtdID.Unknown)
            {
                device.UpdateValue(ftdid);
            }
        }
    }
}
