using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ZusiMeterGaugesLib.Gauges;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Base of the digital instruments: a GaugeControlBase whose "device" shows digits.
    /// </summary>
    public class DigitalGaugeControlBase : GaugeControlBase
    {
        public static readonly DependencyProperty IsSettingsModeProperty =
            DependencyProperty.Register("IsSettingsMode", typeof(bool), typeof(DigitalGaugeControlBase), new PropertyMetadata(false));

        /// <summary>
        /// True while the instrument's own settings are edited instead of live values shown.
        /// </summary>
        [Category("Instrument")]
        public bool IsSettingsMode
        {
            get { return (bool)GetValue(IsSettingsModeProperty); }
            set { SetValue(IsSettingsModeProperty, value); }
        }

        /// <summary>
        /// Gives the device its digital template from Themes/Generic.xaml: a clock shows its time
        /// or date, a FahrschalterGauge its lever (DriveLeverDial), every other gauge its value as
        /// digits with its name and unit. ZugInfoGauge keeps the text template of its own style.
        /// </summary>
        protected override void DidLoad()
        {
            base.DidLoad();
            var gauge = Device as Gauge;
            if (gauge == null || gauge is ZugInfoGauge)
                return;
            string key = gauge is ChronometerGauge ? "DigitalChronometerTemplate"
                : gauge is FahrschalterGauge ? "DriveLeverTemplate" : "DigitalGaugeTemplate";
            gauge.Template = (ControlTemplate)FindResource(new ComponentResourceKey(typeof(DigitalGaugeControlBase), key));
        }
    }
}
