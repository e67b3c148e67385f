using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FahrpultLib;
using ZusiMeterGaugesLib.GaugeTemplates;
using ZusiMeterGaugesLib.Interfaces;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Round measuring instrument and base of all gauges. Value is shown as the needle angle
    /// NeedlePos, Minimum to Maximum mapped onto DialStartAngle to DialEndAngle; subclasses with
    /// another scale override CalcNeedlePos. Templates set and save the settings by name, so
    /// they are dependency properties.
    /// </summary>
    public class Gauge : Control, IGauge, IGaugeControl
    {
        /// <summary>
        /// The latest value of each registered id. Keys are only ever added, so they keep their
        /// registration order, which callers read back by index.
        /// </summary>
        protected Dictionary<ZFtdID, double> _additionalIDs = new Dictionary<ZFtdID, double>();

        /// <summary>
        /// Counts the open BeginUpdate calls. The needle positions are recomputed only when this
        /// drops back to zero.
        /// </summary>
        private int _updateCounter;

        #region DependencyProperties

        public static readonly DependencyProperty ClassicStyleProperty =
            DependencyProperty.Register("ClassicStyle", typeof(bool), typeof(Gauge), new PropertyMetadata(false));

        public static readonly DependencyProperty DialEndAngleProperty =
            DependencyProperty.Register("DialEndAngle", typeof(double), typeof(Gauge), new PropertyMetadata(135.0));

        public static readonly DependencyProperty DialScaleProperty =
            DependencyProperty.Register("DialScale", typeof(double), typeof(Gauge), new PropertyMetadata(1.0));

        public static readonly DependencyProperty DialStartAngleProperty =
            DependencyProperty.Register("DialStartAngle", typeof(double), typeof(Gauge), new PropertyMetadata(-135.0));

        public static readonly DependencyProperty DialStrokeThicknessProperty =
            DependencyProperty.Register("DialStrokeThickness", typeof(double), typeof(Gauge), new PropertyMetadata(2.0));

        public static readonly DependencyProperty ExtraProperty =
            DependencyProperty.Register("Extra", typeof(double), typeof(Gauge), new PropertyMetadata(0.0));

        public static readonly DependencyProperty FtdIDProperty =
            DependencyProperty.Register("FtdID", typeof(ZFtdID), typeof(Gauge), new PropertyMetadata(ZFtdID.Unknown));

        public static readonly DependencyProperty GaugeNameProperty =
            DependencyProperty.Register("GaugeName", typeof(string), typeof(Gauge), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty GaugeNameFontSizeProperty =
            DependencyProperty.Register("GaugeNameFontSize", typeof(double), typeof(Gauge), new PropertyMetadata(10.0));

        public static readonly DependencyProperty HasDigitalDisplayProperty =
            DependencyProperty.Register("HasDigitalDisplay", typeof(bool), typeof(Gauge), new PropertyMetadata(false));

        public static readonly DependencyProperty HasExtraProperty =
            DependencyProperty.Register("HasExtra", typeof(bool), typeof(Gauge), new PropertyMetadata(false));

        public static readonly DependencyProperty HasOverflowLEDProperty =
            DependencyProperty.Register("HasOverflowLED", typeof(bool), typeof(Gauge), new PropertyMetadata(true));

        public static readonly DependencyProperty HasPassepartoutProperty =
            DependencyProperty.Register("HasPassepartout", typeof(bool), typeof(Gauge), new PropertyMetadata(false));

        public static readonly DependencyProperty IndicatorProperty =
            DependencyProperty.Register("Indicator", typeof(IndicatorType), typeof(Gauge), new PropertyMetadata(IndicatorType.Off, OnIndicatorChanged));

        public static readonly DependencyProperty IndicatorColorProperty =
            DependencyProperty.Register("IndicatorColor", typeof(Brush), typeof(Gauge), new PropertyMetadata(null));

        private static readonly DependencyPropertyKey _keyIndicatorPos =
            DependencyProperty.RegisterReadOnly("IndicatorPos", typeof(double), typeof(Gauge), new PropertyMetadata(0.0));
        public static readonly DependencyProperty IndicatorPosProperty = _keyIndicatorPos.DependencyProperty;

        public static readonly DependencyProperty IndicatorValueProperty =
            DependencyProperty.Register("IndicatorValue", typeof(double), typeof(Gauge), new PropertyMetadata(0.0, OnIndicatorValueChanged));

        private static readonly DependencyPropertyKey _keyIsSteuerwagen =
            DependencyProperty.RegisterReadOnly("IsSteuerwagen", typeof(bool), typeof(Gauge), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSteuerwagenProperty = _keyIsSteuerwagen.DependencyProperty;

        /// <summary>
        /// The default is cast to uint because a dependency property's default must match the
        /// registered type exactly.
        /// </summary>
        public static readonly DependencyProperty LabelingFrequencyProperty =
            DependencyProperty.Register("LabelingFrequency", typeof(uint), typeof(Gauge), new PropertyMetadata((uint)1));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(Gauge), new PropertyMetadata(100.0, OnMaximumChanged));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(Gauge), new PropertyMetadata(0.0));

        public static readonly DependencyProperty NeedleFaceProperty =
            DependencyProperty.Register("NeedleFace", typeof(NeedleFaceType), typeof(Gauge), new PropertyMetadata(NeedleFaceType.Simple));

        private static readonly DependencyPropertyKey _keyNeedlePos =
            DependencyProperty.RegisterReadOnly("NeedlePos", typeof(double), typeof(Gauge), new PropertyMetadata(0.0));
        public static readonly DependencyProperty NeedlePosProperty = _keyNeedlePos.DependencyProperty;

        public static readonly DependencyProperty NumDecimalsProperty =
            DependencyProperty.Register("NumDecimals", typeof(uint), typeof(Gauge), new PropertyMetadata((uint)0));

        private static readonly DependencyPropertyKey _keyOverflow =
            DependencyProperty.RegisterReadOnly("Overflow", typeof(bool), typeof(Gauge), new PropertyMetadata(false));
        public static readonly DependencyProperty OverflowProperty = _keyOverflow.DependencyProperty;

        public static readonly DependencyProperty SmallTickFrequencyProperty =
            DependencyProperty.Register("SmallTickFrequency", typeof(double), typeof(Gauge), new PropertyMetadata(0.0));

        public static readonly DependencyProperty SuppressFirstTickLabelProperty =
            DependencyProperty.Register("SuppressFirstTickLabel", typeof(bool), typeof(Gauge), new PropertyMetadata(false));

        public static readonly DependencyProperty TickFrequencyProperty =
            DependencyProperty.Register("TickFrequency", typeof(double), typeof(Gauge), new PropertyMetadata(10.0));

        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register("Unit", typeof(MeasuringUnit), typeof(Gauge), new PropertyMetadata(MeasuringUnit.None));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(Gauge), new PropertyMetadata(0.0, OnValueChanged));

        /// <summary>
        /// Every received value is multiplied by this before it is stored.
        /// </summary>
        public static readonly DependencyProperty ValueMultiplierProperty =
            DependencyProperty.Register("ValueMultiplier", typeof(double), typeof(Gauge), new PropertyMetadata(1.0));

        #endregion

        /// <summary>
        /// Raised when a setting that is saved with the layout changes.
        /// </summary>
        public event EventHandler Dirty;

        #region Properties

        [Category("Instrument")]
        public bool ClassicStyle
        {
            get { return (bool)GetValue(ClassicStyleProperty); }
            set { SetValue(ClassicStyleProperty, value); }
        }

        [Category("Instrument")]
        public double DialEndAngle
        {
            get { return (double)GetValue(DialEndAngleProperty); }
            set { SetValue(DialEndAngleProperty, value); }
        }

        /// <summary>
        /// Divisor for the scale labels, e.g. 1000 labels 14000 as 14.
        /// </summary>
        [Category("Instrument")]
        public double DialScale
        {
            get { return (double)GetValue(DialScaleProperty); }
            set { SetValue(DialScaleProperty, value); }
        }

        [Category("Instrument")]
        public double DialStartAngle
        {
            get { return (double)GetValue(DialStartAngleProperty); }
            set { SetValue(DialStartAngleProperty, value); }
        }

        [Category("Instrument")]
        public double DialStrokeThickness
        {
            get { return (double)GetValue(DialStrokeThicknessProperty); }
            set { SetValue(DialStrokeThicknessProperty, value); }
        }

        public double Extra
        {
            get { return (double)GetValue(ExtraProperty); }
            set { SetValue(ExtraProperty, value); }
        }

        [Category("Instrument")]
        public ZFtdID FtdID
        {
            get { return (ZFtdID)GetValue(FtdIDProperty); }
            set { SetValue(FtdIDProperty, value); }
        }

        [Category("Instrument")]
        public string GaugeName
        {
            get { return (string)GetValue(GaugeNameProperty); }
            set { SetValue(GaugeNameProperty, value); }
        }

        [Category("Instrument")]
        public double GaugeNameFontSize
        {
            get { return (double)GetValue(GaugeNameFontSizeProperty); }
            set { SetValue(GaugeNameFontSizeProperty, value); }
        }

        [Category("Instrument")]
        public bool HasDigitalDisplay
        {
            get { return (bool)GetValue(HasDigitalDisplayProperty); }
            set { SetValue(HasDigitalDisplayProperty, value); }
        }

        public bool HasExtra
        {
            get { return (bool)GetValue(HasExtraProperty); }
            set { SetValue(HasExtraProperty, value); }
        }

        [Category("Instrument")]
        public bool HasOverflowLED
        {
            get { return (bool)GetValue(HasOverflowLEDProperty); }
            set { SetValue(HasOverflowLEDProperty, value); }
        }

        [Category("Instrument")]
        public bool HasPassepartout
        {
            get { return (bool)GetValue(HasPassepartoutProperty); }
            set { SetValue(HasPassepartoutProperty, value); }
        }

        [Category("Instrument")]
        public IndicatorType Indicator
        {
            get { return (IndicatorType)GetValue(IndicatorProperty); }
            set { SetValue(IndicatorProperty, value); }
        }

        public Brush IndicatorColor
        {
            get { return (Brush)GetValue(IndicatorColorProperty); }
            set { SetValue(IndicatorColorProperty, value); }
        }

        /// <summary>
        /// Position of the indicator mark, computed from IndicatorValue like NeedlePos.
        /// </summary>
        public double IndicatorPos
        {
            get { return (double)GetValue(IndicatorPosProperty); }
            protected set { SetValue(_keyIndicatorPos, value); }
        }

        public double IndicatorValue
        {
            get { return (double)GetValue(IndicatorValueProperty); }
            set { SetValue(IndicatorValueProperty, value); }
        }

        /// <summary>
        /// Set only by the gauge itself; the templates do not apply it to a Gauge.
        /// </summary>
        public bool IsSteuerwagen
        {
            get { return (bool)GetValue(IsSteuerwagenProperty); }
            protected set { SetValue(_keyIsSteuerwagen, value); }
        }

        [Category("Instrument")]
        public uint LabelingFrequency
        {
            get { return (uint)GetValue(LabelingFrequencyProperty); }
            set { SetValue(LabelingFrequencyProperty, value); }
        }

        [Category("Instrument")]
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        [Category("Instrument")]
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        [Category("Instrument")]
        public NeedleFaceType NeedleFace
        {
            get { return (NeedleFaceType)GetValue(NeedleFaceProperty); }
            set { SetValue(NeedleFaceProperty, value); }
        }

        /// <summary>
        /// Needle angle in degrees for the round gauge, an offset in pixels for the linear ones.
        /// </summary>
        public double NeedlePos
        {
            get { return (double)GetValue(NeedlePosProperty); }
            protected set { SetValue(_keyNeedlePos, value); }
        }

        [Category("Instrument")]
        public uint NumDecimals
        {
            get { return (uint)GetValue(NumDecimalsProperty); }
            set { SetValue(NumDecimalsProperty, value); }
        }

        /// <summary>
        /// Set when Value leaves Minimum to Maximum, and kept until ClearOverflow.
        /// </summary>
        public bool Overflow
        {
            get { return (bool)GetValue(OverflowProperty); }
            protected set { SetValue(_keyOverflow, value); }
        }

        [Category("Instrument")]
        public double SmallTickFrequency
        {
            get { return (double)GetValue(SmallTickFrequencyProperty); }
            set { SetValue(SmallTickFrequencyProperty, value); }
        }

        [Category("Instrument")]
        public bool SuppressFirstTickLabel
        {
            get { return (bool)GetValue(SuppressFirstTickLabelProperty); }
            set { SetValue(SuppressFirstTickLabelProperty, value); }
        }

        [Category("Instrument")]
        public double TickFrequency
        {
            get { return (double)GetValue(TickFrequencyProperty); }
            set { SetValue(TickFrequencyProperty, value); }
        }

        [Category("Instrument")]
        public MeasuringUnit Unit
        {
            get { return (MeasuringUnit)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        [Category("Instrument")]
        public double ValueMultiplier
        {
            get { return (double)GetValue(ValueMultiplierProperty); }
            set { SetValue(ValueMultiplierProperty, value); }
        }

        /// <summary>
        /// A gauge placed directly in a layout is its own device.
        /// </summary>
        public IGauge Device
        {
            get { return this; }
        }

        #endregion

        static Gauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Gauge), new FrameworkPropertyMetadata(typeof(Gauge)));
        }

        public Gauge()
        {
            // Loaded can fire again when the gauge re-enters the visual tree, so DidLoad may run
            // more than once.
            Loaded += (s, e) => DidLoad();
        }

        #region Methods

        /// <summary>
        /// Bubbles the registration event of ComponentControl, so the hosting program registers
        /// gauges and components alike. Overrides call the base to keep this.
        /// </summary>
        public virtual void DidLoad()
        {
            // A gauge that a layout template created itself takes the template's settings here.
            GaugeTemplateBase.GetGaugeTemplate(this)?.ApplyTemplate(this);
            RaiseEvent(new RoutedEventArgs(ComponentControl.RegisterGaugeEvent, this));
        }

        /// <summary>
        /// Registers ids whose values are kept in _additionalIDs, after those registered before.
        /// An id that is already registered keeps its place and value.
        /// </summary>
        public void SetAdditionalIDs(IEnumerable<ZFtdID> ids)
        {
            foreach (var id in ids)
            {
                if (!_additionalIDs.ContainsKey(id))
                {
                    _additionalIDs.Add(id, 0.0);
                }
            }
        }

        public IEnumerable<ZFtdID> GetAdditionalIDs()
        {
            return _additionalIDs.Keys;
        }

        public virtual IEnumerable<ZProgID> GetProgIDs()
        {
            return new ZProgID[0];
        }

        /// <summary>
        /// Stores the value, times ValueMultiplier, for a registered id, and shows it as Value when
        /// the id is FtdID. Other ids are ignored.
        /// </summary>
        public virtual void SetFtdValue(DriverCabEventArgs e)
        {
            bool registered = _additionalIDs.ContainsKey(e.ID);
            if (!registered && e.ID != FtdID)
            {
                return;
            }
            double value = e.ToValue<double>() * ValueMultiplier;
            if (registered)
            {
                _additionalIDs[e.ID] = value;
            }
            if (e.ID == FtdID)
            {
                Value = value;
            }
        }

        /// <summary>
        /// Callback for program values; the base ignores them.
        /// </summary>
        public virtual void SetProgValue(ProgramDataEventArgs e)
        {
        }

        public void ClearOverflow()
        {
            Overflow = false;
        }

        /// <summary>
        /// Calls may nest. Until the matching outermost EndUpdate, changes of Value, Maximum and
        /// IndicatorValue do not move the needles.
        /// </summary>
        public void BeginUpdate()
        {
            _updateCounter++;
        }

        /// <summary>
        /// An EndUpdate without an open BeginUpdate is ignored. The outermost one recomputes both
        /// needle positions from the final settings.
        /// </summary>
        public void EndUpdate()
        {
            if (_updateCounter > 0)
            {
                _updateCounter--;

                if (_updateCounter == 0)
                {
                    UpdatePositions();
                }
            }
        }

        /// <summary>
        /// Maps value from Minimum to Maximum onto DialStartAngle to DialEndAngle, clamped to the
        /// dial. Example: -135 to 135 over 0 to 10 puts 5 at 0 degrees.
        /// </summary>
        protected virtual double CalcNeedlePos(double value)
        {
            var pos = (value - Minimum) / (Maximum - Minimum);
            pos = Math.Max(0, Math.Min(1, pos));
            return DialStartAngle + (DialEndAngle - DialStartAngle) * pos;
        }

        protected void OnDirty()
        {
            Dirty?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when Indicator changes. The base does nothing; the tachometers fetch the
        /// indicator's value here.
        /// </summary>
        protected virtual void OnIndicatorChanged(IndicatorType value)
        {
        }

        protected virtual void OnMaximumChanged(double value)
        {
            if (_updateCounter == 0)
            {
                UpdatePositions();
            }
        }

        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            if (_updateCounter == 0)
            {
                UpdateNeedlePos();
            }
        }

        private static void OnIndicatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Gauge).OnIndicatorChanged((IndicatorType)e.NewValue);
        }

        private static void OnIndicatorValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gauge = d as Gauge;
            if (gauge._updateCounter == 0)
            {
                gauge.IndicatorPos = gauge.CalcNeedlePos((double)e.NewValue);
            }
        }

        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Gauge).OnMaximumChanged((double)e.NewValue);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Gauge).OnValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Only Value can raise Overflow, when it leaves the range between Minimum and Maximum in
        /// either direction; the indicator is clamped silently by the round dial.
        /// </summary>
        private void UpdateNeedlePos()
        {
            if (Value < Math.Min(Minimum, Maximum) || Value > Math.Max(Minimum, Maximum))
            {
                Overflow = true;
            }
            NeedlePos = CalcNeedlePos(Value);
        }

        private void UpdatePositions()
        {
            UpdateNeedlePos();
            IndicatorPos = CalcNeedlePos(IndicatorValue);
        }

        #endregion
    }
}
