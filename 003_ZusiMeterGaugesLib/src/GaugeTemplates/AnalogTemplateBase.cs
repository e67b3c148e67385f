using System.Xml;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Interfaces;
using ZusiMeterGaugesLib.Extensions;
using SovomaLib;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    /// <summary>
    /// Base of the dial and bar gauges. It adds the selected scale maximum ("SelectedMaximum"),
    /// which is applied to and saved from the control that has a property of that name.
    /// </summary>
    public abstract class AnalogTemplateBase : GaugeTemplateBase
    {
        public AnalogTemplateBase(XNamespace ns, XElement x, float version)
            : base(ns, x, version)
        {
            _selectedMaximum = x.GetAttrValue("SelectedMaximum", 0u);
        }

        public override void ApplyTemplate(object obj)
        {
            base.ApplyTemplate(obj);
            // 0 is the default index and marks an absent attribute.
            obj.SetPropertyValueIf("SelectedMaximum", _selectedMaximum, _selectedMaximum != 0u);
        }

        /// <summary>
        /// Written only when it is a dependency property that differs from its default.
        /// </summary>
        protected override void WriteAttributes(XmlWriter writer, IGaugeControl gc)
        {
            base.WriteAttributes(writer, gc);
            WriteAttributes(writer, gc, new string[] { "SelectedMaximum" });
        }
    }
}
