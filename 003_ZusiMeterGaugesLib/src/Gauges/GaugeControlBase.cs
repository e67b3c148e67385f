/*
 * Base user control for gauges that finds a child named "device" implementing IGauge, applies the
 * gauge template to itself and to that device, and keeps it in Device. The variant and Steuerwagen
 * settings are dependency properties. Changing either one raises Dirty and passes a packed state
 * word to the overridable UpdateDevice. Both OnApplyTemplate and the Loaded handler DidLoad set
 * Device, so whichever runs last decides its value. GaugeName prefers the device's DisplayName
 * attribute and falls back to this control's type name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZusiMeterGaugesLib.GaugeTemplates;
using ZusiMeterGaugesLib.Interfaces;

using SolnetroLib.Utilities;

namespace ZusiMeterGaugesLib.Gauges
{
    public class GaugeControlBase : UserControl, IGaugeControl
    {
        #region DependencyProperties
        /// <summary>
        /// The callback runs only when the value actually changes. The default 0 therefore leaves
        /// HasVariants at its own default of false, and any nonzero count sets it true.
        /// </summary>
        public static readonly DependencyProperty CountVariantsProperty = DependencyProperty.Register("CountVariants", typeof(uint), typeof(GaugeControlBase), new PropertyMetadata((uint)0, delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GaugeControlBase).HasVariants = (uint)e.NewValue != 0;
        }));

        public static readonly DependencyProperty HasSteuerwagenButtonProperty = DependencyProperty.Register("HasSteuerwagenButton", typeof(bool), typeof(GaugeControlBase), new PropertyMetadata(true));

        /// <summary>
        /// Only the private HasVariants setter can write through this key, and only the
        /// CountVariants callback calls that setter.
        /// </summary>
        private static readonly DependencyPropertyKey _keyHasVariants = DependencyProperty.RegisterReadOnly("HasVariants", typeof(bool), typeof(GaugeControlBase), new PropertyMetadata(false));
        public static readonly DependencyProperty HasVariantsProperty = _keyHasVariants.DependencyProperty;

        public static readonly DependencyProperty IsSteuerwagenProperty = DependencyProperty.Register("IsSteuerwagen", typeof(bool), typeof(GaugeControlBase), new PropertyMetadata(false, OnIsSteuerwagenChanged));

        public static readonly DependencyProperty SelectedVariantProperty = DependencyProperty.Register("SelectedVariant", typeof(uint), typeof(GaugeControlBase), new PropertyMetadata(0u, OnSelectedVariantChanged));
        #endregion

        /// <summary>
        /// Raised through OnDirty before UpdateDevice whenever the variant or the Steuerwagen flag
        /// changes. Derived gauges also raise it for their own settings.
        /// </summary>
        public event EventHandler Dirty;

        [Category("Instrument")]
        public uint CountVariants
        {
            get { return (uint)GetValue(CountVariantsProperty); }
            set { SetValue(CountVariantsProperty, value); }
        }

        [Category("Instrument")]
        public bool HasSteuerwagenButton
        {
            get { return (bool)GetValue(HasSteuerwagenButtonProperty); }
            set { SetValue(HasSteuerwagenButtonProperty, value); }
        }

        public bool HasVariants
        {
            get { return (bool)GetValue(HasVariantsProperty); }
            private set { SetValue(_keyHasVariants, value); }
        }

        [Category("Instrument")]
        public bool IsSteuerwagen
        {
            get { return (bool)GetValue(IsSteuerwagenProperty); }
            set { SetValue(IsSteuerwagenProperty, value); }
        }

        [Category("Instrument")]
        public uint SelectedVariant
        {
            get { return (uint)GetValue(SelectedVariantProperty); }
            set { SetValue(SelectedVariantProperty, value); }
        }

        /// <summary>
        /// May be null, either when no matching child exists or when the child does not implement
        /// IGauge.
        /// </summary>
        public IGauge Device { get; private set; }

        public string GaugeName
        {
            get { return GetGaugeName(); }
        }

        public GaugeControlBase()
        {
            // WPF can raise Loaded again when the control re-enters the visual tree, and DidLoad
            // then repeats its whole lookup.
            Loaded += (s, e) =>
            {
                DidLoad();
            };
        }

        /// <summary>
        /// Runs on Loaded. Device is overwritten even when no "device" child is found, so it can
        /// become null here. Then the current variant is applied once, packed as the change
        /// callbacks pack it, since they do not run for the default variant 0.
        /// </summary>
        protected virtual void DidLoad()
        {
            var template = GaugeTemplateBase.GetGaugeTemplate(this);
            if (template != null)
            {
                template.ApplyTemplate(this);
            }
            var device = this.FindNamedChild("device") as IGauge;
            if (device != null && template != null)
            {
                template.ApplyTemplate(device);
            }
            Device = device;
            UpdateDevice((SelectedVariant << 1) | (IsSteuerwagen ? 1u : 0));
        }

        /// <summary>
        /// Searches the control template by name, while DidLoad searches the children. A null
        /// Template clears Device to null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            IGauge device = null;
            base.OnApplyTemplate();
            if (Template != null)
            {
                var template = GaugeTemplateBase.GetGaugeTemplate(this);
                if (template != null)
                {
                    template.ApplyTemplate(this);
                }
                device = Template.FindName("device", this) as IGauge;
                if (device != null && template != null)
                {
                    template.ApplyTemplate(device);
                }
            }
            Device = device;
        }
        protected virtual string GetGaugeName()
        {
            if (Device != null)
            {
                // Inherited attributes count as well, and only the first DisplayName attribute
                // found is used.
                var da = Device.GetType().GetCustomAttributes(typeof(DisplayNameAttribute), true).FirstOrDefault() as DisplayNameAttribute;
                if (da != null)
                {
                    return da.DisplayName;
                }
            }
            return GetType().Name;
        }

        protected void OnDirty()
        {
            // Guards against raising the event when no handler is attached.
            if (Dirty != null)
            {
                Dirty(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Empty hook. Bit 0 holds the Steuerwagen flag and the higher bits hold SelectedVariant.
        /// </summary>
        protected virtual void UpdateDevice(uint value)
        {
        }

        private static void OnIsSteuerwagenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GaugeControlBase).OnIsSteuerwagenChanged((bool)e.NewValue);
        }

        private void OnIsSteuerwagenChanged(bool value)
        {
            // WPF has already stored the new value when this callback runs, so Dirty handlers read
            // the updated property.
            OnDirty();
            UpdateDevice((SelectedVariant << 1) | (value ? 1u : 0));
        }

        private static void OnSelectedVariantChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GaugeControlBase).OnSelectedVariantChanged((uint)e.NewValue);
        }

        private void OnSelectedVariantChanged(uint value)
        {
            OnDirty();
            // Example: variant 2 with IsSteuerwagen false gives 4, and with it true gives 5. The
            // shift is unchecked, so the top bit of a variant of 2^31 or more is dropped.
            UpdateDevice((value << 1) | (IsSteuerwagen ? 1u : 0));
        }
    }
}
