namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Value shown in a tachometer's extra readout.
    /// </summary>
    public enum ExtraSource
    {
        None,
        KilometerCounter,
        TrackMaxSpeed,
        AFBTargetSpeed,
    }
}
