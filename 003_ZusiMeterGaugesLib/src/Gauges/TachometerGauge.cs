/*
 * A Gauge subclass that also tracks three extra driver-cab values: the kilometer counter, the
 * track maximum speed and the target speed. SetFtdValue lets the base class handle each incoming
 * value first. It then copies these three values into KilometerCounter, IndicatorValue or Extra,
 * depending on the Indicator and ExtraSource settings. A DigitalDisplay template part is bound
 * either to KilometerCounter or to Value, chosen by HasKilometerCounter, and its mode is switched
 * to match.
 */
using FahrpultLib;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZusiMeterGaugesLib.Gauges
{
    [DisplayName("Tachometer")]
    [TemplatePart(Name = "PART_DigitalDisplay", Type = typeof(DigitalDisplay))]
    public class TachometerGauge : Gauge
    {
        /// <summary>
        /// These IDs are registered with the base class in the constructor. The other members read
        /// their latest values from _additionalIDs under these keys.
        /// </summary>
        private static ZFtdID[] _ids = new ZFtdID[] { ZFtdID.KilometerCounter, ZFtdID.HoechstGeschwindigkeit, ZFtdID.SollGeschwindigkeit };
        /// <summary>
        /// Set in OnApplyTemplate. It stays null until a template containing PART_DigitalDisplay is
        /// applied, and binding changes are skipped while it is null.
        /// </summary>
        private DigitalDisplay _digitalDisplay;

        /// <summary>
        /// The default is None. Because the callback runs only on a change, the default never
        /// reaches UpdateExtra by itself.
        /// </summary>
        public static readonly DependencyProperty ExtraSourceProperty = DependencyProperty.Register("ExtraSource", typeof(ExtraSource), typeof(TachometerGauge),
            new PropertyMetadata(ExtraSource.None, OnExtraSourceChanged));

        [Category("Tachometer")]
        public ExtraSource ExtraSource
        {
            get { return (ExtraSource)GetValue(ExtraSourceProperty); }
            set { SetValue(ExtraSourceProperty, value); }
        }

        /// <summary>
        /// The default is true, but the binding it selects is made only once the template part
        /// exists; OnApplyTemplate applies the current value at that point.
        /// </summary>
        public static readonly DependencyProperty HasKilometerCounterProperty = DependencyProperty.Register("HasKilometerCounter", typeof(bool), typeof(TachometerGauge),
            new PropertyMetadata(true, OnHasKilometerCounterChanged));

        [Category("Tachometer")]
        public bool HasKilometerCounter
        {
            get { return (bool)GetValue(HasKilometerCounterProperty); }
            set { SetValue(HasKilometerCounterProperty, value); }
        }

        public static readonly DependencyProperty KilometerCounterProperty = DependencyProperty.Register("KilometerCounter", typeof(double), typeof(TachometerGauge),
            new PropertyMetadata(0.0));

        [Category("Tachometer")]
        public double KilometerCounter
        {
            get { return (double)GetValue(KilometerCounterProperty); }
            set { SetValue(KilometerCounterProperty, value); }
        }

        static TachometerGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TachometerGauge), new FrameworkPropertyMetadata(typeof(TachometerGauge)));
        }

        public TachometerGauge()
        {
            SetAdditionalIDs(_ids);
        }

        public override void SetFtdValue(DriverCabEventArgs e)
        {
            // The base class runs first. The speed branches below read from _additionalIDs, not
            // from e.
            base.SetFtdValue(e);

            if (e.ID == ZFtdID.KilometerCounter)
            {
                // The float value is stored both in the dictionary and in KilometerCounter, which
                // the digital display may be bound to.
                _additionalIDs[e.ID] = KilometerCounter = e.ToValue<float>();

                if (ExtraSource == ExtraSource.KilometerCounter)
                {
                    // Rounds to a whole number of hundreds, then scales by 0.1: 12345 becomes 123
                    // and then 12.3.
                    Extra = Math.Round(KilometerCounter * 0.01) * 0.1;
                }
            }
            else if(e.ID == ZFtdID.HoechstGeschwindigkeit)
            {
                if (Indicator == IndicatorType.TrackMaxSpeed)
                {
                    IndicatorValue = _additionalIDs[e.ID];
                }

                if (ExtraSource == ExtraSource.TrackMaxSpeed)
                {
                    Extra = _additionalIDs[e.ID];
                }
            }
            else if (e.ID == ZFtdID.SollGeschwindigkeit)
            {
                if (Indicator == IndicatorType.AFBTargetSpeed)
                {
                    IndicatorValue = _additionalIDs[e.ID];
                }

                if (ExtraSource == ExtraSource.AFBTargetSpeed)
                {
                    Extra = _additionalIDs[e.ID];
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template != null)
            {
                _digitalDisplay = Template.FindName("PART_DigitalDisplay", this) as DigitalDisplay;

                // Reapplies the binding now that the part is known, because a change of
                // HasKilometerCounter before this point found no display.
                OnHasKilometerCounterChanged(HasKilometerCounter);
            }
        }

        public override void DidLoad()
        {
            base.DidLoad();

            // Once loaded, places the indicator at the position the base CalcNeedlePos gives for
            // the current IndicatorValue.
            IndicatorPos = CalcNeedlePos(IndicatorValue);
        }

        /// <summary>
        /// Maps the source to HasExtra and Extra. None hides the extra value. The other three cases
        /// show either the kilometer figure, rounded as in SetFtdValue, or the stored speed. Any
        /// other value changes nothing.
        /// </summary>
        public void UpdateExtra(ExtraSource value)
        {
            switch(value)
            {
                case ExtraSource.None:
                    HasExtra = false;
                    break;
                case ExtraSource.KilometerCounter:
                    HasExtra = true;
                    Extra = Math.Round(KilometerCounter * 0.01) * 0.1;
                    break;
                case ExtraSource.TrackMaxSpeed:
                    HasExtra = true;
                    Extra = _additionalIDs[ZFtdID.HoechstGeschwindigkeit];
                    break;
                case ExtraSource.AFBTargetSpeed:
                    HasExtra = true;
                    Extra = _additionalIDs[ZFtdID.SollGeschwindigkeit];
                    break;
            }
        }

        /// <summary>
        /// Copies the stored speed for the two indicator kinds this gauge fills. Any other kind
        /// leaves IndicatorValue as it is, and the base method is not called.
        /// </summary>
        protected override void OnIndicatorChanged(IndicatorType value)
        {
            switch(value)
            {
                case IndicatorType.TrackMaxSpeed:
                    IndicatorValue = _additionalIDs[ZFtdID.HoechstGeschwindigkeit];
                    break;
                case IndicatorType.AFBTargetSpeed:
                    IndicatorValue = _additionalIDs[ZFtdID.SollGeschwindigkeit];
                    break;
            }
        }

        protected override void OnMaximumChanged(double value)
        {
            base.OnMaximumChanged(value);
            // Sets LabelingFrequency to 1 for a maximum below 140 and to 2 otherwise: for example,
            // 120 gives 1 and 160 gives 2.
            LabelingFrequency = (uint)((value < 140.0) ? 1 : 2);
        }

        private static void OnHasKilometerCounterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TachometerGauge).OnHasKilometerCounterChanged((bool)e.NewValue);
        }

        private void OnHasKilometerCounterChanged(bool value)
        {
            if (_digitalDisplay != null)
            {
                // The previous binding is dropped first, so the display follows only one source.
                // That source is KilometerCounter when the value is true and the gauge's own Value
                // when it is false; both bindings are OneWay.
                BindingOperations.ClearBinding(_digitalDisplay, DigitalDisplay.ValueProperty);

                var binding = new Binding(value ? "KilometerCounter" : "Value") { Source = this, Mode = BindingMode.OneWay };
                BindingOperations.SetBinding(_digitalDisplay, DigitalDisplay.ValueProperty, binding);

                // The display mode is switched together with the binding, so the mode matches the
                // bound source.
                UpdateDigitalDisplayMode(value ? DigitalDisplayMode.KilometerCounter : DigitalDisplayMode.Normal);
            }
        }

        private static void OnExtraSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TachometerGauge).OnExtraSourceChanged((ExtraSource)e.NewValue);
        }

        private void OnExtraSourceChanged(ExtraSource value)
        {
            UpdateExtra(value);
        }

        private void UpdateDigitalDisplayMode(DigitalDisplayMode mode)
        {
            // Does nothing while no display part has been found.
            _digitalDisplay?.SetValue(DigitalDisplay.ModeProperty, mode);
        }
    }
}
