/*
 * Describes a digital gauge. It reads an optional decimal count and dial scale from the element
 * and applies them to a gauge only when present. It creates a DigitalGauge when no type attribute
 * is given, and saves the element as DigitalGauge.
 */
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Gauges;
using ZusiMeterGaugesLib.Interfaces;
using ZusiMeterGaugesLib.Extensions;
using ZusiMeterGaugesLib.DigitalGauges;
using SovomaLib;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    /// <summary>
    /// DigitaleAnzeige einer Messeinrichtung
    /// </summary>
    public class DigitalGaugeTemplate : GaugeTemplateBase
    {
        private readonly uint _numDecimals;
        private readonly double _dialScale;

        public DigitalGaugeTemplate(XNamespace ns, XElement x, float version)
            : base(ns, x, version)
        {
            _numDecimals = x.GetAttrValue("NumDecimals", 0u);
            // NaN marks a missing DialScale and 0 a missing NumDecimals; ApplyTemplate skips
            // either one, so the gauge keeps its own value.
            _dialScale = x.GetAttrValue("DialScale", double.NaN);
        }

        public override void ApplyTemplate(object obj)
        {
            base.ApplyTemplate(obj);
            if (obj is Gauge gauge)
            {
                gauge.SetPropertyValueIf("DialScale", _dialScale, !double.IsNaN(_dialScale));
                gauge.SetPropertyValueIf("NumDecimals", _numDecimals, _numDecimals != 0);
            }
        }

        protected override void BeginSave(XmlWriter writer)
        {
            writer.WriteStartElement("DigitalGauge");
        }

        protected override Gauge CreateGauge()
        {
            return new DigitalGauge();
        }

        protected override void WriteAttributes(XmlWriter writer, IGaugeControl gc)
        {
            base.WriteAttributes(writer, gc);
            // These two are read from the control passed in, not from its Device, and each is
            // written only when it differs from its dependency property default.
            WriteAttributes(writer, gc, new string[]
            {
                "NumDecimals",
                "DialScale"
            });
        }
    }
}
