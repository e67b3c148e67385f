using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using ZusiMeterGaugesLib.Controls;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Scale settings for a round dial. Every property except AdditionalLabels is registered with
    /// AffectsRender, so assigning one invalidates the visual by itself. BeginUpdate and EndUpdate
    /// add one explicit Render call after a batch of changes.
    /// </summary>
    public class Dial : RerenderableControl, IDial
    {
        /// <summary>
        /// Counts the open BeginUpdate calls. Render runs only when this drops back to zero.
        /// </summary>
        protected int _updateCounter;

        public Dial()
        {
            // Wird Teil der Render-Kette

            CallOnRenderBase = true;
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
        /// The default collection is created once at registration, so every Dial that never assigns
        /// its own list shares that single instance. This property has no AffectsRender flag, so
        /// replacing or editing the collection does not redraw the dial by itself.
        /// </summary>
        public static readonly DependencyProperty AdditionalLabelsProperty =
            DependencyProperty.Register("AdditionalLabels", typeof(ObservableCollection<AdditionalLabel>), typeof(Dial), new FrameworkPropertyMetadata(new ObservableCollection<AdditionalLabel>()));

        #endregion

        #region InscriptionOffset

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

        [Browsable(true), Category("Dial")]
        public uint LabelingFrequency
        {
            get { return (uint)GetValue(LabelingFrequencyProperty); }
            set { SetValue(LabelingFrequencyProperty, value); }
        }

        /// <summary>
        /// The default is cast to uint because a dependency property's default must match the
        /// registered type exactly. A plain 1 would be an int and registration would throw.
        /// </summary>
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

        /// <summary>
        /// Maximum is not coerced against Minimum, so the two can be set in either order.
        /// </summary>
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

        #endregion

        #region Methoden

        /// <summary>
        /// Calls may nest. Each one needs a matching EndUpdate before the final Render happens.
        /// </summary>
        public void BeginUpdate()
        {
            _updateCounter++;
        }

        public void EndUpdate()
        {
            // An EndUpdate without an open BeginUpdate is ignored, so the counter never goes
            // negative and no Render is triggered.
            if (_updateCounter > 0)
            {
                _updateCounter--;

                // Only the outermost EndUpdate renders. Begin, Begin, End leaves the counter at 1
                // and draws nothing; the second End brings it to 0 and renders once.
                if (_updateCounter == 0)
                {
                    Render();
                }
            }
        }

        #endregion

    }
}
