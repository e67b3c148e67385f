namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Item of a dial's AdditionalLabels; the dials do not draw them yet, so it has no members.
    /// </summary>
    public class AdditionalLabel
    {
    }
}
