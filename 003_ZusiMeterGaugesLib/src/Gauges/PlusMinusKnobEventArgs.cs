using System;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// One step of a plus/minus knob: up for the left button, down for the right one.
    /// </summary>
    public class PlusMinusKnobEventArgs : EventArgs
    {
        public bool Upwards { get; private set; }

        public PlusMinusKnobEventArgs(bool upwards)
        {
            Upwards = upwards;
        }
    }
}
