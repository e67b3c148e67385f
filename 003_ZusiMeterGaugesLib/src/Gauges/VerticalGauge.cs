/*
 * Places a vertical gauge's needle. CalcNeedlePos turns a value into a downward offset within
 * _rect, so Maximum maps to 0 and Minimum to the bottom. Example: range 0..100, value 25 and
 * height 204.5 give (204.5 - 4.5) * 0.75 = 150.
 */
using System;
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Represents the base of all vertical gauges.
    /// </summary>
    public class VerticalGauge : LinearGaugeBase
    {
        static VerticalGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VerticalGauge),
                                                     new FrameworkPropertyMetadata(typeof(VerticalGauge)));
        }

        protected override double CalcNeedlePos(double value)
        {
            var percent = (value - Minimum) / (Maximum - Minimum);

            // An out-of-range value sets Overflow but is still clamped to an end of the scale;
            // nothing here clears the flag.
            if (percent < 0 || percent > 1)
                Overflow = true;

            percent = 1 - Math.Max(0, Math.Min(1, percent));

            if (_rect == null)
                return 0;

            return (_rect.ActualHeight - 4.5) * percent;
        }
    }
}
