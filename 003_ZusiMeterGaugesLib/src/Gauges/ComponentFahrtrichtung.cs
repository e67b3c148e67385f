/*
 * Shows the travel direction and which driver's cab is occupied, as three boolean dependency
 * properties that a style can bind to. Values arrive through SetFtdValue. It maps the
 * Fahrtrichtung ID to M and the Fuehrerstand_vorn and Fuehrerstand_hinten IDs to V and Z.
 * GetAdditionalIDs names the two cab IDs alongside the main FtdID. The static constructor
 * registers all four properties before any instance exists and points the default style key at
 * this type.
 */
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using FahrpultLib;

    [DisplayName("Baugruppe Fahrtrichtung")]
    public class ComponentFahrtrichtung : ComponentControl
    {
#region Template
        static ComponentFahrtrichtung()
        {
            // The default ZFtdID.Fahrtrichtung is the ID whose events SetFtdValue turns into M.
            FtdIDProperty = DependencyProperty.Register("FtdID", typeof(ZFtdID), typeof(ComponentFahrtrichtung),
                new PropertyMetadata(ZFtdID.Fahrtrichtung));
            MProperty = DependencyProperty.Register("M", typeof(bool), typeof(ComponentFahrtrichtung),
                new PropertyMetadata(false));
            VProperty = DependencyProperty.Register("V", typeof(bool), typeof(ComponentFahrtrichtung),
                new PropertyMetadata(false));
            ZProperty = DependencyProperty.Register("Z", typeof(bool), typeof(ComponentFahrtrichtung),
                new PropertyMetadata(false));

            // Makes the control use a default style keyed by its own type rather than the base
            // class style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ComponentFahrtrichtung),
                new FrameworkPropertyMetadata(typeof (ComponentFahrtrichtung)));
        }
#endregion

        public static DependencyProperty FtdIDProperty;

#region Properties
        [Category("Component")]
        public override ZFtdID FtdID
        {
            get { return (ZFtdID) GetValue(FtdIDProperty); }
            set { SetValue(FtdIDProperty, value); }
        }

        public static DependencyProperty MProperty;

        [Category("Component")]
        public bool M
        {
            get { return (bool) GetValue(MProperty); }
            set { SetValue(MProperty, value); }
        }

        public static DependencyProperty VProperty;

        [Category("Component")]
        public bool V
        {
            get { return (bool) GetValue(VProperty); }
            set { SetValue(VProperty, value); }
        }

        public static DependencyProperty ZProperty;

        [Category("Component")]
        public bool Z
        {
            get { return (bool) GetValue(ZProperty); }
            set { SetValue(ZProperty, value); }
        }
#endregion

        /// <summary>
        /// Returns a new two-element array on each call; the main FtdID is not repeated in it.
        /// </summary>
        public override IEnumerable<ZFtdID> GetAdditionalIDs()
        {
            return new[]
            {
                ZFtdID.Fuehrerstand_vorn, ZFtdID.Fuehrerstand_hinten
            };
        }

        /// <summary>
        /// The switch compares against fixed IDs, not against the FtdID property, so changing FtdID
        /// does not change which event feeds M. Any other ID falls through with no effect.
        /// </summary>
        public override void SetFtdValue(DriverCabEventArgs e)
        {
            switch (e.ID)
            {
                case ZFtdID.Fahrtrichtung:
                {
                    // Each case converts the event payload with ToValue<bool> and overwrites the
                    // flag, so the latest event for an ID wins.
                    M = e.ToValue<bool>();
                    break;
                }
                case ZFtdID.Fuehrerstand_vorn:
                {
                    V = e.ToValue<bool>();
                    break;
                }
                case ZFtdID.Fuehrerstand_hinten:
                {
                    Z = e.ToValue<bool>();
                    break;
                }
            }
        }
    }
}
