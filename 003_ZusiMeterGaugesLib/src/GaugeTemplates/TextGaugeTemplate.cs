/*
 * Digital gauge template that adds a text style and a list of alternative IDs read from AltID
 * child elements. ApplyTemplate hands those IDs to the gauge as additional IDs after the base
 * template has been applied, and GetGauge applies the style. Saving writes the style only when it
 * is not DigitalTextGauge, then appends one AltID element per ID after the base children, in list
 * order.
 */
using FahrpultLib;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using SovomaLib;
using ZusiMeterGaugesLib.Gauges;
using ZusiMeterGaugesLib.Interfaces;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    public class TextGaugeTemplate : DigitalGaugeTemplate
    {
        private readonly TextGaugeStyle _gaugeStyle;
        private List<ZFtdID> _altIds = new List<ZFtdID>();

        public TextGaugeTemplate(XNamespace ns, XElement x, float version)
            : base(ns, x, version)
        {
            foreach (XElement e in x.Elements("AltID"))
            {
                // Enum.Parse throws ArgumentException for a name not in ZFtdID, so one bad AltID
                // fails the whole template; numeric text parses even without a matching member.
                _altIds.Add((ZFtdID)System.Enum.Parse(typeof(ZFtdID), e.Value));
            }

            _gaugeStyle = x.GetAttrEnum<TextGaugeStyle>("style", TextGaugeStyle.DigitalTextGauge);
        }

        public override void ApplyTemplate(object obj)
        {
            base.ApplyTemplate(obj);

            if (obj is Gauge gauge)
                gauge.SetAdditionalIDs(_altIds);
        }

        public override object GetGauge()
        {
            object gauge = base.GetGauge();
            ZusiMeterGaugesLib.GaugeTemplates.GaugeTemplateBase.ApplyStyle(gauge, _gaugeStyle);
            return gauge;
        }

        /*
         * Saving.
         */

        protected override void BeginSave(XmlWriter writer)
        {
            writer.WriteStartElement("TextGauge");
        }

        protected override void WriteAttributes(XmlWriter writer, IGaugeControl gc)
        {
            base.WriteAttributes(writer, gc);

            writer.WriteAttributeIf(_gaugeStyle != TextGaugeStyle.DigitalTextGauge, "style", _gaugeStyle);
        }

        protected override void WriteChildren(XmlWriter writer)
        {
            base.WriteChildren(writer);

            foreach (ZFtdID id in _altIds)
            {
                writer.WriteElementString("AltID", id.ToString());
            }
        }
    }
}
