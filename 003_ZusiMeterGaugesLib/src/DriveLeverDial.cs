/*
 * Draws a lever dial as two filled, outlined triangles. The first is a wedge in the lower half
 * whose tall side flips between left and right depending on whether Value is below Neutral. The
 * second is a downward-pointing marker at the top, centred on NeedlePos. Properties flagged
 * AffectsRender cause a new OnRender pass, and Stroke and StrokeThickness also push their values
 * into one cached Pen that both triangles share.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ZusiMeterGaugesLib
{
    public class DriveLeverDial : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(DriveLeverDial), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HasFastBrakeProperty = DependencyProperty.Register("HasFastBrake", typeof(bool), typeof(DriveLeverDial), new PropertyMetadata(true));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(DriveLeverDial), new FrameworkPropertyMetadata(22.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// NeedlePos is used directly as an x coordinate in OnRender, without scaling by Maximum or
        /// Value, so it must already be in layout units.
        /// </summary>
        public static readonly DependencyProperty NeedlePosProperty = DependencyProperty.Register("NeedlePos", typeof(double), typeof(DriveLeverDial), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Neutral is the threshold that OnRender compares Value against; with the defaults (Value
        /// 0 &lt; Neutral 8) the wedge starts in its left-tall form.
        /// </summary>
        public static readonly DependencyProperty NeutralProperty = DependencyProperty.Register("Neutral", typeof(double), typeof(DriveLeverDial), new FrameworkPropertyMetadata(8.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The callback copies the new brush into _pen, since OnRender draws with _pen and never
        /// reads Stroke itself.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(DriveLeverDial), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender, OnStrokeChanged));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(DriveLeverDial), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender, OnStrokeThicknessChanged));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(DriveLeverDial), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));


        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public bool HasFastBrake
        {
            get { return (bool)GetValue(HasFastBrakeProperty); }
            set { SetValue(HasFastBrakeProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double NeedlePos
        {
            get { return (double)GetValue(NeedlePosProperty); }
            set { SetValue(NeedlePosProperty, value); }
        }

        public double Neutral
        {
            get { return (double)GetValue(NeutralProperty); }
            set { SetValue(NeutralProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }


        protected override void OnRender(DrawingContext dc)
        {
            PointCollection pc = new PointCollection();
            // The wedge top is one unit below the midpoint. Math.Round uses banker's rounding, so
            // height 41 gives Round(20.5) = 20 and the top at y = 21, the same as for height 40.
            double childtriangle = Math.Round(ActualHeight * 0.5) + 1;
            double neutral = Neutral;
            double value = Value;
            StreamGeometry sg = new StreamGeometry();

            pc.Clear();

            using (StreamGeometryContext sgc = sg.Open())
            {
                // Below neutral the wedge is tall on the left and slopes down to the right; at or
                // above neutral it is mirrored. The 4.5 inset and the ActualHeight - 0.5 bottom
                // place vertices on half-unit positions inside the bounds.
                if (value < neutral)
                {
                    sgc.BeginFigure(new Point(4.5, childtriangle), true, true);
                    pc.Add(new Point(ActualWidth - 4.5, ActualHeight - 0.5));
                    pc.Add(new Point(4.5, ActualHeight - 0.5));
                }
                else
                {
                    sgc.BeginFigure(new Point(4.5, ActualHeight - 0.5), true, true);
                    pc.Add(new Point(ActualWidth - 4.5, childtriangle));
                    pc.Add(new Point(ActualWidth - 4.5, ActualHeight - 0.5));
                }

                // The figure was begun filled and closed, so two points suffice; closing adds the
                // edge back to the start point.
                sgc.PolyLineTo(pc, true, true);

                dc.DrawGeometry(Fill, _pen, sg);
            }

            StreamGeometry indicator = new StreamGeometry();

            // The collection is reused, so the wedge's points must be removed first or they would
            // be appended to the marker figure.
            pc.Clear();
            // The marker tip sits two units above the wedge top: for height 40 the tip is at y =
            // 19 and the wedge starts at 21.
            childtriangle = Math.Round(ActualHeight * 0.5) - 1;

            using (StreamGeometryContext sgc = indicator.Open())
            {
                sgc.BeginFigure(new Point(NeedlePos - 4.5, 0.5), true, true);
                pc.Add(new Point(NeedlePos + 4.5, 0.5));
                pc.Add(new Point(NeedlePos, childtriangle));

                sgc.PolyLineTo(pc, true, true);

                dc.DrawGeometry(Fill, _pen, indicator);
            }
        }

        private static void OnStrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => (d as DriveLeverDial).OnStrokeChanged((Brush)e.NewValue);

        private void OnStrokeChanged(Brush value)
            => UpdatePen(value, StrokeThickness);

        private static void OnStrokeThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => (d as DriveLeverDial).OnStrokeThicknessChanged((double)e.NewValue);

        private void OnStrokeThicknessChanged(double value)
            => UpdatePen(Stroke, value);

        /// <summary>
        /// Each callback passes only the changed value and reads the other from its property, so
        /// the pen carries both.
        /// </summary>
        private void UpdatePen(Brush brush, double thickness)
        {
            _pen.Brush = brush;
            _pen.Thickness = thickness;
        }

        /// <summary>
        /// Starts with the same defaults as Stroke and StrokeThickness, because change callbacks do
        /// not run for default values.
        /// </summary>
        private System.Windows.Media.Pen _pen = new Pen(Brushes.Black, 1.0);
    }
}
