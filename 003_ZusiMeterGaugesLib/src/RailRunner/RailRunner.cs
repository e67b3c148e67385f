using System;
using System.Windows;
using System.Windows.Controls;
using ZusiMeterGaugesLib.GaugeTemplates;
using ZusiMeterGaugesLib.Interfaces;

namespace ZusiMeterGaugesLib.RailRunner
{
    /// <summary>
    /// The control of an "Operator" layout element. Its Volume is the setting the operator
    /// template applies and saves; it has no gauge device.
    /// </summary>
    public class RailRunner : Control, IGaugeControl
    {
        /// <summary>
        /// 0.5 is the default, which the operator template leaves out when saving.
        /// </summary>
        public static readonly DependencyProperty VolumeProperty =
            DependencyProperty.Register("Volume", typeof(double), typeof(RailRunner),
            new PropertyMetadata(0.5, (d, e) => (d as RailRunner).OnDirty()));

        /// <summary>
        /// Raised when Volume changes, so the layout needs saving.
        /// </summary>
        public event EventHandler Dirty;

        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }

        /// <summary>
        /// Always null: the control shows no gauge.
        /// </summary>
        public IGauge Device
        {
            get { return null; }
        }

        public string GaugeName
        {
            get { return "RailRunner"; }
        }

        static RailRunner()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RailRunner), new FrameworkPropertyMetadata(typeof(RailRunner)));
        }

        public RailRunner()
        {
            // The attached template sets Volume once the control is in the tree.
            Loaded += (s, e) => GaugeTemplateBase.GetGaugeTemplate(this)?.ApplyTemplate(this);
        }

        protected void OnDirty()
        {
            Dirty?.Invoke(this, EventArgs.Empty);
        }
    }
}
