/*
 * Template for round analog gauges. The constructor reads optional dial, label and display
 * settings. ApplyTemplate copies each one that was present in the file onto the gauge after the
 * analog base settings, and CreateGauge yields a plain Gauge. Saving writes the element as
 * RoundGauge, with the listed properties taken from the gauge.
 */
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Gauges;
using ZusiMeterGaugesLib.Interfaces;
using ZusiMeterGaugesLib.Extensions;
using SovomaLib;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    public class RoundGaugeTemplate : AnalogTemplateBase
    {
        /// <summary>
        /// Names of the gauge properties written on save; each is written only when its value
        /// differs from its dependency property default.
        /// </summary>
        private static readonly string[] _propertyNames = { "GaugeNameFontSize", "ClassicStyle", "NeedleFace", "HasDigitalDisplay", "HasPassepartout", "NumDecimals", "SuppressFirstTickLabel", "DialEndAngle", "DialStartAngle", "DialStrokeThickness" };

        /// <summary>
        /// Nullable flags stay null when the attribute is missing and are applied only when set, so
        /// an explicit false in the file still reaches the gauge.
        /// </summary>
        private readonly bool? _classicStyle;
        /// <summary>
        /// Angles, stroke thickness and font size use NaN for a missing attribute, so any explicit
        /// number, 0 included, is applied.
        /// </summary>
        private readonly double _dialEndAngle;
        private readonly double _dialStartAngle;
        private readonly double _dialStrokeThickness;
        private readonly double _gaugeNameFontSize;
        private readonly bool? _hasDigitalDisplay;
        private readonly bool? _hasPassepartout;
        private readonly NeedleFaceType _needleFace;
        private readonly uint _numDecimals;
        private readonly bool? _suppressFirstTickLabel;

        public RoundGaugeTemplate(XNamespace ns, XElement x, float version)
            : base(ns, x, version)
        {
            _classicStyle = x.GetAttrValue("ClassicStyle", default(bool?));
            _gaugeNameFontSize = x.GetAttrValue("GaugeNameFontSize", double.NaN);
            _hasDigitalDisplay = x.GetAttrValue("HasDigitalDisplay", default(bool?));
            _hasPassepartout = x.GetAttrValue("HasPassepartout", default(bool?));
            // NeedleFace is applied only when it is not Simple (value 0), so Simple is never set
            // from the file.
            _needleFace = x.GetAttrEnum<NeedleFaceType>("NeedleFace", NeedleFaceType.Simple);
            _numDecimals = x.GetAttrValue(ns + "NumDecimals", 0u);
            _suppressFirstTickLabel = x.GetAttrValue("SuppressFirstTickLabel", default(bool?));
            _dialEndAngle = x.GetAttrValue("DialEndAngle", double.NaN);
            _dialStartAngle = x.GetAttrValue("DialStartAngle", double.NaN);
            _dialStrokeThickness = x.GetAttrValue("DialStrokeThickness", double.NaN);
        }

        public override void ApplyTemplate(object obj)
        {
            base.ApplyTemplate(obj);
            // Each setting is applied only when it was present in the file; otherwise the gauge
            // keeps its own value.
            obj.SetPropertyValueIf("ClassicStyle", _classicStyle, _classicStyle != null);
            obj.SetPropertyValueIf("GaugeNameFontSize", _gaugeNameFontSize, !double.IsNaN(_gaugeNameFontSize));
            obj.SetPropertyValueIf("NeedleFace", _needleFace, _needleFace != NeedleFaceType.Simple);
            obj.SetPropertyValueIf("HasDigitalDisplay", _hasDigitalDisplay, _hasDigitalDisplay != null);
            obj.SetPropertyValueIf("HasPassepartout", _hasPassepartout, _hasPassepartout != null);
            obj.SetPropertyValueIf("NumDecimals", _numDecimals, _numDecimals != 0);
            obj.SetPropertyValueIf("SuppressFirstTickLabel", _suppressFirstTickLabel, _suppressFirstTickLabel != null);
            obj.SetPropertyValueIf("DialEndAngle", _dialEndAngle, !double.IsNaN(_dialEndAngle));
            obj.SetPropertyValueIf("DialStartAngle", _dialStartAngle, !double.IsNaN(_dialStartAngle));
            obj.SetPropertyValueIf("DialStrokeThickness", _dialStrokeThickness, !double.IsNaN(_dialStrokeThickness));
        }

        protected override void BeginSave(XmlWriter writer)
        {
            writer.WriteStartElement("RoundGauge");
        }

        protected override Gauge CreateGauge()
        {
            return new Gauge();
        }

        /// <summary>
        /// Adds the round-gauge properties to the common gauge attributes, reading both from the
        /// IGauge found in the control's Device property.
        /// </summary>
        protected override void WriteAttributes(XmlWriter writer, IGauge g)
        {
            base.WriteAttributes(writer, g);
            WriteAttributes(writer, g, _propertyNames);
        }
    }
}
