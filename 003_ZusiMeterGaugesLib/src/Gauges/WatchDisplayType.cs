namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Whether a clock's text shows the date or the time.
    /// </summary>
    public enum WatchDisplayType
    {
        Date,
        Time,
    }
}
