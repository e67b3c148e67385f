namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Unit shown on a gauge. Each value is the index of its text in MeasuringUnit2String's table;
    /// the names are saved in layout files.
    /// </summary>
    public enum MeasuringUnit
    {
        None = 0,
        Pressure = 2,
        Voltage = 6,
        Voltagex1000 = 7,
        Current = 8,
        Currentx1000 = 10,
        Drehzahl = 11,
        Drehzahlx100 = 12,
        Kraftx100 = 15,
        Kraftx1000 = 16,
        Beschleunigung = 18,
        Drehbeschleunigung = 19,
        Length = 22,
        Mass_t = 26,
    }
}
