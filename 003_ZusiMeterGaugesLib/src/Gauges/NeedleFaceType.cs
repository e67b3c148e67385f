namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Look of a round gauge's needle.
    /// </summary>
    public enum NeedleFaceType
    {
        Simple,
    }
}
