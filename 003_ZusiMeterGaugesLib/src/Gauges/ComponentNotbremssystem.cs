/*
 * Shows the emergency brake system state by keeping one Notbremssystem instance as DataContext and
 * merging each matching incoming value into it. Only events whose ID equals FtdID and whose value
 * is a Notbremssystem are merged; others are ignored.
 */
using System.Windows;

namespace ZusiMeterGaugesLib.Gauges
{
    using System.ComponentModel;
    using FahrpultLib;

    [DisplayName("Baugruppe Notbremssystem")]
    public class ComponentNotbremssystem : ComponentControl
    {
        public static DependencyProperty FtdIDProperty;

#region Template
        static ComponentNotbremssystem()
        {
            FtdIDProperty = DependencyProperty.Register("FtdID", typeof(ZFtdID), typeof(ComponentNotbremssystem),
                new PropertyMetadata(ZFtdID.Notbremssystem_Ventil));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComponentNotbremssystem),
                new FrameworkPropertyMetadata(typeof(ComponentNotbremssystem)));
        }

        public ComponentNotbremssystem()
        {
            // The field initializer has already run, so DataContext gets the instance that later
            // merges update in place.
            DataContext = _notbremsSystem;
        }
#endregion

        private readonly Notbremssystem _notbremsSystem = new Notbremssystem();

#region Properties
        [Category("Component")]
        public override ZFtdID FtdID
        {
            get { return (ZFtdID)GetValue(FtdIDProperty); }
            // Assignments through this property are ignored; the getter reads the dependency
            // property, whose default is Notbremssystem_Ventil.
            set { /*DUMMY*/ }
        }
#endregion

        public override void SetFtdValue(DriverCabEventArgs e)
        {
            if (e.ID == FtdID)
            {
                var v = e.Value as Notbremssystem;
                if (v != null)
                {
                    _notbremsSystem.Merge(v);
                }
            }
        }
    }
}
