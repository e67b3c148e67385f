/*
 * Gauge for the two gyrometer IDs. It registers them as additional IDs at construction, and
 * UpdateValue copies the stored value for a given ID into Value.
 */
using System.ComponentModel;
using System.Windows;
using FahrpultLib;

namespace ZusiMeterGaugesLib.Gauges
{
    [DisplayName("Gyrometer")]
    public class GyrometerGauge : Gauge
    {

        static GyrometerGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GyrometerGauge), new FrameworkPropertyMetadata(typeof(GyrometerGauge)));
        }

        private static ZFtdID[] ids = new[] { ZFtdID.Gyrometer, ZFtdID.Gyrometer2 };

        public GyrometerGauge()
        {
            SetAdditionalIDs(ids);
        }
        public void UpdateValue(ZFtdID id)
        {
            // An ID that is not registered leaves Value unchanged.
            if (_additionalIDs.ContainsKey(id))
            {
                Value = _additionalIDs[id];
            }
        }
    }
}
