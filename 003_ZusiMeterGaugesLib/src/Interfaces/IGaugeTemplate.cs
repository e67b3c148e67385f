using System.Xml;

namespace ZusiMeterGaugesLib.Interfaces
{
    /// <summary>
    /// A gauge read from one layout element: its grid cell and span, the control it creates, the
    /// settings it applies to that control (and to its device), and how it is written back.
    /// </summary>
    public interface IGaugeTemplate
    {
        int Column { get; }

        int Row { get; }

        int SizeX { get; }

        int SizeY { get; }

        /// <summary>
        /// Creates the control, with this template attached to it; may return null.
        /// </summary>
        object GetGauge();

        /// <summary>
        /// Sets the stored settings on obj where it has properties of those names.
        /// </summary>
        void ApplyTemplate(object obj);

        /// <summary>
        /// Writes the layout element for gc, placed at column and row.
        /// </summary>
        void Save(XmlWriter writer, IGaugeControl gc, int column, int row);
    }
}
