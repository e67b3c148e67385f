/*
 * Delegate for handlers that receive a SelectedNotchEventArgs and its sender.
 */
namespace ZusiMeterGaugesLib.Gauges
{
    public delegate void SelectedNotchEventHandler(object sender, SelectedNotchEventArgs e);
}
