/*
 * Delegate for handlers that receive a PlusMinusKnobEventArgs and its sender.
 */
namespace ZusiMeterGaugesLib.Gauges
{
    public delegate void PlusMinusKnobEventHandler(object sender, PlusMinusKnobEventArgs e);
}
