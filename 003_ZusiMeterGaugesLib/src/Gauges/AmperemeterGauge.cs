/*
 * Gauge that registers the ammeter ID and its active, high-pass and low-pass variants as
 * additional IDs. UpdateValue copies the entry kept for one of them into Value.
 */
using FahrpultLib;
using System.ComponentModel;
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    [DisplayName("Amperemeter")]
    public class AmperemeterGauge : Gauge
    {
        static AmperemeterGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(AmperemeterGauge),
                new FrameworkPropertyMetadata(typeof(AmperemeterGauge)));
        }

        public AmperemeterGauge()
        {
            SetAdditionalIDs(ids);
        }

        public void UpdateValue(ZFtdID id)
        {
            // Unregistered IDs are ignored rather than raising a lookup error.
            if (_additionalIDs.ContainsKey(id))
            {
                Value = _additionalIDs[id];
            }
        }

        private static readonly ZFtdID[] ids = { ZFtdID.FRM_AMMETER,
                ZFtdID.FRM_AMMETER_ACTIVE, ZFtdID.FRM_AMMETER_HIGHPASS,
                ZFtdID.FRM_AMMETER_LOWPASS };
    }
}
