namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// What a DigitalDisplay shows: a plain value or the kilometre counter.
    /// </summary>
    public enum DigitalDisplayMode
    {
        Normal,
        KilometerCounter,
    }
}
