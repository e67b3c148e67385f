namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Colour of a lit control lamp; the names are saved in layout files.
    /// </summary>
    public enum ControlLampColor
    {
        White,
        Yellow,
        Green,
        Red,
        Blue,
    }
}
