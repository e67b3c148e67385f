/*
 * Extends the component template with a text style. The constructor reads the optional style
 * attribute, which falls back to Default. GetGauge applies that style to the gauge the base
 * template builds. Saving writes a TextComponent element and adds the style attribute only when it
 * is not Default, so loading the saved element restores the same style.
 */
using System.Xml;
using System.Xml.Linq;
using SovomaLib;
using ZusiMeterGaugesLib.Interfaces;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    public class TextComponentTemplate : ComponentTemplate
    {
        private readonly TextGaugeStyle _gaugeStyle;

        public TextComponentTemplate(XNamespace ns, XElement x, float version)
            : base(ns, x, version)
        {
            _gaugeStyle = x.GetAttrEnum<TextGaugeStyle>("style", TextGaugeStyle.Default);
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
            writer.WriteStartElement("TextComponent");
        }

        protected override void WriteAttributes(XmlWriter writer, IGaugeControl gc)
        {
            base.WriteAttributes(writer, gc);

            writer.WriteAttributeIf(_gaugeStyle != TextGaugeStyle.Default, "style", _gaugeStyle);
        }
    }
}
