using System;

namespace ZusiMeterGaugesLib.Interfaces
{
    /// <summary>
    /// An element of the layout: the instrument it shows, its name, and a notice when a setting
    /// that is saved with the layout changes.
    /// </summary>
    public interface IGaugeControl
    {
        IGauge Device { get; }

        string GaugeName { get; }

        event EventHandler Dirty;
    }
}
