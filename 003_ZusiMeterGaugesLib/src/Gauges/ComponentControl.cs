using FahrpultLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZusiMeterGaugesLib.Interfaces;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Base class for component controls driven by driver cab values.
    /// </summary>
    public abstract class ComponentControl : Control, IGauge, IGaugeControl
    {
        /// <summary>
        /// The event that will be fired when we require a onetime values update.
        /// </summary>
        public static readonly RoutedEvent RegisterGaugeEvent =
            EventManager.RegisterRoutedEvent("RegisterGauge",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComponentControl));

        /// <summary>
        /// Raised through OnDirty; having no subscribers is allowed.
        /// </summary>
        public event EventHandler Dirty;

        /// <summary>
        /// This establishes a python-like self. It is not required to call "Device.SetFtdValue ()",
        /// just do "SetFtdValue ()". Device just comes in handy on the high-level area.
        /// </summary>
        public IGauge Device { get { return this; } }

        public abstract FahrpultLib.ZFtdID FtdID { get; set; }

        public string GaugeName
        {
            get
            {
                return GetGaugeName();
            }
        }

        /// <summary>
        /// Callback for Driver Cab values.
        /// </summary>
        /// <param name="e">Event data for ftdValue.</param>
        public abstract void SetFtdValue(FahrpultLib.DriverCabEventArgs e);

        public ComponentControl()
        {
            // Loaded can fire again when the control re-enters the visual tree, so DidLoad and the
            // registration event may run more than once.
            this.Loaded += (s, e) =>
            {
                DidLoad();
            };
        }

        /// <summary>
        /// Triggers loading to continue, when all pre-setup has been finished.
        /// Pre-setup only involves the hardware device, not the software logic.
        /// </summary>
        public virtual void DidLoad()
        {
            ZusiMeterGaugesLib.GaugeTemplates.GaugeTemplateBase.GetGaugeTemplate(this)?.ApplyTemplate(this);
            // Bubbles up from this control so an ancestor can register it for value updates.
            // Overrides of DidLoad call the base to keep this.
            this.RaiseEvent(new RoutedEventArgs(RegisterGaugeEvent, this));
        }

        /// <summary>
        /// Fetches all additional IDs.
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<FahrpultLib.ZFtdID> GetAdditionalIDs()
        {
            // The base class reports no extra IDs; subclasses that use them override this.
            return new ZFtdID[0];
        }

        /// <summary>
        /// Fetch all the progIDs that the device is going to use.
        /// This is _after_ the main program has processed the directory
        /// structure and the configuration. There are no progIDs
        /// for devices, only for gauges.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<FahrpultLib.ZProgID> GetProgIDs()
        {
            // Not virtual, so every component reports no prog IDs.
            return new ZProgID[0];
        }

        /// <summary>
        /// Set the maximum displayed value (for analog measuring devices).
        /// Does nothing for digital gauges.
        /// </summary>
        /// <param name="value"></param>
        public virtual void OnSelectedMaximumChanged(uint value)
        {
        }

        /// <summary>
        /// Callback for prog values.
        /// </summary>
        /// <param name="e">Event data for progValue.</param>
        public void SetProgValue(FahrpultLib.ProgramDataEventArgs e)
        {
        }

        protected virtual string GetGaugeName()
        {
            System.ComponentModel.DisplayNameAttribute dn;
            // Uses the DisplayName attribute, including one inherited from a base class, and
            // otherwise the type name.
            if ((dn = this.GetType().GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), true).FirstOrDefault() as System.ComponentModel.DisplayNameAttribute) != null)
                return dn.DisplayName;
            else
                return this.GetType().Name;
        }

        protected void OnDirty()
        {
            Dirty?.Invoke(this, EventArgs.Empty);
        }
    }
}
