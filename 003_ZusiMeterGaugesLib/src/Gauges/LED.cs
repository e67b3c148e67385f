/*
 * A WPF control that only holds two settings, a colour that defaults to red and an on/off Status
 * that defaults to false. It draws nothing itself, so its look comes from the default style keyed
 * to the LED type, which the static constructor selects.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZusiMeterGaugesLib.Gauges
{
    public class LED : Control
    {
        /// <summary>
        /// Changing Color triggers a re-render, while Status is registered without that flag.
        /// </summary>
        public static DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(LEDColor), typeof(LED),
              new FrameworkPropertyMetadata(LEDColor.Red, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Die Farbe der LED
        /// </summary>
        [Category("LED")]
        public LEDColor Color
        {
            get { return (LEDColor)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(bool), typeof(LED), new PropertyMetadata(false));

        [Category("LED")]
        public bool Status
        {
            get { return (bool)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        static LED()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LED), new FrameworkPropertyMetadata(typeof(LED)));
        }
    }
}
