namespace ZusiMeterGaugesLib.GaugeTemplates
{
    /// <summary>
    /// Style of a text gauge. Each member but None names the application resource
    /// "&lt;member&gt;Style" that ApplyStyle sets. The names are saved in the layout file.
    /// </summary>
    public enum TextGaugeStyle
    {
        None,
        Default,
        DigitalTextGauge,
        ControlLampText,
    }
}
