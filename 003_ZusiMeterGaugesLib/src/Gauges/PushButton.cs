using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Momentary button that reports both the press and the release, so a caller can tell short
    /// from long presses.
    /// </summary>
    public class PushButton : ButtonBase
    {
        static PushButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PushButton), new FrameworkPropertyMetadata(typeof(PushButton)));
        }

        public event EventHandler<PushedChangedEventArgs> StatusChanged;

        /// <summary>
        /// IsPressed also drops when the held mouse leaves the button, which counts as a release.
        /// </summary>
        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);
            StatusChanged?.Invoke(this, new PushedChangedEventArgs((bool)e.NewValue));
        }
    }
}
