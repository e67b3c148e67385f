/*
 * Manometer preset to classic style, no overflow LED and pressure units. Readings for the main ID
 * go through the base manometer first, and a FRM_PRESSURE_HB reading is then copied into
 * IndicatorValue. After loading, IndicatorPos is derived from IndicatorValue with CalcNeedlePos,
 * so the indicator sits at the right spot for whatever value it holds.
 */
using System.ComponentModel;
using FahrpultLib;
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Manometer with preset properties.
    /// </summary>
    [DisplayName("Druck HBL/HLL")]
    public class BrakeManometerGauge : ManometerGauge
    {
        static BrakeManometerGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(BrakeManometerGauge),
                new FrameworkPropertyMetadata(typeof(BrakeManometerGauge)));
        }

        public BrakeManometerGauge()
        {
            SetAdditionalIDs(_ids);
            // The needle follows HauptluftleitungDruck through the base class. FRM_PRESSURE_HB is
            // registered as an additional ID and drives the indicator.
            this.FtdID = ZFtdID.HauptluftleitungDruck;

            this.ClassicStyle = true;
            this.HasOverflowLED = false;
            this.Unit = MeasuringUnit.Pressure;
        }

        public override void SetFtdValue(DriverCabEventArgs e)
        {
            base.SetFtdValue(e);
            if (e.ID == ZFtdID.FRM_PRESSURE_HB)
            {
                IndicatorValue = _additionalIDs[e.ID];
            }
        }

        public override void DidLoad()
        {
            base.DidLoad();

            // Computed after base.DidLoad so the base setup is finished before the position is
            // set.
            IndicatorPos = this.CalcNeedlePos(this.IndicatorValue);
        }

        private static readonly ZFtdID[] _ids = { ZFtdID.FRM_PRESSURE_HB };
    }
}
