/*
 * Switches the watch display between date and time depending on bit 1 of the selector value.
 */
using ZusiMeterGaugesLib.Gauges;
using static ZusiMeterGaugesLib.Gauges.WatchDisplayType;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalChronometer.xaml
    /// </summary>
    public partial class DigitalChronometer : DigitalGaugeControlBase
    {
        public DigitalChronometer()
        {
            InitializeComponent();
        }

        protected override void UpdateDevice(uint value)
        {
            // Only bit 1 counts: values 2 and 3 show the time, while 0, 1 and 4 show the date.
            switch (value >> 1 & 1)
            {
                case 0:
                    device.WatchDisplay = Date;
                    break;
                case 1:
                    device.WatchDisplay = Time;
                    break;
            }
        }
    }
}
