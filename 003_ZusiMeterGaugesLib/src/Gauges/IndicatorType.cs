namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Speed shown by a tachometer's indicator mark. The values 0 to 2 are the positions of the
    /// IndicatorSwitch.
    /// </summary>
    public enum IndicatorType
    {
        Off,
        TrackMaxSpeed,
        AFBTargetSpeed,
    }
}
