/*
 * Builds a ControlLamp from a ControlLamp XML element and writes one back. The constructor reads
 * the lamp's id, caption, color and two optional ids. ApplyTemplate copies them onto an existing
 * lamp after the base settings, and GetGauge creates the lamp and links it to this template.
 * WriteAttributes saves the lamp's current values rather than the ones read.
 */
using System;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Gauges;
using ZusiMeterGaugesLib.Interfaces;
using ZusiMeterGaugesLib.Extensions;
using SovomaLib;
using FahrpultLib;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    public class ControlLampTemplate : GaugeTemplateBase
    {
        private static readonly string[] _propertyNames = { "caption", "color", "statusmelder", "steuerwagenid" };

        private readonly string _caption;
        private readonly ControlLampColor _color;
        private readonly ZFtdID _id;
        private readonly ZFtdID _statusmelder;
        private readonly ZFtdID _steuerwagenId;

        public ControlLampTemplate(XNamespace ns, XElement x, float version)
            : base(ns, x, version)
        {
            _id = x.GetAttrEnum<ZFtdID>("id", ZFtdID.Unknown);
            _caption = x.GetAttrValue("caption", "");
            // The caption Federspeicherbremse is replaced by its spaced form before it is stored;
            // every other caption is kept as read.
            if (_caption == "Federspeicherbremse")
                _caption = "Federspeicher bremse";
            _color = x.GetAttrEnum<ControlLampColor>("color", ControlLampColor.White);
            _statusmelder = x.GetAttrEnum<ZFtdID>("statusmelder", ZFtdID.Unknown);
            _steuerwagenId = x.GetAttrEnum<ZFtdID>("steuerwagenid", ZFtdID.Unknown);
        }

        public override void ApplyTemplate(object obj)
        {
            base.ApplyTemplate(obj);
            if (obj is ControlLamp control)
            {
                control.FtdID = _id;
                control.Content = _caption;
                control.Color = _color;
                // The optional ids are applied only when the file named one, so a missing or
                // Unknown value leaves the lamp's own value in place.
                control.SetPropertyValueIf("StatusMelderFtdID", _statusmelder, _statusmelder != ZFtdID.Unknown);
                control.SetPropertyValueIf("SteuerwagenID", _steuerwagenId, _steuerwagenId != ZFtdID.Unknown);
            }
        }

        /// <summary>
        /// Creates the lamp directly instead of using the base type lookup, so the type attribute
        /// and CreateGauge are not used on this path.
        /// </summary>
        public override object GetGauge()
        {
            ControlLamp g = new ControlLamp();
            SetGaugeTemplate(g, this);
            return g;
        }

        protected override void BeginSave(XmlWriter writer)
        {
            writer.WriteStartElement("ControlLamp");
        }

        protected override Gauge CreateGauge()
        {
            throw new NotSupportedException();
        }

        protected override void WriteAttributes(XmlWriter writer, ZusiMeterGaugesLib.Interfaces.IGaugeControl gc)
        {
            // The control's own id, which the user may have changed since the template was read.
            ZFtdID id = gc.GetPropertyValue<ZFtdID>("FtdID");
            (gc as DependencyObject).SetPropertyValueIf("FtdID", ZFtdID.Unknown, true);

            // The base call runs while the lamp's FtdID is Unknown, and the real value is put back
            // right after it; the id is then saved under the lamp's own id attribute below.
            base.WriteAttributes(writer, gc);

            (gc as DependencyObject).SetPropertyValueIf("FtdID", id, true);
            if (gc is ControlLamp g)
            {
                writer.WriteAttribute("id", g.FtdID);
                writer.WriteAttribute("caption", g.Content);
                writer.WriteAttribute("color", g.Color);
                writer.WriteAttributeIf(g.StatusMelderFtdID != ZFtdID.Unknown, "statusmelder", g.StatusMelderFtdID);
                writer.WriteAttributeIf(g.SteuerwagenID != ZFtdID.Unknown, "steuerwagenid", g.SteuerwagenID);
            }
        }
    }
}
