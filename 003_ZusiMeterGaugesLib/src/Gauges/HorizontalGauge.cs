/*
 * Linear gauge that turns a value into a horizontal needle offset in pixels. The offset is the
 * value's share of the Minimum–Maximum range, clamped to 0–1, times the width of _rect minus 4.5.
 * An out-of-range value also sets Overflow.
 */
using System;
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    public class HorizontalGauge : LinearGaugeBase
    {
        static HorizontalGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HorizontalGauge), new FrameworkPropertyMetadata(typeof(HorizontalGauge)));
        }

        protected override double CalcNeedlePos(double value)
        {
            var pos = (value - Minimum) / (Maximum - Minimum);
            if (pos < 0 || pos > 1)
            {
                // Overflow is only ever set to true here and is never cleared.
                Overflow = true;
            }
            pos = Math.Max(0, Math.Min(1, pos));
            if (_rect == null)
            {
                return 0;
            }
            // Example: range 0–100, value 50 and a _rect width of 104.5 give 50.
            return ((_rect.ActualWidth - 4.5) * pos);
        }
    }
}
