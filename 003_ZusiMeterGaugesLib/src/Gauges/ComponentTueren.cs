/*
 * Shows door state by binding the template to one Tueren instance that merges each matching
 * incoming value. A TextColor brush property is exposed for the template. After the normal
 * template is applied, a gauge template attached to the control, if there is one, may apply its
 * own changes.
 */
using System.Windows;
using System.Windows.Media;
using ZusiMeterGaugesLib.GaugeTemplates;

namespace ZusiMeterGaugesLib.Gauges
{
    using System.ComponentModel;
    using FahrpultLib;

    [DisplayName("Baugruppe Türen")]
    public class ComponentTueren : ComponentControl
    {
        public static DependencyProperty FtdIDProperty;
        public static DependencyProperty TextColorProperty;

        static ComponentTueren()
        {
            FtdIDProperty = DependencyProperty.Register("FtdID", typeof(ZFtdID), typeof(ComponentTueren),
                new PropertyMetadata(ZFtdID.Tueren));
            // The null default means no brush is set until a style or a user assigns one.
            TextColorProperty = DependencyProperty.Register("TextColor", typeof(Brush), typeof(ComponentTueren),
                new PropertyMetadata(null));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComponentTueren),
                new FrameworkPropertyMetadata(typeof(ComponentTueren)));
        }

        private readonly Tueren _tueren = new Tueren();

        #region Properties

        [Category("Component")]
        public override ZFtdID FtdID
        {
            get { return (ZFtdID)GetValue(FtdIDProperty); }
            // Assignments are ignored; the value comes from the dependency property, whose default
            // is Tueren.
            set { /*DUMMY*/ }
        }

        [Category("Component")]
        public Brush TextColor
        {
            get { return (Brush) GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        #endregion

        public ComponentTueren()
        {
            // The instance is bound once here and later only merged into, so bindings stay on the
            // same object.
            DataContext = _tueren;
        }

        public override void SetFtdValue(DriverCabEventArgs e)
        {
            if (e.ID == FtdID)
            {
                Tueren v;
                // The assignment inside the condition casts once; values that are not Tueren are
                // skipped.
                if ((v = e.Value as Tueren) != null)
                {
                    _tueren.Merge(v);
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The null-conditional call does nothing when no gauge template is attached to this
            // control.
            GaugeTemplateBase.GetGaugeTemplate(this)?.ApplyTemplate(this);
        }

        protected override string GetGaugeName()
        {
            // Returns the same text as the DisplayName attribute.
            return "Baugruppe Türen";
        }
    }
}
