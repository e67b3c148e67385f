/*
 * Linear gauge template for vertical gauges. It saves under the VertGauge element name, which the
 * factory maps back to this type, and creates a VerticalGauge as its control.
 */
using System.Xml;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Gauges;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    public class VerticalGaugeTemplate : LinearGaugeTemplate
    {
        public VerticalGaugeTemplate(XNamespace ns, XElement x, float version)
            : base(ns, x, version)
        {
        }

        protected override void BeginSave(XmlWriter writer)
        {
            writer.WriteStartElement("VertGauge");
        }

        protected override Gauge CreateGauge()
        {
            return new VerticalGauge();
        }
    }
}
