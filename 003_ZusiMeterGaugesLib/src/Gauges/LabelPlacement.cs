namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Whether a slide switch draws its labels in the upper or the lower half.
    /// </summary>
    public enum LabelPlacement
    {
        Top,
        Bottom,
    }
}
