/*
 * Draws a horizontal scale along the bottom edge of the control: a baseline, small ticks, major
 * ticks with labels, and taller end marks, all inside 13 px side insets. OnRender draws nothing
 * while _updateCounter is nonzero. Each render creates a short-lived Renderer that captures the
 * dial, the drawing context and a typeface built from the dial's font settings.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace ZusiMeterGaugesLib.Gauges
{
    public class HorizontalDial : Dial
    {
        protected override void OnRender(DrawingContext dc)
        {
            if (_updateCounter == 0)
            {
                var r = new Renderer(this, dc);
                r.Render();
            }
        }

        private class Renderer
        {
            public Renderer(HorizontalDial dial, DrawingContext dc)
            {
                _dial = dial;
                _dc = dc;
                _typeface = new Typeface(_dial.FontFamily, _dial.FontStyle, _dial.FontWeight, _dial.FontStretch);
            }

            private HorizontalDial _dial;
            private DrawingContext _dc;
            private readonly Typeface _typeface;

            public void Render()
            {
                double fraction;
                double spacing;
                // The baseline and all ticks start one pixel above the bottom edge.
                double cy = _dial.ActualHeight - 1;
                double y;
                double left = 13.0;
                double right = _dial.ActualWidth - 13.0;
                var pen = new Pen(_dial.Foreground, _dial.StrokeThickness);
                var penTicks = new Pen(_dial.Foreground, 1);
                // The baseline runs from 12 to width minus 12, one pixel past the tick area on
                // each side.
                _dc.DrawLine(pen, new Point(12, cy), new Point(_dial.ActualWidth - 12, cy));
                double labelValue;
                double labelStep;
                if (_dial.SmallTickFrequency != 0)
                {
                    // Spacing is the tick's share of the range times the pixel span. For range
                    // 0–100, small tick 5 and width 226, the span is 200 and the spacing is 10.
                    // The loop bounds skip both ends, which get the end marks instead. A zero or
                    // negative spacing draws none.
                    fraction = _dial.SmallTickFrequency / (_dial.Maximum - _dial.Minimum);
                    spacing = (right - left) * fraction;
                    y = cy - _dial.SmallTickLength;
                    var x = left + spacing;
                    while (spacing > 0 && x < right)
                    {
                        _dc.DrawLine(penTicks, new Point(x, cy), new Point(x, y));
                        x += spacing;
                    }
                }
                // Labels are values divided by Scale. Example: range 0–100 with TickFrequency 10
                // and Scale 10 gives labels 0, 1, 2 … 10.
                labelStep = _dial.TickFrequency / _dial.Scale;
                labelValue = _dial.Minimum / _dial.Scale;
                var tickIndex = 0;
                fraction = _dial.TickFrequency / (_dial.Maximum - _dial.Minimum);
                spacing = (right - left) * fraction;
                if (spacing <= 0)
                {
                    return;
                }
                // The half-spacing margin keeps floating-point drift from dropping the last tick
                // at right. Example: width 226 with spacing 20 draws x = 13, 33 … 213, which is 11
                // ticks.
                var end = right + spacing * 0.5;
                y = cy - _dial.TickLength;

                for(var x = left; x < end; x += spacing)
                {
                    _dc.DrawLine(pen, new Point(x, cy), new Point(x, y));
                    // With LabelingFrequency 2, ticks 0, 2, 4 … get labels. Zero turns labels off.
                    if (_dial.LabelingFrequency > 0 && tickIndex % _dial.LabelingFrequency == 0)
                    {
                        FormattedText text;
                        // Labels use the default number format when the value is 0 or the step is
                        // at least 1, and one decimal ("N1") otherwise. Example: step 0.5 gives
                        // "0", then "0.5", "1.0".
                        if (labelValue == 0 || labelStep >= 1)
                        {
                            text = new FormattedText(labelValue.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, _dial.FontSize, _dial.Foreground);
                        }
                        else
                        {
                            text = new FormattedText(labelValue.ToString("N1"), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, _dial.FontSize, _dial.Foreground);
                        }
                        // The label is centred horizontally on its tick, with its top at
                        // InscriptionOffset.
                        _dc.DrawText(text, new Point(x - text.Width * 0.5, _dial.InscriptionOffset));
                    }
                    labelValue += labelStep;
                    tickIndex++;
                }
                // End marks are drawn 2 px longer than the major ticks.
                y = cy - _dial.TickLength - 2;
                _dc.DrawLine(pen, new Point(left, cy), new Point(left, y));
                _dc.DrawLine(pen, new Point(right, cy), new Point(right, y));
            }
        }
    }
}
