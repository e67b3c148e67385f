/*
 * Speedometer control that ties a gauge device to a list of scale steps (Maxima) and an index
 * (SelectedMaximum) that chooses the device's Maximum. The plus/minus knob moves the index one
 * step up or down, and the variant knob switches the device's kilometer counter. Coercion keeps
 * the list from becoming null or empty and keeps the index within the list. Each accepted index
 * change raises Dirty and pushes the chosen step to the device. Once the control is loaded,
 * DidLoad applies a template and aligns the index with the maximum the device already holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZusiMeterGaugesLib.GaugeTemplates;
using ZusiMeterGaugesLib.Interfaces;

namespace ZusiMeterGaugesLib.Gauges
{
    public partial class Tachometer : UserControl, IGaugeControl, IDialRange
    {
        #region Static fields

        /// <summary>
        /// Fixed scale steps, the default of Maxima. SelectedMaximum is an index into Maxima, so with
        /// these steps index 3 means a scale of 160.
        /// </summary>
        private static Double[] _maxima = new Double[] { 100, 120, 140, 160, 200, 250, 300 };

        #region Dependency Properties

        /// <summary>
        /// This property has no change callback, so setting it raises no Dirty. The variant knob
        /// sets the device's kilometer counter directly instead.
        /// </summary>
        public static readonly DependencyProperty HasKilometerCounterProperty =
            DependencyProperty.Register("HasKilometerCounter",
                typeof(Boolean),
                typeof(Tachometer),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IndicatorProperty =
            DependencyProperty.Register(nameof(Indicator), typeof(IndicatorType), typeof(Tachometer),
            new PropertyMetadata(IndicatorType.Off));

        /// <summary>
        /// The default list is built from _maxima. Coercion replaces a null or empty list with a
        /// fresh copy of those steps, so neither becomes the effective value.
        /// </summary>
        public static readonly DependencyProperty MaximaProperty =
            DependencyProperty.Register(nameof(Maxima), typeof(List<double>), typeof(Tachometer),
            new PropertyMetadata(_maxima.ToList(), OnMaximaChanged, OnCoerceMaxima));

        /// <summary>
        /// The value is clamped to 0..Maxima.Count-1 before the change callback runs, so 9 with
        /// seven steps becomes 6 (scale 300). WPF calls the change callback only when the coerced
        /// value differs from the current one.
        /// </summary>
        public static readonly DependencyProperty SelectedMaximumProperty =
            DependencyProperty.Register(nameof(SelectedMaximum), typeof(UInt32), typeof(Tachometer),
            new PropertyMetadata(0u, OnSelectedMaximumChanged, OnCoerceSelectedMaximum));

        /// <summary>
        /// A change only raises Dirty; nothing else in this control reads the variant.
        /// </summary>
        public static readonly DependencyProperty SelectedVariantProperty =
            DependencyProperty.Register("SelectedVariant", typeof(uint), typeof(Tachometer),
            new PropertyMetadata(0u, (d, e) => (d as Tachometer).OnDirty()));

        #endregion

        #endregion

        public Tachometer()
        {
            InitializeComponent();
            // WPF raises Loaded each time the control joins a loaded visual tree, so the template
            // and the index alignment in DidLoad can run more than once.
            Loaded += (s, e) => this.DidLoad();
        }

        #region IGaugeControl & IDialRange

        /// <summary>
        /// Raised through OnDirty when SelectedVariant or SelectedMaximum takes a new value.
        /// </summary>
        public event EventHandler Dirty;

        #region Dependency Properties

        /// <summary>
        /// Gibt an, ob der Tachometer einen Kilometerzähler hat.
        /// </summary>
        [Category("Tachometer")]
        public Boolean HasKilometerCounter
        {
            get => (Boolean)GetValue(HasKilometerCounterProperty);
            set => SetValue(HasKilometerCounterProperty, value);
        }

        #region IDialRange

        [Category("Tachometer")]
        public IndicatorType Indicator
        {
            get => (IndicatorType)GetValue(IndicatorProperty);
            set => SetValue(IndicatorProperty, value);
        }

        [Category("Tachometer")]
        public List<Double> Maxima
        {
            get => (List<Double>)GetValue(MaximaProperty);
            set => SetValue(MaximaProperty, value);
        }

        [Category("Tachometer")]
        public UInt32 SelectedMaximum
        {
            get => (UInt32)GetValue(SelectedMaximumProperty);
            set => SetValue(SelectedMaximumProperty, value);
        }

        #endregion

        public UInt32 SelectedVariant
        {
            get => (UInt32)GetValue(SelectedVariantProperty);
            set => SetValue(SelectedVariantProperty, value);
        }

        #endregion

        /// <inheritdoc/>
        public IGauge Device => device;

        /// <inheritdoc/>
        public String GaugeName => "Tachometer";

        /// <inheritdoc/>
        public Boolean IsSelected { get; set; }

        #endregion

        /// <summary>
        /// Löst das Dirty-Event aus.
        /// </summary>
        protected void OnDirty() => Dirty?.Invoke(this, EventArgs.Empty);

        #region Methods

        private void KnobVariants_SelectedNotchChanged(object sender, SelectedNotchEventArgs e)
        {
            // Notch 0 turns the device's kilometer counter on and any other notch turns it off.
            // The control's own HasKilometerCounter property is left unchanged.
            device.HasKilometerCounter = (e.SelectedNotch == 0);
        }

        private void PlusMinusKnob_Tick(Object sender, PlusMinusKnobEventArgs e)
        {
            // The overflow is cleared on every tick, even when the index is already at an end and
            // the scale stays the same.
            device.ClearOverflow();
            if (e.Upwards)
            {
                // Stops at the last step (300 by default). Assigning the index also runs
                // OnSelectedMaximumChanged, which raises Dirty.
                if (SelectedMaximum < Maxima.Count - 1)
                    device.Maximum = Maxima[(int)++SelectedMaximum];
            }
            else
            {
                // Stops at index 0, the smallest step (100 by default).
                if (SelectedMaximum > 0)
                    device.Maximum = Maxima[(int)--SelectedMaximum];
            }
        }

        #region dependency properties

        private void DidLoad()
        {
            // The lookup can return null, and then both template steps are skipped.
            var template = GaugeTemplateBase.GetGaugeTemplate(this);
            template?.ApplyTemplate(this);  // Applies a GaugeControl-specific template to the gauge 
            template?.ApplyTemplate(device);    // Applies a Gauge-specific template to the gauge

            // Brings the index in line with the device's maximum, so 160 gives index 3. A value
            // not among the steps, such as 180, is replaced by the step of the index, which is
            // left as it was.
            var v = device.Maximum;
            if (v != Maxima[(int)SelectedMaximum])
            {
                var found = false;
                for (int i = 0; i < Maxima.Count; i++)
                {
                    if (Maxima[i] == v)
                    {
                        // Setting the index runs OnSelectedMaximumChanged, which raises Dirty and
                        // writes the same step back to the device.
                        SelectedMaximum = (UInt32)i;
                        found = true;

                        break;
                    }
                }
                // The index does not change in this branch, so Dirty is not raised even though the
                // device maximum is rewritten.
                if (!found)
                    device.Maximum = Maxima[(int)SelectedMaximum];     // Discard the specified value   
            }
        }

        private static void OnMaximaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => (d as Tachometer).OnMaximaChanged(e.NewValue as List<Double>);

        private void OnMaximaChanged(List<Double> value)
        {
            // An index that no longer fits the new list is pulled down to its last entry, so index
            // 5 with a three-step list becomes 2. An index that still fits is kept, and the device
            // maximum is not rewritten here.
            if (SelectedMaximum >= value.Count)
                SelectedMaximum = (UInt32)Math.Max(0, (value?.Count ?? 1) - 1);
        }

        private static Object OnCoerceMaxima(DependencyObject d, Object baseValue)
            => (d as Tachometer).OnCoerceMaxima(baseValue as List<Double>);

        private List<Double> OnCoerceMaxima(List<Double> baseValue)
        {
            // Both null and empty lists fail this test, because a null Count makes the comparison
            // false.
            if (baseValue?.Count >= 1)
                return baseValue;
            else
                return _maxima.ToList();
        }

        private static Object OnCoerceSelectedMaximum(DependencyObject d, Object baseValue)
            => (d as Tachometer).OnCoerceSelectedMaximum((UInt32)baseValue);

        private UInt32 OnCoerceSelectedMaximum(UInt32 baseValue)
        {
            // The clamp is done in Int32 so the upper bound can be compared with Count-1. With a
            // single step, every index becomes 0.
            return (UInt32)Math.Max(0, Math.Min(Maxima.Count - 1, (Int32)baseValue));
        }

        private static void OnSelectedMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => (d as Tachometer).OnSelectedMaximumChanged((UInt32)e.NewValue);

        private void OnSelectedMaximumChanged(UInt32 value)
        {
            // Dirty is raised before the device receives the new maximum.
            OnDirty();
            // Every accepted index raises Dirty and takes the device scale from Maxima.
            device.Maximum = Maxima[(int)value];
        }

        #endregion

        #endregion
    }
}
