/*
 * A horizontal gauge that gets its own default style key, so WPF applies theme styles written for
 * this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZusiMeterGaugesLib.Gauges
{
    public class HorizontalFahrstufeGauge : HorizontalGauge
    {
        static HorizontalFahrstufeGauge()
        {
            // Without this override, the control would use the default style of HorizontalGauge.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HorizontalFahrstufeGauge), new FrameworkPropertyMetadata(typeof(HorizontalFahrstufeGauge)));
        }
    }
}
