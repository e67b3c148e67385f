/*
 * Linear template for horizontal gauges. It saves as a HorzGauge element and creates a
 * HorizontalGauge when no type attribute is given; reading and applying are inherited.
 */
using System.Xml;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Gauges;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    public class HorizontalGaugeTemplate : LinearGaugeTemplate
    {
        public HorizontalGaugeTemplate(XNamespace ns, XElement x, float version)
            : base(ns, x, version)
        {
        }

        protected override void BeginSave(XmlWriter writer)
        {
            writer.WriteStartElement("HorzGauge");
        }

        protected override Gauge CreateGauge() =>
            new HorizontalGauge();
    }
}
