/*
 * A gauge set up to follow four driver-cab IDs, with a default style keyed to its own type. The
 * constructor registers the IDs with the base class, and UpdateValue copies the stored value of
 * one of them into Value. An ID that was never registered leaves Value unchanged.
 */
using System.ComponentModel;
using System.Windows;
using FahrpultLib;
using SolnetroLib;

namespace ZusiMeterGaugesLib.Gauges
{
    [DisplayName("Manometer")]
    public class ManometerGauge : Gauge
    {
        static ZFtdID[] _ids = new ZFtdID[] { ZFtdID.BremszylinderDruck, ZFtdID.HauptluftleitungDruck, ZFtdID.MittelbehaelterDruck, ZFtdID.Hauptluftleitungsdruck };

        static ManometerGauge()
        {
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ManometerGauge), new FrameworkPropertyMetadata(typeof(ManometerGauge)));
        }

        public ManometerGauge()
        {
            this.SetAdditionalIDs(_ids);
        }

        /// <summary>
        /// Die Einstellung eins einzelnen Instruments wird bestimmt.
        /// </summary>
        public void UpdateValue(ZFtdID id)
        {
            if (_additionalIDs.ContainsKey(id))
            {
                Value = _additionalIDs[id];
            }
        }
    }
}
