using FahrpultLib;
using System;
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Drive-lever gauge. Outside settings mode, State is derived from Value relative to Neutral.
    /// In settings mode, ChangeSetting adjusts Maximum first, then Neutral.
    /// </summary>
    public class FahrschalterGauge : FahrstufenGauge
    {
        #region Properties and Fields (5) 

        // Dependency property for HasFastBrake
        public static readonly DependencyProperty HasFastBrakeProperty =
            DependencyProperty.Register(
            "HasFastBrake",
            typeof(bool),
            typeof(FahrschalterGauge),
            new PropertyMetadata(true));

        // Dependency property for Neutral
        public static readonly DependencyProperty NeutralProperty =
            DependencyProperty.Register(
            "Neutral",
            typeof(double),
            typeof(FahrschalterGauge),
            new PropertyMetadata(8d, OnNeutralChanged, OnCoerceNeutral));

        // Dependency property for IsSettingsMode
        public static readonly DependencyProperty IsSettingsModeProperty =
            DependencyProperty.Register(
            "IsSettingsMode",
            typeof(bool),
            typeof(FahrschalterGauge),
            new PropertyMetadata(false, OnIsSettingsModeChanged));

        /// <summary>
        /// Read-only key, so only this class can change State; other code can only read
        /// StateProperty.
        /// </summary>
        private static readonly DependencyPropertyKey
            _keyState =
            DependencyProperty.RegisterReadOnly(
            "State",
            typeof(DriveLeverState),
            typeof(FahrschalterGauge),
            new PropertyMetadata(DriveLeverState.Neutral));

        // Dependency property and key for State
        public static readonly DependencyProperty StateProperty = _keyState.DependencyProperty;

        /// <summary>
        /// Text shown by the gauge: null while braking or driving, "N" at neutral, and the setting
        /// being edited while in settings mode.
        /// </summary>
        private static readonly DependencyPropertyKey
            _keyValueString =
            DependencyProperty.RegisterReadOnly(
            "ValueString",
            typeof(string),
            typeof(FahrschalterGauge),
            new PropertyMetadata(null));

        // Dependency property and key for ValueString
        public static readonly DependencyProperty ValueStringProperty = _keyValueString.DependencyProperty;

        /// <summary>
        /// Gets or sets a value indicating whether the drive lever has a fast brake.
        /// </summary>
        /// <value>
        /// <c>true</c> if the drive lever has fast brake; otherwise, <c>false</c>.
        /// </value>
        public bool HasFastBrake
        {
            get { return (bool)GetValue(HasFastBrakeProperty); }
            set { SetValue(HasFastBrakeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the neutral.
        /// </summary>
        /// <value>
        /// The neutral.
        /// </value>
        public double Neutral
        {
            get { return (double)GetValue(NeutralProperty); }
            set { SetValue(NeutralProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is settings mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is settings mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsSettingsMode
        {
            get { return (bool)GetValue(IsSettingsModeProperty); }
            set { SetValue(IsSettingsModeProperty, value); }
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public DriveLeverState State
        {
            get { return (DriveLeverState)GetValue(StateProperty); }
            // The private setter has to go through the key because the property is registered
            // read-only.
            private set { SetValue(_keyState, value); }
        }

        /// <summary>
        /// Gets the value string.
        /// </summary>
        /// <value>
        /// The value string.
        /// </value>
        public string ValueString
        {
            get { return (string)GetValue(ValueStringProperty); }
            private set { SetValue(_keyValueString, value); }
        }

        #endregion Properties and Fields 

        #region Methods (6) 

        // Public Methods (1) 

        /// <summary>
        /// Changes the setting.
        /// </summary>
        /// <param name="increase">if set to <c>true</c> the current setting gets increased; otherwise the current setting gets decreased.</param>
        public void ChangeSetting(bool increase)
        {
            // Maximum moves in steps of 1 and stays within 2 to 100. At a limit, or in any state
            // other than the two setting states, the call does nothing.
            if (this.State == DriveLeverState.SettingMaximum)
            {
                if (increase)
                {
                    if (this.Maximum < 100d)
                    {
                        this.Maximum += 1;
                        return;
                    }
                }
                else
                {
                    if (this.Maximum > 2d)
                    {
                        this.Maximum -= 1;
                        return;
                    }
                }
            }
            else if (this.State == DriveLeverState.SettingNeutral)
            {
                if (increase)
                {
                    // Neutral stays within 1 to Maximum - 1, so at least one drive notch remains
                    // above it. With Maximum 10, Neutral ranges from 1 to 9.
                    if (this.Neutral < this.Maximum - 1)
                    {
                        this.Neutral += 1;
                        return;
                    }
                }
                else
                {
                    if (this.Neutral > 1d)
                    {
                        this.Neutral -= 1;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the settings mode neutral.
        /// </summary>
        public void SetSettingsModeNeutral()
        {
            // Does nothing outside settings mode, so State cannot reach SettingNeutral while live
            // values are being shown.
            if (IsSettingsMode)
            {
                State = DriveLeverState.SettingNeutral;
                ValueString = Neutral.ToString();
            }
        }

        // Protected Methods (1) 

        /// <summary>
        /// Calculates the position of the needle.
        /// </summary>
        /// <param name="value">The value of the gauge.</param>
        /// <returns>the current position of the needle</returns>
        protected override double CalcNeedlePos(double value)
        {
            // Neutral and the setting states keep 0, which puts the needle at its start position.
            // The result is then offset by 4.5 on a track ActualWidth - 27 wide: with a width of
            // 227, positions run from 4.5 to 204.5.
            double fraction = 0;

            if (State == DriveLeverState.EmergencyBrake ||
                State == DriveLeverState.Brake)
            {
                // Brake notches are scaled against Neutral - 1. With Neutral 8, a value of 3.5
                // gives 0.5.
                double range = Neutral - 1;
                fraction = value / range;
            }
            else if (State == DriveLeverState.Drive)
            {
                // Drive counts from the notch above neutral. With Neutral 8 and Maximum 14 the
                // range starts at 9, so value 9 gives 0, 11.5 gives 0.5 and 14 gives 1.
                double firstDriveNotch = Neutral + 1;
                fraction = (value - firstDriveNotch) / (Maximum - firstDriveNotch);
            }

            // Calculating the value between 0 and 1: ensure it. A range of a single notch (Neutral 1
            // braking, or Neutral at Maximum - 1 driving) divides 0 by 0; that notch gives 0, as
            // the first notch of a longer range does.
            fraction = double.IsNaN(fraction) ? 0 : Math.Max(0, Math.Min(1, fraction));

            // Transform the value to a position
            return (ActualWidth - 27) * fraction + 4.5;
        }

        /// <summary>
        /// Called when Maximum property has changed.
        /// </summary>
        /// <param name="value">The new value of the property.</param>
        protected override void OnMaximumChanged(double value)
        {
            // Coercion of Neutral runs only when Neutral itself is set, so lowering Maximum does
            // not pull Neutral down by itself. The explicit clamp below does that, but only while
            // Maximum is being set.
            base.OnMaximumChanged(value);

            // If we are in settings mode update the value
            if (State == DriveLeverState.SettingMaximum)
            {
                ValueString = value.ToString();
                if (Neutral > Maximum)
                {
                    Neutral = Maximum;
                }
            }
        }

        /// <summary>
        /// Called when Value property has changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            // If we are not in settings mode update the value
            if (!IsSettingsMode)
            {
                string valueString = null;
                // Order matters: with a fast brake, 0 must be caught as emergency brake before the
                // below-neutral test would call it Brake. Without a fast brake, 0 counts as Brake.
                if (HasFastBrake && newValue == 0)
                {
                    // Emergency brake
                    State = DriveLeverState.EmergencyBrake;
                }
                else if (newValue < Neutral)
                {
                    // Brake
                    State = DriveLeverState.Brake;
                }
                else if (newValue == Neutral)
                {
                    State = DriveLeverState.Neutral;
                    valueString = "N";
                }
                else
                {
                    State = DriveLeverState.Drive;
                }
                // Clears any setting text left over from settings mode.
                ValueString = valueString;
            }

            // Call base
            base.OnValueChanged(oldValue, newValue);
        }

        // Private Methods (4) 

        /// <summary>
        /// Called when Neutral property changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnNeutralChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FahrschalterGauge).OnNeutralChanged((double)e.NewValue);
        }

        /// <summary>
        /// Called when IsSettingsMode property changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnIsSettingsModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FahrschalterGauge).OnIsSettingsModeChanged((bool)e.NewValue);
        }

        /// <summary>
        /// Called when value of Neutral property changed.
        /// </summary>
        /// <param name="value">The new value.</param>
        private void OnNeutralChanged(double value)
        {
            // Outside neutral setting, Neutral changes leave the displayed text alone.
            if (this.State == DriveLeverState.SettingNeutral)
            {
                ValueString = Neutral.ToString();
            }
        }

        /// <summary>
        /// Called when value Neutral property was coerced.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="baseValue">The base value.</param>
        /// <returns>the coerced value</returns>
        private static object OnCoerceNeutral(DependencyObject d, object baseValue)
        {
            return (d as FahrschalterGauge).OnCoerceNeutral((double)baseValue);
        }

        /// <summary>
        /// Called when value of Neutral property was coerced.
        /// </summary>
        /// <param name="baseValue">The base value.</param>
        /// <returns>the coerced value</returns>
        private double OnCoerceNeutral(double baseValue)
        {
            // Keeps Neutral within 0 to the Maximum in effect when Neutral is set.
            return Math.Max(0, Math.Min(Maximum, baseValue));
        }

        /// <summary>
        /// Called when value of IsSettingsMode property changed.
        /// </summary>
        /// <param name="value">The new value.</param>
        private void OnIsSettingsModeChanged(bool value)
        {
            if (value)
            {
                // Entering settings mode always starts with Maximum. SetSettingsModeNeutral moves
                // on to Neutral.
                State = DriveLeverState.SettingMaximum;
                ValueString = Maximum.ToString();
            }
            else
            {
                // Leaving settings mode changes no Value, so the state and text are rederived from
                // the current Value by hand.
                OnValueChanged(Value, Value);
            }
        }

        #endregion Methods 
    }
}
