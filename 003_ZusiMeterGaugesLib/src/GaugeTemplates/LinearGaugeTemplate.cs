/*
 * Shared template for linear gauges that adds alternative ids and a color theme to the analog
 * settings. AltID child elements are read into a list, handed to the gauge on ApplyTemplate and
 * written back as children on save. The theme is applied only when it is not Default.
 */
using FahrpultLib;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Gauges;
using ZusiMeterGaugesLib.Interfaces;
using ZusiMeterGaugesLib.Extensions;
using SovomaLib;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    public abstract class LinearGaugeTemplate : AnalogTemplateBase
    {
        private List<ZFtdID> _altIds = new List<ZFtdID>();
        private readonly GaugeTheme _theme;
        public LinearGaugeTemplate(XNamespace ns, XElement x, float version)
                : base(ns, x, version)
        {
            _theme = x.GetAttrEnum("Theme", GaugeTheme.Default);
            foreach (var e in x.Elements("AltID"))
            {
                // Each AltID text must be a ZFtdID name; Enum.Parse throws on any other text,
                // which stops the template from being built.
                _altIds.Add((ZFtdID)System.Enum.Parse(typeof(ZFtdID), e.Value));
            }
        }

        public override void ApplyTemplate(object obj)
        {
            base.ApplyTemplate(obj);
            if (obj is Gauge g)
            {
                g.SetAdditionalIDs(_altIds);
                if (_theme != GaugeTheme.Default)
                    GaugeThemeManager.SetTheme(g, _theme);
            }
        }

        protected override void WriteChildren(XmlWriter writer)
        {
            base.WriteChildren(writer);
            foreach (var id in _altIds)
            {
                writer.WriteElementString("AltID", id.ToString());
            }
        }

        protected override void WriteAttributes(XmlWriter writer, IGauge g)
        {
            base.WriteAttributes(writer, g);
            var theme = GaugeThemeManager.GetTheme(g as DependencyObject);
            if (theme != GaugeTheme.Default)
            {
                var background = g.GetPropertyValue<Brush>("Background");
                var foreground = g.GetPropertyValue<Brush>("Foreground");
                var themebackground = GaugeThemeManager.GetBackground(theme);
                var themeforeground = GaugeThemeManager.GetForeground(theme);
                // Theme is saved only while the gauge still shows the theme's own background and
                // foreground, so colors changed by hand are not replaced by the theme on the next
                // load.
                if (themebackground.Equals(background) && themeforeground.Equals(foreground))
                {
                    writer.WriteAttribute("Theme", theme);
                }
            }
        }
    }
}
