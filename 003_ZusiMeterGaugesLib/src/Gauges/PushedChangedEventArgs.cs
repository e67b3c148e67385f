using System;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Raised when a push button is pressed (Pushed true) or released (false).
    /// </summary>
    public class PushedChangedEventArgs : EventArgs
    {
        public bool Pushed { get; private set; }

        public PushedChangedEventArgs(bool pushed)
        {
            Pushed = pushed;
        }
    }
}
