/*
 * Draws a round WPF gauge scale with major and minor ticks spread from StartAngle to EndAngle, and
 * a numeric label on every LabelingFrequency-th major tick. Every scale setting is a dependency
 * property flagged AffectsRender, so any change leads to a new Render pass that rebuilds the whole
 * drawing from current values. Render passes each tick position, as a fraction of the range, to
 * DrawTick, which returns the angle it used so the label can sit on the same spoke. BeginUpdate
 * and EndUpdate share a counter: while it is above zero Render draws nothing, and the last
 * EndUpdate asks for one redraw.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using ZusiMeterGaugesLib.Controls;

namespace ZusiMeterGaugesLib.Gauges
{
    public class Dial : RerenderableControl, IDial
    {
        /// <summary>
        /// Nesting depth of BeginUpdate calls. Render draws nothing while it is above zero. It
        /// never goes below zero because EndUpdate ignores unmatched calls.
        /// </summary>
        protected int _updateCounter;

        public Dial()
        {
            // Wird Teil der Render-Kette

            CallOnRenderBase = true;
            AdditionalLabels = new ObservableCollection<AdditionalLabel>();
        }

        #region Properties

        #region AdditionalLabels

        [Category("Dial")]
        public ObservableCollection<AdditionalLabel> AdditionalLabels
        {
            get { return (ObservableCollection<AdditionalLabel>)GetValue(AdditionalLabelsProperty); }
            set { SetValue(AdditionalLabelsProperty, value); }
        }

        /// <summary>
        /// Each Dial gets its own collection in its constructor, so no two dials share the default
        /// one created at registration. This property has no AffectsRender flag, so
        /// replacing or editing the collection does not redraw the dial by itself.
        /// </summary>
        public static readonly DependencyProperty AdditionalLabelsProperty =
            DependencyProperty.Register("AdditionalLabels", typeof(ObservableCollection<AdditionalLabel>), typeof(Dial), new FrameworkPropertyMetadata(new ObservableCollection<AdditionalLabel>()));

        #endregion

        #region InscriptionOffset

        /// <summary>
        /// Extra distance in pixels that moves every label further inward from the inner end of the
        /// major ticks; a negative value moves labels outward.
        /// </summary>
        [Browsable(true), Category("Dial")]
        public double InscriptionOffset
        {
            get => (double)GetValue(InscriptionOffsetProperty);
            set => SetValue(InscriptionOffsetProperty, value);
        }

        public static readonly DependencyProperty InscriptionOffsetProperty =
            DependencyProperty.Register("InscriptionOffset", typeof(double), typeof(Dial), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region LabelingFrequency

        /// <summary>
        /// Labels every LabelingFrequency-th major tick, counting from the one at Minimum: with 2,
        /// ticks 0, 2, 4 and so on get labels. A value of 0 turns off all labels.
        /// </summary>
        [Browsable(true), Category("Dial")]
        public uint LabelingFrequency
        {
            get { return (uint)GetValue(LabelingFrequencyProperty); }
            set { SetValue(LabelingFrequencyProperty, value); }
        }

        public static readonly DependencyProperty LabelingFrequencyProperty =
            DependencyProperty.Register("LabelingFrequency", typeof(uint), typeof(Dial), new FrameworkPropertyMetadata((uint)1, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region Maximum

        [Browsable(true), Category("Dial")]
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(Dial), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region Minimum

        [Browsable(true), Category("Dial")]
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(Dial), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region Scale

        /// <summary>
        /// Divisor applied only to label values, not to tick positions: with ticks every 10 up to
        /// 100 and Scale 10, the labels read 0 to 10. Render treats 0 as 1.
        /// </summary>
        [Browsable(true), Category("Dial")]
        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(Dial), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region SmallTickFrequency

        /// <summary>
        /// Spacing of the thin one-pixel ticks in value units. With the default 0, range divided by
        /// it is infinite, which fails the 1000-tick limit, so no small ticks are drawn.
        /// </summary>
        [Browsable(true), Category("Dial")]
        public double SmallTickFrequency
        {
            get { return (double)GetValue(SmallTickFrequencyProperty); }
            set { SetValue(SmallTickFrequencyProperty, value); }
        }

        public static readonly DependencyProperty SmallTickFrequencyProperty =
            DependencyProperty.Register("SmallTickFrequency", typeof(double), typeof(Dial), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region StrokeThickness

        /// <summary>
        /// Pen width of the major ticks, and also the margin kept between the outer tick ends and
        /// the edge of the control.
        /// </summary>
        [Browsable(true), Category("Dial")]
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(Dial), new FrameworkPropertyMetadata(2.0, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region SmallTickLength

        [Browsable(true), Category("Dial")]
        public double SmallTickLength
        {
            get { return (double)GetValue(SmallTickLengthProperty); }
            set { SetValue(SmallTickLengthProperty, value); }
        }

        public static readonly DependencyProperty SmallTickLengthProperty =
            DependencyProperty.Register("SmallTickLength", typeof(double), typeof(Dial), new FrameworkPropertyMetadata(4.0, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region SuppressFirstTickLabel

        [Browsable(true)]
        [Category("Dial")]
        public bool SuppressFirstTickLabel
        {
            get { return (bool)GetValue(SuppressFirstTickLabelProperty); }
            set { SetValue(SuppressFirstTickLabelProperty, value); }
        }

        public static readonly DependencyProperty SuppressFirstTickLabelProperty =
            DependencyProperty.Register("SuppressFirstTickLabel", typeof(bool), typeof(Dial), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region TickFrequency

        /// <summary>
        /// Spacing of major ticks in value units; with the defaults of 0 to 100 and 10 it yields
        /// eleven ticks. Its sign must match Maximum minus Minimum or nothing is drawn.
        /// </summary>
        [Browsable(true), Category("Dial")]
        public double TickFrequency
        {
            get { return (double)GetValue(TickFrequencyProperty); }
            set { SetValue(TickFrequencyProperty, value); }
        }

        public static readonly DependencyProperty TickFrequencyProperty =
            DependencyProperty.Register("TickFrequency", typeof(double), typeof(Dial), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region TickLength

        [Browsable(true), Category("Dial")]
        public double TickLength
        {
            get { return (double)GetValue(TickLengthProperty); }
            set { SetValue(TickLengthProperty, value); }
        }

        public static readonly DependencyProperty TickLengthProperty =
            DependencyProperty.Register("TickLength", typeof(double), typeof(Dial), new FrameworkPropertyMetadata(6.0, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region StartAngle, EndAngle

        /// <summary>
        /// Angle in degrees of Minimum on the round scale; 0 points up and angles grow clockwise,
        /// as for Gauge.NeedlePos.
        /// </summary>
        [Browsable(true), Category("Dial")]
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(Dial), new FrameworkPropertyMetadata(-135.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Angle in degrees of Maximum, using the same convention as StartAngle; an EndAngle below
        /// StartAngle runs the scale counterclockwise. The defaults give a 270 degree sweep with
        /// the gap at the bottom.
        /// </summary>
        [Browsable(true), Category("Dial")]
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(Dial), new FrameworkPropertyMetadata(135.0, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #endregion

        #region Methoden

        /// <summary>
        /// Draws the round scale (HorizontalDial and VerticalDial draw their own): a major tick
        /// every TickFrequency from Minimum, a small tick every SmallTickFrequency, and a label
        /// (value / Scale) on every LabelingFrequency-th major tick, inside the ticks. Range and
        /// frequencies may all be negative (braking forces): only their ratios are used, so the
        /// scale is drawn whenever the ticks and the range have the same sign.
        /// </summary>
        protected override void Render(DrawingContext dc)
        {
            // The product is zero or negative for an empty range, a zero TickFrequency, or a range
            // and ticks of opposite sign, leaving no scale to draw. Minimum 0, Maximum -50 and
            // TickFrequency -10 give 500, so that scale is drawn.
            double range = Maximum - Minimum;
            if (_updateCounter != 0 || range * TickFrequency <= 0)
                return;
            // The scale is centred in the control, with a radius taken from the smaller half-size:
            // 200 by 100 with StrokeThickness 2 gives centre (100, 50) and r 48.
            var c = new Point(ActualWidth * 0.5, ActualHeight * 0.5);
            double r = Math.Min(c.X, c.Y) - StrokeThickness;
            // A Scale of 0 would divide label values by zero, so it falls back to 1; step is the
            // label spacing in displayed units and only picks the number format.
            double scale = Scale == 0 ? 1 : Scale;
            double step = TickFrequency / scale;
            var tf = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            double dip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            // At most 1000 ticks, so a tiny frequency cannot stall the drawing.
            if (range / SmallTickFrequency > 0 && range / SmallTickFrequency <= 1000)
            {
                var thin = new Pen(Foreground, 1);
                // The 1e-9 tolerance keeps the tick at Maximum when the quotient of range and
                // frequency lands a rounding error below a whole number.
                for (int i = 0; i <= range / SmallTickFrequency * (1 + 1e-9); i++)
                    DrawTick(dc, thin, c, r, SmallTickLength, i * SmallTickFrequency / range);
            }
            var pen = new Pen(Foreground, StrokeThickness);
            // Uses the same tolerance as the small ticks; the cap on n limits major ticks to 1001
            // even when the quotient is huge.
            for (int n = 0; n <= range / TickFrequency * (1 + 1e-9) && n <= 1000; n++)
            {
                // The fraction runs from 0 at Minimum to 1 at Maximum: with 0 to 100, ticks every
                // 10 and the default angles, n 5 gives 0.5 and an angle of 0, straight up.
                double a = DrawTick(dc, pen, c, r, TickLength, n * TickFrequency / range);
                // Checking LabelingFrequency first avoids the remainder by zero that a value of 0
                // would cause.
                if (LabelingFrequency > 0 && n % LabelingFrequency == 0 && !(n == 0 && SuppressFirstTickLabel))
                {
                    // Rounding to six decimals removes floating noise such as 0.30000000000000004
                    // before formatting.
                    double v = Math.Round((Minimum + n * TickFrequency) / scale, 6);
                    // Whole-unit steps print the plain number and finer steps print one decimal in
                    // the current culture. Scale 100 with ticks every 10 labels tick 3 as 0.3,
                    // while 0 always prints as 0.
                    var text = new FormattedText(v == 0 || step >= 1 ? v.ToString() : v.ToString("N1"), CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight, tf, FontSize, Foreground, dip);
                    // The label centre sits inside the tick's inner end by InscriptionOffset, a
                    // 2-pixel gap and half the text's larger side, which keeps the text box
                    // roughly clear of the tick whatever the angle.
                    double lr = r - TickLength - InscriptionOffset - 2 - Math.Max(text.Width, text.Height) * 0.5;
                    // Subtracting half the width and half the height centres the text on the point
                    // at radius lr along the tick's angle.
                    dc.DrawText(text, new Point(c.X + Math.Sin(a) * lr - text.Width * 0.5, c.Y - Math.Cos(a) * lr - text.Height * 0.5));
                }
            }
        }

        /// <summary>
        /// Draws one tick inwards from radius r at the fraction f (0 to 1) of the scale and returns
        /// its angle in radians.
        /// </summary>
        private double DrawTick(DrawingContext dc, Pen pen, Point c, double r, double length, double f)
        {
            // Interpolates linearly between the two angles, then converts degrees to radians for
            // Math.Sin and Math.Cos.
            double a = (StartAngle + (EndAngle - StartAngle) * f) * Math.PI / 180;
            double sin = Math.Sin(a), cos = Math.Cos(a);
            // Sine gives x and minus cosine gives y because screen y grows downward: angle 0 lands
            // at (c.X, c.Y - r), the top, and 90 degrees lands at the right.
            dc.DrawLine(pen, new Point(c.X + sin * r, c.Y - cos * r), new Point(c.X + sin * (r - length), c.Y - cos * (r - length)));
            return a;
        }

        public void BeginUpdate()
        {
            _updateCounter++;
        }

        public void EndUpdate()
        {
            // The check makes a surplus EndUpdate do nothing. Only the call that brings the
            // counter back to zero asks for a redraw, so a batch of property changes ends in one
            // drawing.
            if (_updateCounter > 0)
            {
                _updateCounter--;

                if (_updateCounter == 0)
                {
                    Render();
                }
            }
        }

        #endregion

    }
}
