/*
 * Template for operator elements, implementing IGaugeTemplate directly rather than through
 * GaugeTemplateBase. It reads layout, a type name and an optional volume, and creates the named
 * type from ZusiMeterGaugesLib. It applies the volume only to a RailRunner and saves the element
 * as Operator.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Interfaces;
using ZusiMeterGaugesLib.RailRunner;
using ZusiMeterGaugesLib.Extensions;
using SovomaLib;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    public class OperatorTemplate : DependencyObject, IGaugeTemplate
    {
        private readonly int _column;
        private readonly int _row;
        private readonly int _sizeX;
        private readonly int _sizeY;
        private readonly string _displayGroup;
        private readonly string _displayName;
        private readonly string _typeName;
        private readonly double _volume;

        public int Column
        {
            get { return _column; }
        }

        public string DisplayName
        {
            get { return _displayName; }
        }

        public int Row
        {
            get { return _row; }
        }

        public int SizeX
        {
            get { return _sizeX; }
        }

        public int SizeY
        {
            get { return _sizeY; }
        }

        public OperatorTemplate(XNamespace ns, XElement x, float version)
        {
            int col = x.GetAttrValue("col", 0);
            int sizeX = x.GetAttrValue("sizeX", 0);
            // As in GaugeTemplateBase, files of version 1 or lower have column and width doubled:
            // col 2 with sizeX 3 becomes col 4 with sizeX 6.
            if (version <= 1)
            {
                col *= 2;
                sizeX *= 2;
            }
            _column = col;
            _row = x.GetAttrValue("row", 0);
            _sizeX = sizeX;
            _sizeY = x.GetAttrValue("sizeY", 0);
            _displayGroup = x.GetAttrValue("displayGroup", string.Empty);
            _displayName = x.GetAttrValue("displayName", string.Empty);
            _typeName = x.GetAttrValue("type", string.Empty);
            // NaN means the file had no volume, and ApplyTemplate then leaves the RailRunner's
            // volume as it is.
            _volume = x.GetAttrValue("volume", double.NaN);
        }

        public void ApplyTemplate(object obj)
        {
            if (obj is RailRunner.RailRunner g)
            {
                g.SetPropertyValueIf("Volume", _volume, !double.IsNaN(_volume));
            }
        }

        public object GetGauge()
        {
            // Without a type attribute no control is created and null is returned. Otherwise the
            // first type with that simple name in a loaded ZusiMeterGaugesLib assembly is created
            // and linked to this template through GaugeTemplateBase's attached property. No match
            // makes Activator.CreateInstance throw.
            if (!string.IsNullOrEmpty(_typeName))
            {
                object g = Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.FullName.StartsWith("ZusiMeterGaugesLib,", StringComparison.Ordinal))
                .SelectMany(a => a.GetTypes())
                .Where(t => t.Name == _typeName).FirstOrDefault());
                GaugeTemplateBase.SetGaugeTemplate(g as DependencyObject, this);
                return g;
            }
            return null;
        }

        public void Save(XmlWriter writer, ZusiMeterGaugesLib.Interfaces.IGaugeControl gc, int column, int row)
        {
            // Opens the Operator element, writes its attributes, then closes it; WriteChildren
            // adds nothing.
            BeginSave(writer);
            WriteAttributes(writer, gc);
            WriteChildren(writer);
            writer.WriteEndElement();
        }

        protected void BeginSave(XmlWriter writer)
        {
            writer.WriteStartElement("Operator");
        }

        protected void WriteAttributes(XmlWriter writer, IGaugeControl gc)
        {
            writer.WriteAttribute("col", _column);
            writer.WriteAttribute("row", _row);
            writer.WriteAttribute("sizeX", _sizeX);
            writer.WriteAttribute("sizeY", _sizeY);
            // Unlike the optional text attributes below, type is written even when empty.
            writer.WriteAttributeString("type", _typeName);
            writer.WriteAttributeStringIfNotEmpty("displayGroup", _displayGroup);
            writer.WriteAttributeStringIfNotEmpty("displayName", _displayName);
            if (gc is RailRunner.RailRunner g)
            {
                // Volume is written only when it is not 0.5, so a volume of 0.5 leaves no volume
                // attribute in the file.
                writer.WriteAttributeDoubleIf(g.Volume != 0.5, "volume", g.Volume, 3);
            }
        }

        protected void WriteChildren(XmlWriter writer)
        {
        }
    }
}
