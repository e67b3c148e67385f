namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// A scale drawn from Minimum to Maximum whose changes can be batched.
    /// </summary>
    public interface IDial
    {
        double Minimum { get; set; }

        double Maximum { get; set; }

        /// <summary>
        /// Calls nest; only the outermost EndUpdate redraws.
        /// </summary>
        void BeginUpdate();

        void EndUpdate();
    }
}
