/*
 * Event data carrying one selected notch number, set at construction and read-only afterwards.
 */
using System;

namespace ZusiMeterGaugesLib.Gauges
{
    public class SelectedNotchEventArgs : EventArgs
    {
        public int SelectedNotch { get; private set; }

        public SelectedNotchEventArgs(int sel)
        {
            this.SelectedNotch = sel;
        }
    }
}
