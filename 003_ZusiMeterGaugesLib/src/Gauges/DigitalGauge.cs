using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Gauge that shows its value as digits; the plain gauge of a "DigitalGauge" layout element.
    /// </summary>
    public class DigitalGauge : Gauge
    {
        static DigitalGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DigitalGauge), new FrameworkPropertyMetadata(typeof(DigitalGauge)));
        }
    }
}
