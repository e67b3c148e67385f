/*
 * Horizontal speed gauge that receives speed, maximum-speed and target-speed IDs. SelectedMaximum
 * picks one of seven preset maxima and, in one batched update, sets Maximum, label frequency and
 * tick spacing. Indicator chooses which additional value feeds IndicatorValue and its colour, and
 * SetFtdValue keeps IndicatorValue current as new values arrive for that quantity.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using FahrpultLib;
using ZusiMeterGaugesLib.Converter;

namespace ZusiMeterGaugesLib.Gauges
{
    public class HorizontalTachometerGauge : HorizontalGauge, Interfaces.IDialRange
    {
        private static double[] _maxima = { 100, 120, 140, 160, 200, 250, 300 };
        private static ZFtdID[] _ids = new[] { ZFtdID.Geschwindigkeit, ZFtdID.HoechstGeschwindigkeit, ZFtdID.SollGeschwindigkeit };

        /// <summary>
        /// Coercion runs before the change callback, so the callback always gets a valid index into
        /// _maxima.
        /// </summary>
        public static readonly DependencyProperty SelectedMaximumProperty = DependencyProperty.Register("SelectedMaximum", typeof(uint), typeof(HorizontalTachometerGauge), new PropertyMetadata((uint)0, OnSelectedMaximumChanged, OnCoerceSelectedMaximum));

        static HorizontalTachometerGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HorizontalTachometerGauge), new FrameworkPropertyMetadata(typeof(HorizontalTachometerGauge)));
        }

        [Category("Tachometer")]
        public uint SelectedMaximum
        {
            get { return (uint)GetValue(SelectedMaximumProperty); }
            set { SetValue(SelectedMaximumProperty, value); }
        }

        public HorizontalTachometerGauge()
        {
            SetAdditionalIDs(_ids);
        }

        protected override void OnIndicatorChanged(IndicatorType value)
        {
            base.OnIndicatorChanged(value);
            OnDirty();
            // The converter maps the indicator's numeric value to a brush.
            IndicatorColor = _numToIndicatorColorConverter.Convert((int)value, typeof(Brush), null, null) as Brush;
            // Any other indicator leaves IndicatorValue as it was.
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

        private ZusiMeterGaugesLib.Converter.NumToIndicatorColorConverter _numToIndicatorColorConverter = new ZusiMeterGaugesLib.Converter.NumToIndicatorColorConverter();

        private static object OnCoerceSelectedMaximum(DependencyObject d, object baseValue)
        {
            return (d as HorizontalTachometerGauge).OnCoerceSelectedMaximum((uint)baseValue);
        }

        private uint OnCoerceSelectedMaximum(uint baseValue)
        {
            // Example: 9 gives 6, which selects 300. Values of 2^31 or more turn negative in the
            // int cast and become 0.
            return (uint)Math.Max(0, Math.Min(_maxima.Length - 1, (int)baseValue));
        }

        private static void OnSelectedMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HorizontalTachometerGauge).OnSelectedMaximumChanged((uint)e.NewValue);
        }

        private void OnSelectedMaximumChanged(uint value)
        {
            OnDirty();
            try
            {
                // EndUpdate sits in finally so it stays paired with BeginUpdate even if one of the
                // assignments throws.
                BeginUpdate();

                Maximum = _maxima[value];
                // Example: index 0 (maximum 100) labels every 10 units. Index 3 (160) labels every
                // second tick of 10, so every 20. Index 4 (200) has ticks of 20 and labels every
                // 40.
                LabelingFrequency = value == 0 ? 1u : 2u;
                TickFrequency = value < 4 ? 10 : 20;
            }
            finally
            {
                EndUpdate();
            }
        }

        public override void SetFtdValue(DriverCabEventArgs e)
        {
            // Base handling runs first. The stored value is then copied to IndicatorValue only
            // when the indicator shows that quantity.
            base.SetFtdValue(e);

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
