using System;
using System.Xml.Linq;

namespace ZusiMeterGaugesLib.Classes
{
    public delegate void ZMLReadDocumentEventHandler(object sender, ZMLReadDocumentEventArgs e);

    /// <summary>
    /// The layout element of a layout file and its namespace.
    /// </summary>
    public class ZMLReadDocumentEventArgs : EventArgs
    {
        public XElement Layout { get; }

        public XNamespace Namespace { get; }

        public ZMLReadDocumentEventArgs(XElement layout, XNamespace ns)
        {
            Layout = layout;
            Namespace = ns;
        }
    }

    /// <summary>
    /// Reads a layout file (XML). The document's root element is the layout: it carries
    /// "version" and "displayMode", an optional Background element and one element per gauge.
    /// </summary>
    public class ZMLFile
    {
        private readonly string _filename;

        /// <summary>
        /// Raised by Parse with the layout element.
        /// </summary>
        public event ZMLReadDocumentEventHandler ParseDocument;

        public ZMLFile(string filename)
        {
            _filename = filename;
        }

        /// <summary>
        /// Loads the file and raises ParseDocument once. A missing or malformed file throws.
        /// </summary>
        public void Parse()
        {
            XElement layout = XDocument.Load(_filename).Root;
            ParseDocument?.Invoke(this, new ZMLReadDocumentEventArgs(layout, layout.Name.Namespace));
        }
    }
}
