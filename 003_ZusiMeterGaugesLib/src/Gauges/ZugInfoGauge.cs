/*
 * Shows one of four train figures from the timetable program data as text. SetProgValue caches
 * braking position, braking percentage, length and mass from each Buchfahrplan received.
 * SelectedVariant picks which of the four StringValue shows, along with a matching name, unit and
 * font. A new timetable refreshes the current variant at once. A new variant shows the figures
 * cached so far.
 */
using System;
using System.Windows;
using FahrpultLib;
using ZusiKlassenLib.Buchfahrplan;

namespace ZusiMeterGaugesLib.Gauges
{
    public class ZugInfoGauge : Gauge
    {
        /// <summary>
        /// Indexed by the braking position value reduced modulo 5, so the order must match the
        /// Bremsstellung values.
        /// </summary>
        private static string[] _bremsstellungStrings = { "G", "P", "P+Mg", "R", "R+Mg" };

        private int _bremsH;
        private double _mass;
        private int _bremsstellung;
        private int _length;

        #region Dependency Properties

        public static readonly DependencyProperty SelectedVariantProperty =
            DependencyProperty.Register("SelectedVariant",
                                        typeof(uint),
                                        typeof(ZugInfoGauge),
                                        new PropertyMetadata(0U, OnSelectedVariantChanged));

        /// <summary>
        /// Read-only to callers; only OnSelectedVariantChanged writes it through the key. It keeps
        /// "---" until a variant is first applied, and the default variant 0 alone never applies
        /// one.
        /// </summary>
        private static readonly DependencyPropertyKey _keyStringValue =
            DependencyProperty.RegisterReadOnly("StringValue",
                                        typeof(string),
                                        typeof(ZugInfoGauge),
                                        new PropertyMetadata("---"));

        public static readonly DependencyProperty StringValueProperty = _keyStringValue.DependencyProperty;

        /// <summary>
        /// Variant 0 uses "Segoe UI" and the numeric variants switch to "Quartz".
        /// </summary>
        public static readonly DependencyProperty ValueFontFamilyProperty =
            DependencyProperty.Register("ValueFontFamily",
                                        typeof(string),
                                        typeof(ZugInfoGauge),
                                        new PropertyMetadata("Segoe UI"));

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets which variant should be displayed.
        /// </summary>
        /// <value>
        /// 0 for Bremsstellung
        /// 1 for BremsH value
        /// 2 for Zuglänge
        /// 3 for Zugmasse
        /// </value>
        [System.ComponentModel.Category("Instrument")]
        public uint SelectedVariant
        {
            get { return (uint)GetValue(SelectedVariantProperty); }
            set { SetValue(SelectedVariantProperty, value); }
        }

        public string StringValue
        {
            get { return (string)GetValue(StringValueProperty); }
            private set { SetValue(_keyStringValue, value); }
        }

        public string ValueFontFamily
        {
            get { return (string)GetValue(ValueFontFamilyProperty); }
            set { SetValue(ValueFontFamilyProperty, value); }
        }

        #endregion

        static ZugInfoGauge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ZugInfoGauge),
                                                     new FrameworkPropertyMetadata(typeof(ZugInfoGauge)));
        }

        public override System.Collections.Generic.IEnumerable<ZProgID> GetProgIDs()
        {
            // Buchfahrplan is the only program data ID this gauge declares.
            return new[] { ZProgID.Buchfahrplan };
        }

        public override void SetProgValue(ProgramDataEventArgs e)
        {
            if (e.ID == ZProgID.Buchfahrplan)
            {
                var bf = e.Value as Buchfahrplan;

                if (bf != null)
                {
                    _bremsH = bf.BremsH;
                    _mass = bf.Mass;
                    // The modulo keeps the index within the five strings.
                    _bremsstellung = (int)bf.Bremsstellung % 5;
                    // Math.Round rounds halves to even, so a length of 412.5 gives 412.
                    _length = (int)Math.Round(bf.Length);

                    // Called directly because the property callback only fires when
                    // SelectedVariant changes; without it new timetable data would not appear
                    // until the variant changed.
                    OnSelectedVariantChanged(SelectedVariant);
                }
            }
        }

        public void UpdateDisplay(uint variant)
        {
            // Setting the value already selected triggers no callback and so no refresh.
            SelectedVariant = variant;
        }

        private static void OnSelectedVariantChanged(DependencyObject d,
                                                     DependencyPropertyChangedEventArgs e)
        {
            (d as ZugInfoGauge).OnSelectedVariantChanged((uint)e.NewValue);
        }

        private void OnSelectedVariantChanged(uint value)
        {
            // Values above 3 match no case and leave the previous name, unit, font and text
            // unchanged.
            switch (value)
            {
                // Bremsstellung.
                case 0:
                    this.GaugeName = "Bremsstellung";
                    this.Unit = MeasuringUnit.None;
                    this.ValueFontFamily = "Segoe UI";
                    this.StringValue = _bremsstellungStrings[_bremsstellung];
                    break;

                // Brh Wert.
                case 1:
                    this.GaugeName = "Bremshundertstel";
                    this.Unit = MeasuringUnit.None;
                    this.ValueFontFamily = "Quartz";
                    this.StringValue = _bremsH.ToString();
                    break;

                // Zuglänge.
                case 2:
                    this.GaugeName = "Zuglänge";
                    this.Unit = MeasuringUnit.Length;
                    this.ValueFontFamily = "Quartz";
                    this.StringValue = string.Format("{0}", _length);
                    break;

                // Gesamtmasse.
                case 3:
                    this.GaugeName = "Gesamtmasse Zug";
                    this.Unit = MeasuringUnit.Mass_t;
                    this.ValueFontFamily = "Quartz";
                    // The mass is scaled by 0.001 and rounded half to even, so 452,300 becomes
                    // 452.
                    this.StringValue = string.Format("{0}", Math.Round(_mass * 0.001));
                    break;
            }
        }
    }
}
