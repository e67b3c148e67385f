using FahrpultLib;
using System.ComponentModel;
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Represents the voltmeter gauge.
    /// </summary>
    [DisplayName("Voltmeter")]
    public class VoltmeterGauge : Gauge
    {
        /// <summary>
        /// These extra IDs are registered with the base gauge, which keeps a value for each. The
        /// variants pick them by index, 0 and 1 on the catenary scale, so the catenary voltage comes
        /// first.
        /// </summary>
        private static ZFtdID[] _ids = { ZFtdID.Fahrleitungsspannung, ZFtdID.SifaBremsregler, ZFtdID.Strom, ZFtdID.Amperemeter };

        static VoltmeterGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VoltmeterGauge),
                                                     new FrameworkPropertyMetadata(typeof(VoltmeterGauge)));
        }

        public VoltmeterGauge()
            : base()
        {
            SetAdditionalIDs(_ids);
        }

        /// <summary>
        /// Copies the stored value for a registered ID into Value. Unregistered IDs are ignored.
        /// </summary>
        public void UpdateValue(ZFtdID id)
        {
            if (_additionalIDs.ContainsKey(id))
                this.Value = _additionalIDs[id];
        }
    }
}
