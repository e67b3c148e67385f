/*
 * Clock gauge control that turns a selector value into the device's digital display mode.
 */
using System;
using System.Windows.Markup;
using ZusiMeterGaugesLib.GaugeTemplates;

namespace ZusiMeterGaugesLib.Gauges
{
    public partial class Uhr : GaugeControlBase, IComponentConnector
    {
        public Uhr()
        {
            InitializeComponent();
        }

        protected override void UpdateDevice(UInt32 value)
        {
            // Bit 0 is ignored and the remaining bits cycle in threes: 0 or 1 gives no display, 2
            // or 3 the date, 4 or 5 the time, and 6 no display again.
            switch ((value >> 1) % 3)
            {
                case 0:
                    // WatchDisplay keeps whatever setting it had before.
                    device.HasDigitalDisplay = false;
                    break;
                case 1:
                    device.HasDigitalDisplay = true;
                    device.WatchDisplay = WatchDisplayType.Date;
                    break;
                case 2:
                    device.HasDigitalDisplay = true;
                    device.WatchDisplay = WatchDisplayType.Time;
                    break;
                default:
                    break;
            }
        }
    }
}
