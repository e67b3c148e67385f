using ZusiMeterGaugesLib.Gauges;

namespace ZusiMeterGaugesLib.Interfaces
{
    /// <summary>
    /// A speed scale whose maximum is picked by index from fixed steps, with an indicator mark.
    /// </summary>
    public interface IDialRange
    {
        IndicatorType Indicator { get; set; }

        uint SelectedMaximum { get; set; }
    }
}
