/*
 * Holds the settings shared by the XML-defined gauge templates and drives their load, create and
 * save cycle. The constructor reads layout and common gauge attributes. GetGauge creates a gauge
 * and attaches this template to it through an attached property, and ApplyTemplate copies only the
 * values the file actually set. Save opens the element through the derived BeginSave, writes
 * attributes, lets derived classes add children, then closes it. Derived templates extend this by
 * overriding ApplyTemplate, CreateGauge, BeginSave, WriteAttributes and WriteChildren.
 */
using FahrpultLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Gauges;
using ZusiMeterGaugesLib.Interfaces;
using ZusiMeterGaugesLib.Extensions;
using SovomaLib;

namespace ZusiMeterGaugesLib.GaugeTemplates
{
    public abstract class GaugeTemplateBase : DependencyObject, IGaugeTemplate
    {
        /// <summary>
        /// Caches the looked-up style per TextGaugeStyle so the application resources are searched
        /// once per style; a resource that is not a Style is cached as null.
        /// </summary>
        private static Dictionary<TextGaugeStyle, Style> _resStyles = new Dictionary<TextGaugeStyle, Style>();

        private static readonly string[] _controlAttributeNames = { "IsSteuerwagen", "SelectedVariant", "Indicator" };
        private static readonly string[] _gaugeAttributeNames = { "FtdID", "Unit", "ValueMultiplier" };

        /// <summary>
        /// Attached property that links a created gauge back to the template it came from;
        /// GetGaugeTemplate reads it.
        /// </summary>
        public static readonly DependencyProperty GaugeTemplateProperty =
            DependencyProperty.RegisterAttached("GaugeTemplate", typeof(ZusiMeterGaugesLib.Interfaces.IGaugeTemplate), typeof(GaugeTemplateBase), new PropertyMetadata(null));

        private int _column;
        private int _row;

        /// <summary>
        /// Null means the file had no IsSteuerwagen attribute; ApplyTemplate then leaves the
        /// control's value alone.
        /// </summary>
        private bool? _isSteuerwagen;
        private readonly uint _selectedVariant;
        private readonly IndicatorType _indicator;
        private readonly string _displayGroup;
        private readonly string _displayName;
        private readonly string _gaugeName;
        private readonly MeasuringUnit _unit;
        private readonly int _sizeX;
        private readonly int _sizeY;
        private readonly string _typeName;
        private readonly double _valueMultiplier;

        protected ZFtdID _ftdId;
        /// <summary>
        /// ausgewählter Maximalwert der AIDs
        /// </summary>
        protected uint _selectedMaximum;

        public static IGaugeTemplate GetGaugeTemplate(DependencyObject d)
        {
            return (IGaugeTemplate)d.GetValue(GaugeTemplateProperty);
        }

        public int Column
        {
            get { return _column; }
        }

        public string DisplayGroup
        {
            get { return _displayGroup; }
        }

        public string DisplayName
        {
            get
            {
                // Falls back to the Name attribute when no displayName was given; if both are
                // empty the result is the empty string.
                if (!string.IsNullOrEmpty(_displayName))
                    return _displayName;
                return _gaugeName;
            }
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

        public GaugeTemplateBase(XNamespace ns, XElement x, float version)
        {
            _displayGroup = x.GetAttrValue("displayGroup", string.Empty);
            _displayName = x.GetAttrValue("displayName", string.Empty);
            int col = x.GetAttrValue("col", 0);
            // Files of version 1 or lower use half the column resolution, so column and width are
            // doubled: col 3 with sizeX 2 becomes col 6 with sizeX 4. Row and height are kept.
            if (version <= 1)
                col *= 2;
            _column = col;
            _row = x.GetAttrValue("row", 0);
            int sizeX = x.GetAttrValue("sizeX", 0);
            _sizeX = (version <= 1) ? sizeX * 2 : sizeX;
            _sizeY = x.GetAttrValue("sizeY", 0);
            _typeName = x.GetAttrValue("type", string.Empty);
            _ftdId = x.GetAttrEnum<ZFtdID>("FtdID", ZFtdID.Unknown);
            _gaugeName = x.GetAttrValue("Name", string.Empty);
            _unit = x.GetAttrEnum<MeasuringUnit>("Unit", MeasuringUnit.None);
            _valueMultiplier = x.GetAttrValue("ValueMultiplier", double.NaN);
            _isSteuerwagen = x.GetAttrValue("IsSteuerwagen", default(bool?));
            _selectedVariant = x.GetAttrValue("SelectedVariant", 0u);
            _indicator = x.GetAttrEnum("Indicator", IndicatorType.Off);
        }

        protected abstract Gauge CreateGauge();

        protected abstract void BeginSave(XmlWriter writer);

        /// <summary>
        /// Sets the resource whose key is the enum name plus Style, via reflection, on obj's Style
        /// property if it has one; None does nothing.
        /// </summary>
        protected static void ApplyStyle(object obj, TextGaugeStyle styleType)
        {
            if (styleType == TextGaugeStyle.None)
                return;
            Style style;
            if (!_resStyles.ContainsKey(styleType))
            {
                string key = string.Format("{0}Style", styleType.ToString());
                style = Application.Current.FindResource(key) as Style;
                _resStyles[styleType] = style;
            }
            else
                style = _resStyles[styleType];
            PropertyInfo prop = obj.GetType().GetProperty("Style");
            if (prop != null)
                prop.SetValue(obj, style);
        }

        /// <summary>
        /// Each value is applied only when it differs from its absent marker (null, 0, Off,
        /// Unknown, empty, None or NaN), so a file cannot set a property to that marker value.
        /// </summary>
        public virtual void ApplyTemplate(object obj)
        {
            // IsSteuerwagen goes only to controls that are not Gauge instances.
            if (!(obj is Gauge))
            {
                obj.SetPropertyValueIf("IsSteuerwagen", _isSteuerwagen, _isSteuerwagen != null);
            }
            obj.SetPropertyValueIf("SelectedVariant", _selectedVariant, _selectedVariant != 0u);
            obj.SetPropertyValueIf("Indicator", _indicator, _indicator != IndicatorType.Off);
            obj.SetPropertyValueIf("FtdID", _ftdId, _ftdId != ZFtdID.Unknown);
            obj.SetPropertyValueIf("GaugeName", _gaugeName, !string.IsNullOrEmpty(_gaugeName));
            obj.SetPropertyValueIf("Unit", _unit, _unit != MeasuringUnit.None);
            obj.SetPropertyValueIf("ValueMultiplier", _valueMultiplier, !double.IsNaN(_valueMultiplier));
        }

        public virtual object GetGauge()
        {
            object g;
            // A type attribute picks the class by simple name among the types of loaded assemblies
            // whose full name starts with ZusiMeterGaugesLib, taking the first match. The class
            // needs a public parameterless constructor. With no match, FirstOrDefault yields null
            // and Activator.CreateInstance throws.
            if (!string.IsNullOrEmpty(_typeName))
            {
                g = Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.FullName.StartsWith("ZusiMeterGaugesLib,", StringComparison.Ordinal))
                .SelectMany(a => a.GetTypes())
                .Where(t => t.Name == _typeName).FirstOrDefault());
            }
            else
            {
                g = CreateGauge();
            }
            // The template is attached here but not applied; ApplyTemplate is a separate call.
            SetGaugeTemplate(g as DependencyObject, this);
            return g;
        }

