/*
 * Shows Sifa state by binding the template to a single Sifa instance and merging each incoming
 * Sifa value with the matching ID into it, so bindings keep pointing at the same object.
 */
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    using System.ComponentModel;
    using FahrpultLib;

    [DisplayName("Baugruppe Sifa")]
    public class ComponentSifa : ComponentControl
    {
#region Template
        static ComponentSifa()
        {
            FtdIDProperty = DependencyProperty.Register("FtdID", typeof(ZFtdID), typeof(ComponentSifa),
                new PropertyMetadata(ZFtdID.Sifa));

            DefaultStyleKeyProperty.OverrideMetadata(typeof (ComponentSifa),
                new FrameworkPropertyMetadata(typeof (ComponentSifa)));
        }

        public ComponentSifa()
        {
            DataContext = _sifa;
        }
#endregion

        public static DependencyProperty FtdIDProperty;

        /// <summary>
        /// Created once per control; SetFtdValue never replaces it, it only merges into it.
        /// </summary>
        private readonly Sifa _sifa = new Sifa();

#region Properties
        [Category("Component")]
        public override ZFtdID FtdID
        {
            get { return (ZFtdID) GetValue(FtdIDProperty); }
            set { SetValue(FtdIDProperty, value); }
        }
#endregion

        public override void SetFtdValue(DriverCabEventArgs e)
        {
            // FtdID can be changed, so the filter follows the current property value.
            if (e.ID == FtdID)
            {
                // A failed cast leaves v null, so payloads of another type are skipped.
                var v = e.Value as Sifa;
                if (v != null)
                {
                    _sifa.Merge(v);
                }
            }
        }
    }
}
