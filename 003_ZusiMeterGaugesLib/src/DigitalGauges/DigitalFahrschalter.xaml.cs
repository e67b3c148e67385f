/*
 * Drives the settings of a digital lever gauge with two push buttons and the mouse wheel. A short
 * press of the settings button steps the setting forward, and the minus button and the wheel step
 * it only while settings mode is on. Holding the settings button for 1.5 s fires a one-shot timer
 * that cycles a counter: settings mode on, then neutral, then off. A flag set by that timer keeps
 * the following release from also stepping forward.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ZusiMeterGaugesLib.Extensions;
using ZusiMeterGaugesLib.Gauges;

namespace ZusiMeterGaugesLib.DigitalGauges
{
    /// <summary>
    /// Interaktionslogik für DigitalFahrschalter.xaml
    /// </summary>
    public partial class DigitalFahrschalter : DigitalGaugeControlBase
    {
        #region Private Fields
        private const int _settingsInterval = 1500;
        private DispatcherTimer _timerSettings;
        private bool _longPress;
        /// <summary>
        /// Counts long presses modulo 3 here rather than reading the device, starting at 0, so the
        /// first long press turns settings mode on.
        /// </summary>
        private int _settingsMode;
        #endregion

        #region Properties
        /// <summary>
        /// Hides the inherited member and forwards to the device's flag, so reads and writes here
        /// act on the device.
        /// </summary>
        private new bool IsSettingsMode { get => device.IsSettingsMode; set => device.IsSettingsMode = value; }

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        #endregion

        #region Dependency Properties
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(DigitalFahrschalter), new PropertyMetadata(8d));
        #endregion

        #region Constructor
        public DigitalFahrschalter()
        {
            InitializeComponent();

            //Im Grunde handelt sich um einen Vierfachtastschalter
            _timerSettings = new DispatcherTimer { Interval = new TimeSpan(_settingsInterval.MillisecondsToTicks()) };
            _timerSettings.Tick += TimerSettings_Timeout;

            MouseWheel += DigitalFahrschalter_MouseWheel;
        }

        private void DigitalFahrschalter_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (IsSettingsMode)
            {
                // A positive delta steps forward and a negative one steps back; marking the event
                // handled stops it from reaching parent elements.
                device.ChangeSetting(e.Delta > 0);
                e.Handled = true;
            }
        }
        #endregion

        #region EventHandlers
        private void PB_Settings_StatusChanged(object sender, PushedChangedEventArgs e)
        {
            if (e.Pushed)
            {
                _timerSettings.Start();
            }
            else
            {
                if (!_longPress)
                {
                    _timerSettings.Stop();

                    // Reached only when the release came before the timer fired, that is, after a
                    // short press.
                    device.ChangeSetting(true);
                }
                _longPress = false;
            }
        }

        private void PB_Minus_StatusChanged(object sender, PushedChangedEventArgs e)
        {
            // Acts on the press edge only, so releasing the minus button does nothing.
            if (e.Pushed && IsSettingsMode)
            {
                device.ChangeSetting(false);
            }
        }

        private void TimerSettings_Timeout(object sender, EventArgs e)
        {
            // Stopping here makes one hold act once; without it, a long hold would keep cycling
            // modes every 1.5 s.
            _timerSettings.Stop();

            // Example: with the counter at 1, a long press makes it 2 and calls
            // SetSettingsModeNeutral; the next one makes it 0 and turns settings mode off.
            switch (_settingsMode = (_settingsMode + 1) % 3)
            {
                case 0:
                    IsSettingsMode = false;
                    break;
                case 1:
                    IsSettingsMode = true;
                    break;
                case 2:
                    device.SetSettingsModeNeutral();
                    break;
            }
            _longPress = true;
        }
        #endregion
    }
}
