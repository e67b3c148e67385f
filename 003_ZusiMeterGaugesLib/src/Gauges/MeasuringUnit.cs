namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Unit shown on a gauge. Each value is an index into MeasuringUnit2String's texts, so the
    /// order must follow that table; the names are saved in layout files.
    /// </summary>
    public enum MeasuringUnit
    {
        None,
        /// <summary>Placeholder text, not a unit.</summary>
        Copyright,
        /// <summary>bar</summary>
        Pressure,
        /// <summary>m/s</summary>
        Velocity_ms,
        /// <summary>km/h</summary>
        Velocity_kmh,
        /// <summary>mph</summary>
        Velocity_mph,
        /// <summary>V</summary>
        Voltage,
        /// <summary>kV</summary>
        Voltagex1000,
        /// <summary>A</summary>
        Current,
        /// <summary>A x 100</summary>
        Currentx100,
        /// <summary>kA</summary>
        Currentx1000,
        /// <summary>1/min</summary>
        Drehzahl,
        /// <summary>1/min x 100</summary>
        Drehzahlx100,
        /// <summary>1/min x 1000</summary>
        Drehzahlx1000,
        /// <summary>N</summary>
        Kraft,
        /// <summary>N x 100</summary>
        Kraftx100,
        /// <summary>kN</summary>
        Kraftx1000,
        /// <summary>kN x 10</summary>
        Kraftx10000,
        /// <summary>m/s^2</summary>
        Beschleunigung,
        /// <summary>rad/s^2</summary>
        Drehbeschleunigung,
        /// <summary>Nm</summary>
        Drehmoment,
        /// <summary>%</summary>
        Percent,
        /// <summary>m</summary>
        Length,
        /// <summary>km</summary>
        Length_km,
        /// <summary>g</summary>
        Mass_g,
        /// <summary>kg</summary>
        Mass_kg,
        /// <summary>t</summary>
        Mass_t,
    }
}
