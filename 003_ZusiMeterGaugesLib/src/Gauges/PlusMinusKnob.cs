namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// The name the gauge templates use for the UpDown control (part "PART_PlusMinusKnob"). It
    /// keeps UpDown's default style key, so both share one style.
    /// </summary>
    public class PlusMinusKnob : UpDown
    {
    }
}
