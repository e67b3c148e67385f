/*
 * Gauge that registers the three acceleration axes and their active variants as additional IDs
 * when constructed. UpdateValue lets a caller switch Value to the entry kept for one of those IDs.
 */
using FahrpultLib;
using System.ComponentModel;
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    [DisplayName("Accelerometer")]
    public class AccelerometerGauge : Gauge
    {
        static AccelerometerGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(AccelerometerGauge),
                new FrameworkPropertyMetadata(typeof(AccelerometerGauge)));
        }

        public AccelerometerGauge()
        {
            SetAdditionalIDs(ids);
        }

        public void UpdateValue(ZFtdID id)
        {
            // An ID that was never registered leaves Value unchanged.
            if (_additionalIDs.ContainsKey(id))
            {
                Value = _additionalIDs[id];
            }
        }

        private static readonly ZFtdID[] ids = { ZFtdID.FRM_ACCEL_X, ZFtdID.FRM_ACCEL_Y, ZFtdID.FRM_ACCEL_Z,
            ZFtdID.FRM_ACCEL_ACTIVE_X, ZFtdID.FRM_ACCEL_ACTIVE_Y, ZFtdID.FRM_ACCEL_ACTIVE_Z };
    }
}
