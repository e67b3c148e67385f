using System.ComponentModel;
using System.Windows;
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
    }
}
