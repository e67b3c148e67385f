namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Colour theme of a gauge; Default is no theme, as the attached property's Unset. The names from WhiteOnBlack on build the brush resource keys
    /// "GaugeTheme.&lt;name&gt;.Background/Foreground" (GaugeThemeManager).
    /// </summary>
    public enum GaugeTheme
    {
        Unset,
        Default = Unset,
        WhiteOnBlack,
        BlackOnWhite,
        Steuerwagen,
        Tachometer,
        Manometer,
        Dynamometer,
        Amperemeter,
        Voltmeter,
        Gyrometer,
        Torquemeter,
        Accelerometer,
        Flowmeter,
    }
}
