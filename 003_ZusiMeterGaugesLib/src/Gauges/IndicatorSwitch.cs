/*
 * Clickable switch that steps an IndicatorType value. A left click moves it one step down toward
 * Off and a right click one step up toward AFBTargetSpeed, stopping at either end. Each change
 * sets HandlePos to 19 px per enum step. Class handlers receive clicks even when they are already
 * handled; after each click they call AppHelper.BringZusiToFront and mark the event handled.
 */
using System.Windows.Controls;
using System.Windows;
using ZusiMeterGaugesLib.Utils;
using System.Windows.Input;

namespace ZusiMeterGaugesLib.Gauges
{
    public class IndicatorSwitch : Control
    {
        public static readonly DependencyProperty HandlePosProperty;

        public static readonly DependencyProperty IndicatorProperty;

        public static readonly DependencyProperty OrientationProperty;

        public double HandlePos
        {
            get { return (double)GetValue(HandlePosProperty); }
            set { SetValue(HandlePosProperty, value); }
        }

        public IndicatorType Indicator
        {
            get { return (IndicatorType)GetValue(IndicatorProperty); }
            set { SetValue(IndicatorProperty, value); }
        }

        [System.ComponentModel.Category("Darstellung")]
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        static IndicatorSwitch()
        {
            HandlePosProperty = DependencyProperty.Register("HandlePos", typeof(double), typeof(IndicatorSwitch), new PropertyMetadata(0d));

            IndicatorProperty = DependencyProperty.Register("Indicator", typeof(IndicatorType), typeof(IndicatorSwitch), new PropertyMetadata(IndicatorType.Off, OnIndicatorChanged));

            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(IndicatorSwitch), new PropertyMetadata(Orientation.Horizontal));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(IndicatorSwitch), new FrameworkPropertyMetadata(typeof(IndicatorSwitch)));
            // The final true (handledEventsToo) delivers clicks even after another element has
            // marked them handled.
            EventManager.RegisterClassHandler(typeof(IndicatorSwitch), Control.MouseLeftButtonDownEvent, new MouseButtonEventHandler(MouseLeftButtonDownEventHandler), true);
            EventManager.RegisterClassHandler(typeof(IndicatorSwitch), Control.MouseRightButtonDownEvent, new MouseButtonEventHandler(MouseRightButtonDownEventHandler), true);
        }

        private static void OnIndicatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as IndicatorSwitch).OnIndicatorChanged((IndicatorType)e.NewValue);
        }

        private void OnIndicatorChanged(IndicatorType value)
        {
            // Example: an indicator whose numeric value is 2 puts the handle at 38.
            HandlePos = (int)value * 19;
        }

        private static void MouseLeftButtonDownEventHandler(object sender, MouseButtonEventArgs e)
        {
            (sender as IndicatorSwitch).LeftClick();
            AppHelper.BringZusiToFront();
            e.Handled = true;
        }

        private static void MouseRightButtonDownEventHandler(object sender, MouseButtonEventArgs e)
        {
            (sender as IndicatorSwitch).RightClick();
            AppHelper.BringZusiToFront();
            e.Handled = true;
        }

        private void LeftClick()
        {
            // Steps of one assume the enum values from Off to AFBTargetSpeed are contiguous.
            if (Indicator > IndicatorType.Off)
            {
                Indicator--;
            }
        }

        private void RightClick()
        {
            if (Indicator < IndicatorType.AFBTargetSpeed)
            {
                Indicator++;
            }
        }
    }
}
