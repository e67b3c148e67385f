/*
 * Turns a numeric Value into read-only display strings for a templated control whose look comes
 * from the default style registered for its type. Changes to Value, Mode or NumDecimals run
 * UpdateDisplay, which rewrites Display and, outside Normal mode, also DecilePlace.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZusiMeterGaugesLib.Gauges
{
    public class DigitalDisplay : Control
    {
        #region Konstruktor

        static DigitalDisplay()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DigitalDisplay), new FrameworkPropertyMetadata(typeof(DigitalDisplay)));
        }

        #endregion

        #region Properties

        #region Display

        /// <summary>
        /// Registered read-only, so only UpdateDisplay can set it. It keeps its default "0" until
        /// one of the watched properties first changes.
        /// </summary>
        private static readonly DependencyPropertyKey _keyDisplay =
            DependencyProperty.RegisterReadOnly("Display", typeof(string), typeof(DigitalDisplay), new PropertyMetadata("0"));

        public static readonly DependencyProperty DisplayProperty = _keyDisplay.DependencyProperty;

        public string Display
        {
            get { return (string)GetValue(DisplayProperty); }
            private set { SetValue(_keyDisplay, value); }
        }

        #endregion

        #region Mode

        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(DigitalDisplayMode), typeof(DigitalDisplay), new PropertyMetadata(DigitalDisplayMode.Normal, OnDisplayChanged));

        public DigitalDisplayMode Mode
        {
            get { return (DigitalDisplayMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        #endregion

        #region TextAlignment

        /// <summary>
        /// Has no change callback, so it never affects the formatted strings.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(DigitalDisplay), new FrameworkPropertyMetadata(TextAlignment.Right));

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        #endregion

        #region DecilePlace

        /// <summary>
        /// Only written outside Normal mode, so after switching back to Normal it keeps the last
        /// digit computed there.
        /// </summary>
        private static readonly DependencyPropertyKey _keyDecilePlace =
            DependencyProperty.RegisterReadOnly("DecilePlace", typeof(string), typeof(DigitalDisplay), new FrameworkPropertyMetadata("0"));

        public static readonly DependencyProperty DecilePlaceProperty = _keyDecilePlace.DependencyProperty;

        public string DecilePlace
        {
            get { return (string)GetValue(DecilePlaceProperty); }
            private set { SetValue(_keyDecilePlace, value); }
        }

        #endregion

        #region NumDecimals

        public static readonly DependencyProperty NumDecimalsProperty =
            DependencyProperty.Register("NumDecimals", typeof(uint), typeof(DigitalDisplay), new FrameworkPropertyMetadata((uint)0, OnDisplayChanged));

        public uint NumDecimals
        {
            get { return (uint)GetValue(NumDecimalsProperty); }
            set { SetValue(NumDecimalsProperty, value); }
        }

        #endregion

        #region Value

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(DigitalDisplay), new FrameworkPropertyMetadata(0.0, OnDisplayChanged));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        #endregion

        #region Methoden

        /// <summary>
        /// Registered only on DigitalDisplay, so d is always a DigitalDisplay or a subclass here.
        /// </summary>
        private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DigitalDisplay).UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            if (Mode == DigitalDisplayMode.Normal)
            {
                if (NumDecimals > 0)
                {
                    // Uses a fixed number of decimals with the current culture's group separator:
                    // 1234.5 with NumDecimals 2 gives "1,234.50" in an English culture.
                    Display = Value.ToString(string.Format("N{0}", NumDecimals));
                }
                else
                {
                    // Math.Round defaults to rounding halves to even, so 2.5 shows as 2 and 3.5 as
                    // 4.
                    Display = ((int)Math.Round(Value)).ToString();
                }
            }
            else
            {
                // Casting truncates toward zero, leaving the thousands: 12345 gives 12, padded to
                // "00012".
                int result = (int)(Value * 0.001);
                Display = result.ToString("D5");

                // Takes the hundreds digit of the value: 12345 gives 123, and 123 % 10 is 3.
                result = ((int)Math.Floor(Value * 0.01) % 10);
                DecilePlace = result.ToString();
            }
        }

        #endregion
    }
}
