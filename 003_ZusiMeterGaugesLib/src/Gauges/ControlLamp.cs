using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using FahrpultLib;
using ZusiMeterGaugesLib.GaugeTemplates;
using ZusiMeterGaugesLib.Interfaces;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Indicator lamp with a caption (Content) that is lit while its FtdID reports a nonzero
    /// value. A linked DependentLamp shows the opposite state, so the two flash alternately.
    /// </summary>
    public class ControlLamp : ContentControl, IGauge, IGaugeControl
    {
        private ControlLamp _dependentLamp;

        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(ControlLampColor), typeof(ControlLamp), new PropertyMetadata(ControlLampColor.White));

        public static readonly DependencyProperty FtdIDProperty =
            DependencyProperty.Register("FtdID", typeof(ZFtdID), typeof(ControlLamp), new PropertyMetadata(ZFtdID.Unknown));

        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(bool), typeof(ControlLamp), new PropertyMetadata(false, OnStatusChanged));

        public static readonly DependencyProperty StatusMelderFtdIDProperty =
            DependencyProperty.Register("StatusMelderFtdID", typeof(ZFtdID), typeof(ControlLamp), new PropertyMetadata(ZFtdID.Unknown));

        public static readonly DependencyProperty SteuerwagenIDProperty =
            DependencyProperty.Register("SteuerwagenID", typeof(ZFtdID), typeof(ControlLamp), new PropertyMetadata(ZFtdID.Unknown));

        static ControlLamp()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ControlLamp), new FrameworkPropertyMetadata(typeof(ControlLamp)));
        }

        public ControlLamp()
        {
            Loaded += (s, e) => DidLoad();
        }

        /// <summary>
        /// The lamp has no setting that changes after loading, so it never raises Dirty.
        /// </summary>
        public event EventHandler Dirty
        {
            add { }
            remove { }
        }

        [Category("Lamp")]
        public ControlLampColor Color
        {
            get { return (ControlLampColor)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// While set, the other lamp shows the opposite of Status. Setting null unlinks it; it then
        /// keeps its state until its own source changes it.
        /// </summary>
        public ControlLamp DependentLamp
        {
            get { return _dependentLamp; }
            set
            {
                _dependentLamp = value;
                UpdateDependentLamp();
            }
        }

        public IGauge Device
        {
            get { return this; }
        }

        [Category("Lamp")]
        public ZFtdID FtdID
        {
            get { return (ZFtdID)GetValue(FtdIDProperty); }
            set { SetValue(FtdIDProperty, value); }
        }

        public string GaugeName
        {
            get { return Content as string ?? GetType().Name; }
        }

        public bool Status
        {
            get { return (bool)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        /// <summary>
        /// Kept for the layout file, which stores it with the lamp.
        /// </summary>
        [Category("Lamp")]
        public ZFtdID StatusMelderFtdID
        {
            get { return (ZFtdID)GetValue(StatusMelderFtdIDProperty); }
            set { SetValue(StatusMelderFtdIDProperty, value); }
        }

        /// <summary>
        /// Kept for the layout file, which stores it with the lamp.
        /// </summary>
        [Category("Lamp")]
        public ZFtdID SteuerwagenID
        {
            get { return (ZFtdID)GetValue(SteuerwagenIDProperty); }
            set { SetValue(SteuerwagenIDProperty, value); }
        }

        /// <summary>
        /// Bubbles ComponentControl's registration event, as the gauges do.
        /// </summary>
        public void DidLoad()
        {
            GaugeTemplateBase.GetGaugeTemplate(this)?.ApplyTemplate(this);
            RaiseEvent(new RoutedEventArgs(ComponentControl.RegisterGaugeEvent, this));
        }

        public IEnumerable<ZFtdID> GetAdditionalIDs()
        {
            return new ZFtdID[0];
        }

        public IEnumerable<ZProgID> GetProgIDs()
        {
            return new ZProgID[0];
        }

        public void SetFtdValue(DriverCabEventArgs e)
        {
            if (e.ID == FtdID)
            {
                Status = e.ToValue<bool>();
            }
        }

        public void SetProgValue(ProgramDataEventArgs e)
        {
        }

        private static void OnStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ControlLamp).UpdateDependentLamp();
        }

        /// <summary>
        /// SetCurrentValue keeps a binding on the other lamp's Status in place.
        /// </summary>
        private void UpdateDependentLamp()
        {
            _dependentLamp?.SetCurrentValue(StatusProperty, !Status);
        }
    }
}
