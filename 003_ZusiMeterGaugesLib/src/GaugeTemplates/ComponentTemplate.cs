using System;
using System.Xml;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Gauges;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    /// <summary>
    /// Template for a component control (e.g. ComponentTueren), created from the "type" attribute
    /// and saved as a "Component" element.
    /// </summary>
    public class ComponentTemplate : GaugeTemplateBase
    {
        public ComponentTemplate(XNamespace ns, XElement x, float version)
            : base(ns, x, version)
        {
        }

        protected override void BeginSave(XmlWriter writer)
        {
            writer.WriteStartElement("Component");
        }

        /// <summary>
        /// Only reached without a "type" attribute; there is no default component.
        /// </summary>
        protected override Gauge CreateGauge()
        {
            throw new NotSupportedException("A Component element needs a type attribute.");
        }
    }
}
