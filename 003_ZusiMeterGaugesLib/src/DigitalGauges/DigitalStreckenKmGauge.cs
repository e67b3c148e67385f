using System.Windows;
using ZusiMeterGaugesLib.Gauges;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Display part of DigitalStreckenKm, showing either the UTM coordinates or the track
    /// kilometre.
    /// </summary>
    public class DigitalStreckenKmGauge : Gauge
    {
        static DigitalStreckenKmGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DigitalStreckenKmGauge), new FrameworkPropertyMetadata(typeof(DigitalStreckenKmGauge)));
        }
    }
}
