namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Position of the drive lever, or the setting being edited in settings mode.
    /// </summary>
    public enum DriveLeverState
    {
        Neutral,
        SettingMaximum,
        SettingNeutral,
        EmergencyBrake,
        Brake,
        Drive,
    }
}
