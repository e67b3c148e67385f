/*
 * Builds a gauge template from an XML element. It looks up the element's local name and creates
 * the mapped type through reflection, passing the namespace, element and version. An unrecognised
 * name returns null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Gauges;
using ZusiMeterGaugesLib.Interfaces;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    public static class GaugeTemplateFactory
    {
        public static IGaugeTemplate CreateTemplate(XNamespace ns, XElement x, float version)
        {
            if (!_factoryPool.ContainsKey(x.Name.LocalName))
                return null;

            // CreateInstance needs a public constructor taking (XNamespace, XElement, float) on
            // each mapped type, otherwise it throws at runtime.
            return (IGaugeTemplate)Activator.CreateInstance(_factoryPool[x.Name.LocalName], ns, x, version);
        }

        private static Dictionary<string, Type> _factoryPool = new Dictionary<string, Type>()
        {
            { "RoundGauge", typeof(RoundGaugeTemplate) },
            { "HorzGauge",  typeof(HorizontalGaugeTemplate) },
            { "VertGauge",  typeof(VerticalGaugeTemplate) },
            { "DigitalGauge", typeof(DigitalGaugeTemplate) },
            { "TextGauge", typeof(TextGaugeTemplate) },
            { "ControlLamp", typeof(ControlLampTemplate) },
            { "TextControlLamp", typeof(TextControlLampTemplate) },
            { "Component", typeof(ComponentTemplate) },
            { "TextComponent", typeof(TextComponentTemplate) },
            { "Operator", typeof(OperatorTemplate) },
        };
    }
}
