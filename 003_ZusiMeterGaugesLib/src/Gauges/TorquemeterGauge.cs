/*
 * A Gauge subclass that registers two extra driver-cab IDs, traction force and projected force,
 * with the base class. A caller can copy the stored value of either one into Value through
 * UpdateValue.
 */
using FahrpultLib;
using System.ComponentModel;
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    [DisplayName("Torquemeter")]
    public class TorquemeterGauge : Gauge
    {
        private static ZFtdID[] _ids = new ZFtdID[] { ZFtdID.TractionForce, ZFtdID.ProjectedForce };

        static TorquemeterGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TorquemeterGauge), new FrameworkPropertyMetadata(typeof(TorquemeterGauge)));
        }

        public TorquemeterGauge()
        {
            SetAdditionalIDs(_ids);
        }

        public void UpdateValue(ZFtdID id)
        {
            // An ID not present in _additionalIDs is ignored and leaves Value unchanged.
            if(_additionalIDs.ContainsKey(id))
            {
                Value = _additionalIDs[id];
            }
        }
    }
}
