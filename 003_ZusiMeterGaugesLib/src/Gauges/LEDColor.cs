namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Colour of a lit LED.
    /// </summary>
    public enum LEDColor
    {
        Red,
        Green,
        Yellow,
    }
}
