/*
 * Draws a vertical scale along the right edge of the control. A spine runs the full height,
 * optional sub-ticks and main ticks point leftward, and longer start and stop lines mark both
 * ends. Labels run from Maximum/Scale at the top downward, one step per main tick, and are
 * right-aligned in a column as wide as "888". OnRender hands each pass to a short-lived Renderer
 * holding the dial and the drawing context, and draws nothing while _updateCounter is non-zero.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Provides a vertical dial that is shared by all gauges.
    /// </summary>
    public class VerticalDial : Dial
    {
        protected override void OnRender(DrawingContext dc)
        {
            // Rendering is skipped entirely while _updateCounter is non-zero.
            if (_updateCounter == 0)
            {
                var renderer = new Renderer(this, dc);
                renderer.Render();
            }
        }

        #region Private classes

        private class Renderer
        {
            private VerticalDial _dial;
            private DrawingContext _dc;
            private readonly Typeface _typeface;

            public Renderer(VerticalDial dial,
                            DrawingContext dc)
            {
                _dial = dial;
                _dc = dc;

                // The label typeface is built once per render from the dial's current font
                // settings.
                _typeface = new Typeface(_dial.FontFamily,
                                         _dial.FontStyle,
                                         _dial.FontWeight,
                                         _dial.FontStretch);
            }

            public void Render()
            {
                double fraction, spacing;
                double x1, x2, x3;
                double y1, y2, y3;
                double endY;
                // Ticks cover y from 13 to ActualHeight - 13, so top and bottom labels centered on
                // their ticks keep room inside the control.
                var inset = 13;
                double realHeight;

                // The spine sits one pixel inside the right edge, and every tick and line is drawn
                // leftward from it.
                x1 = _dial.ActualWidth - 1;
                x2 = x1 - _dial.TickLength;
                y1 = inset;
                y2 = _dial.ActualHeight - inset;
                realHeight = y2 - y1;

                var mainPen = new Pen(_dial.Foreground, _dial.StrokeThickness);
                // Sub-ticks always use a 1-pixel pen, while the spine, main ticks and end lines
                // use StrokeThickness.
                var subPen = new Pen(_dial.Foreground, 1);

                // The spine reaches one pixel past the tick range at both ends (12 against the 13
                // inset).
                _dc.DrawLine(mainPen, new Point(x1, 12), new Point(x1, _dial.ActualHeight - 12));

                // Draw sub-ticks.
                if (_dial.SmallTickFrequency != 0)
                {
                    // Step in pixels is realHeight * frequency / range. Example: 200 px, range
                    // 0..100, frequency 5 gives a 10 px step. Sub-ticks start one step below the
                    // top and stop before the bottom. A zero or negative step draws none.
                    fraction = _dial.SmallTickFrequency / (_dial.Maximum - _dial.Minimum);
                    spacing = realHeight * fraction;
                    x3 = x1 - _dial.SmallTickLength;

                    y3 = y1 + spacing;

                    while (spacing > 0 && y3 < y2)
                    {
                        _dc.DrawLine(subPen, new Point(x1, y3), new Point(x3, y3));
                        y3 += spacing;
                    }
                }

                // Before drawing the labels, we need three important values.
                var ft = new FormattedText("888",
                                   CultureInfo.CurrentCulture,
                                   FlowDirection.LeftToRight,
                                   _typeface,
                                   _dial.FontSize,
                                   _dial.Foreground);
                // The width of "888" fixes the right edge of the label column; labels wider than
                // three digits extend past it to the left.
                var labelWidth = ft.Width;

                // Label values drop by this amount per main tick. Example: TickFrequency 20 and
                // Scale 10 give 2 per tick.
                var labelStep = _dial.TickFrequency / _dial.Scale;

                // We need to calculate the maximum value.
                var labelValue = _dial.Maximum / _dial.Scale;
                var tickIndex = 0;

                fraction = _dial.TickFrequency / (_dial.Maximum - _dial.Minimum);
                spacing = realHeight * fraction;

                // A zero or negative step (for example when Maximum is below Minimum or
                // TickFrequency is 0) returns here, which also skips the start and stop lines.
                if (spacing <= 0)
                    return;

                // Running to half a step past y2 lets the last tick land on y2 even when summing
                // spacing drifts slightly. Example: height 226, range 0..100, TickFrequency 20,
                // Scale 1 give spacing 40 and ticks at 13, 53, 93, 133, 173, 213, labeled 100 to
                // 0.
                endY = y2 + (spacing * 0.5);

                y3 = y1;

                // Draw main ticks.
                while (y3 < endY)
                {
                    _dc.DrawLine(mainPen, new Point(x1, y3), new Point(x2, y3));

                    // Draw tick label.
                    if (_dial.LabelingFrequency > 0 && (tickIndex % _dial.LabelingFrequency) == 0)
                    {
                        // Steps of at least 1 and a value of exactly 0 print in the default
                        // format. Fractional steps print with one decimal in the current culture;
                        // for example Scale 10 and TickFrequency 5 give 10.0, 9.5, 9.0.
                        if (labelValue == 0 || labelStep >= 1)
                        {
                            ft = new FormattedText(labelValue.ToString(),
                                           CultureInfo.CurrentCulture,
                                           FlowDirection.LeftToRight,
                                           _typeface,
                                           _dial.FontSize,
                                           _dial.Foreground);
                        }
                        else
                        {
                            ft = new FormattedText(labelValue.ToString("N1"),
                                           CultureInfo.CurrentCulture,
                                           FlowDirection.LeftToRight,
                                           _typeface,
                                           _dial.FontSize,
                                           _dial.Foreground);
                        }

                        // Each label's right edge lines up at InscriptionOffset plus the "888"
                        // width, and the label is centered vertically on its tick.
                        _dc.DrawText(ft, new Point(_dial.InscriptionOffset + labelWidth - ft.Width, y3 - ft.Height * 0.5));
                    }

                    labelValue -= labelStep;
                    tickIndex++;
                    y3 += spacing;
                }

                x2 = x1 - _dial.TickLength - 2;

                // Start and Stop lines at default tick lengths (+2).
                _dc.DrawLine(mainPen, new Point(x1, y1), new Point(x2, y1));
                _dc.DrawLine(mainPen, new Point(x1, y2), new Point(x2, y2));
            }
        }

        #endregion
    }
}
