/*
 * A vertical gauge whose scale maximum is picked from a fixed list by the SelectedMaximum index,
 * and which shows an extra marker for either of two driver-cab IDs. MaximumChanged steps the
 * index, coercion clamps it to the list, and the change callback sets Maximum, label spacing and
 * tick spacing in one batched update. OnIndicatorChanged and SetFtdValue keep IndicatorValue in
 * step with whichever ID matches the chosen indicator type.
 */
using System;
using System.ComponentModel;
using System.Windows;
using FahrpultLib;
using ZusiMeterGaugesLib.Converter;

namespace ZusiMeterGaugesLib.Gauges
{
    public class VerticalTachometerGauge : VerticalGauge
    {
        /// <summary>
        /// Seven selectable maxima; SelectedMaximum is an index into this array.
        /// </summary>
        static double[] _maxima = new double[] { 100, 120, 140, 160, 200, 250, 300 };
        static ZFtdID[] _ids = new ZFtdID[] { ZFtdID.Geschwindigkeit, ZFtdID.HoechstGeschwindigkeit, ZFtdID.SollGeschwindigkeit };

        public static readonly DependencyProperty SelectedMaximumProperty =
            DependencyProperty.Register("SelectedMaximum", typeof(uint), typeof(VerticalTachometerGauge),
            new PropertyMetadata((uint)0, OnSelectedMaximumChanged, OnCoerceSelectedMaximum));

        [Category("Tachometer")]
        public uint SelectedMaximum
        {
            get { return (uint)GetValue(SelectedMaximumProperty); }
            set { SetValue(SelectedMaximumProperty, value); }
        }

        static VerticalTachometerGauge()
        {
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(VerticalTachometerGauge), new FrameworkPropertyMetadata(typeof(VerticalTachometerGauge)));
        }

       /// <summary>
       /// A single converter instance, reused for every indicator change.
       /// </summary>
       NumToIndicatorColorConverter _numToIndicatorColorConverter = new NumToIndicatorColorConverter();

        public VerticalTachometerGauge()
            : base()
        {
            this.SetAdditionalIDs(_ids);
        }

        protected override void MaximumChanged(bool upwards)
        {
            // Trace: at index 0 a downward step gives -1, which becomes 4294967295 as a uint;
            // coercion casts it back to int -1 and clamps it to 0. An upward step at index 6 gives
            // 7, which is clamped to 6.
            this.SelectedMaximum = (uint)(this.SelectedMaximum + (upwards ? 1 : -1));
        }
        
        protected override void OnIndicatorChanged(IndicatorType value)
        {
            OnDirty();
            // The indicator's numeric value picks the brush through the converter. Only the two
            // speed indicator types set IndicatorValue here; any other type keeps the previous
            // value.
            IndicatorColor = (System.Windows.Media.Brush)_numToIndicatorColorConverter.Convert((int)value, typeof(System.Windows.Media.Brush), null, null);
            switch (value)
            {
                case IndicatorType.TrackMaxSpeed:
                    IndicatorValue = _additionalIDs[ZFtdID.HoechstGeschwindigkeit];
                    break;
                case IndicatorType.AFBTargetSpeed:
                    IndicatorValue = _additionalIDs[ZFtdID.SollGeschwindigkeit];
                    break;
            }
        }

        private static object OnCoerceSelectedMaximum(DependencyObject d, object baseValue)
        {
            return (d as VerticalTachometerGauge).OnCoerceSelectedMaximum((uint)baseValue);
        }

        /// <summary>
        /// Clamps the index to 0..6, the valid positions in _maxima, so the lookup in the change
        /// callback stays in range.
        /// </summary>
        private uint OnCoerceSelectedMaximum(uint baseValue)
        {
            return (uint)Math.Max(0, Math.Min(_maxima.Length - 1, (int)baseValue));
        }

        private static void OnSelectedMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as VerticalTachometerGauge).OnSelectedMaximumChanged((uint)e.NewValue);
        }

        private void OnSelectedMaximumChanged(uint value)
        {
            OnDirty();
            try
            {
                // BeginUpdate and EndUpdate batch the three property changes, and the finally
                // block makes sure EndUpdate runs even if a setter throws.
                this.BeginUpdate();
                this.Maximum = _maxima[value];
                // Example: index 4 gives Maximum 200, labels on every second step and ticks every
                // 20. Index 0 gives 100, a label on every step and ticks every 10. Indexes 0–3 (up
                // to 160) keep ticks every 10.
                this.LabelingFrequency = (value == 0) ? 1u : 2u;
                this.TickFrequency = (value < 4) ? 10 : 20;
            }
            finally
            {
                this.EndUpdate();
            }
        }

        public override void SetFtdValue(DriverCabEventArgs e)
        {
            base.SetFtdValue(e);
            // Reads this ID's entry after the base call, and copies it into IndicatorValue only
            // when the ID matches the chosen indicator type.
            if (e.ID == ZFtdID.HoechstGeschwindigkeit)
            {
                if (Indicator == IndicatorType.TrackMaxSpeed)
                {
                    IndicatorValue = _additionalIDs[e.ID];
                }
            }
            else if (e.ID == ZFtdID.SollGeschwindigkeit)
            {
                if (Indicator == IndicatorType.AFBTargetSpeed)
                {
                    IndicatorValue = _additionalIDs[e.ID];
                }
            }
        }
    }
}