        /// <summary>
        /// Stores the new grid position first, so that WriteAttributes saves it and Column and Row
        /// report it afterwards. Attributes must be written before WriteChildren adds elements, and
        /// WriteEndElement closes the element that BeginSave opened.
        /// </summary>
        public void Save(XmlWriter writer, ZusiMeterGaugesLib.Interfaces.IGaugeControl gc, int column, int row)
        {
            _column = column;
            _row = row;
            BeginSave(writer);
            WriteAttributes(writer, gc);
            WriteChildren(writer);
            writer.WriteEndElement();
        }

        public static void SetGaugeTemplate(DependencyObject d, ZusiMeterGaugesLib.Interfaces.IGaugeTemplate value)
        {
            d.SetValue(GaugeTemplateProperty, value);
        }

        /// <summary>
        /// Layout values are always written, and text values only when not empty. Control settings
        /// come from the control itself. Gauge settings come from the IGauge in its Device
        /// property, if it has one, and derived classes add to either overload.
        /// </summary>
        protected virtual void WriteAttributes(XmlWriter writer, ZusiMeterGaugesLib.Interfaces.IGaugeControl gc)
        {
            writer.WriteAttribute("col", _column);
            writer.WriteAttribute("row", _row);
            writer.WriteAttribute("sizeX", _sizeX);
            writer.WriteAttribute("sizeY", _sizeY);
            writer.WriteAttributeStringIfNotEmpty("type", _typeName);
            writer.WriteAttributeStringIfNotEmpty("Name", _gaugeName);
            writer.WriteAttributeStringIfNotEmpty("displayGroup", _displayGroup);
            writer.WriteAttributeStringIfNotEmpty("displayName", _displayName);
            WriteAttributes(writer, gc, _controlAttributeNames);
            PropertyInfo prop = gc.GetType().GetProperty("Device");
            if (prop != null)
            {
                if (prop.GetValue(gc) is IGauge gauge)
                    WriteAttributes(writer, gauge);
            }
        }

        protected virtual void WriteAttributes(XmlWriter writer, IGauge g)
        {
            WriteAttributes(writer, g, _gaugeAttributeNames);
        }

        protected void WriteAttributes(XmlWriter writer, object obj, string[] propertyNames)
        {
            var type = obj.GetType();
            var props = TypeDescriptor.GetProperties(obj, new Attribute[] { new PropertyFilterAttribute(PropertyFilterOptions.All) });
            foreach (PropertyDescriptor prop in props)
            {
                // Only properties named in propertyNames and backed by a dependency property are
                // considered.
                if (propertyNames.Contains(prop.Name))
                {
                    var dp = DependencyPropertyDescriptor.FromProperty(prop);
                    if (dp != null)
                    {
                        var dpobj = dp.DependencyProperty;
                        var dpmeta = dpobj.DefaultMetadata;
                        var pi = type.GetProperty(dpobj.Name);
                        if (pi != null)
                        {
                            var val = pi.GetValue(obj);
                            var defaultValue = dpmeta.DefaultValue;
                            // A value is written only when it differs from the dependency
                            // property's default metadata. With a default of 0, NumDecimals 2 is
                            // written and NumDecimals 0 is left out. A null value counts as
                            // changed only if the default is not null.
                            var changed = val != null ? !val.Equals(defaultValue) : defaultValue != val;
                            writer.WriteAttributeIf(changed, dpobj.Name, val);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hook for child elements, called by Save after all attributes; the base writes none.
        /// </summary>
        protected virtual void WriteChildren(XmlWriter writer)
        {
        }
    }
}
