/*
 * Follows the same pattern as the text component, but on a control lamp. The style attribute
 * defaults to ControlLampText when absent and is applied after the base lamp template builds the
 * gauge. It is written under a TextControlLamp element only when it differs from that default.
 */
using System.Xml;
using System.Xml.Linq;
using SovomaLib;
using ZusiMeterGaugesLib.Interfaces;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    public class TextControlLampTemplate : ControlLampTemplate
    {
        private readonly TextGaugeStyle _gaugeStyle;

        public TextControlLampTemplate(XNamespace ns, XElement x, float version)
            : base(ns, x, version)
        {
            _gaugeStyle = x.GetAttrEnum<TextGaugeStyle>("style", TextGaugeStyle.ControlLampText);
        }

        public override object GetGauge()
        {
            object gauge = base.GetGauge();
            // ApplyStyle runs after base.GetGauge, so it acts on the finished lamp gauge.
            ZusiMeterGaugesLib.GaugeTemplates.GaugeTemplateBase.ApplyStyle(gauge, _gaugeStyle);
            return gauge;
        }

        /*
         * Saving.
         */

        protected override void BeginSave(XmlWriter writer)
        {
            writer.WriteStartElement("TextControlLamp");
        }

        protected override void WriteAttributes(XmlWriter writer, IGaugeControl gc)
        {
            base.WriteAttributes(writer, gc);

            writer.WriteAttributeIf(_gaugeStyle != TextGaugeStyle.ControlLampText, "style", _gaugeStyle);
        }
    }
}
