/*
 * A horizontal multi-position switch control. It draws the strings in Labels evenly across its
 * width, and RecalcNotches turns the current width and label count into one x offset per label,
 * stored in Notches. SelectedNotch picks one of those offsets. Any change to SelectedNotch,
 * Notches, Labels or the size ends in OnSelectedNotchChanged, which copies the chosen offset into
 * NotchPos and raises SelectedNotchChanged. A left click moves the selection down one notch and a
 * right click moves it up one, without wrapping at either end.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using ZusiMeterGaugesLib.Utils;

namespace ZusiMeterGaugesLib.Gauges
{
    public class SlideSwitch : Control
    {
        /// <summary>
        /// AffectsRender makes a change here redraw the labels, either at the top edge or at half
        /// the height.
        /// </summary>
        public static readonly DependencyProperty LabelPlacementProperty = DependencyProperty.Register("LabelPlacement", typeof(LabelPlacement), typeof(SlideSwitch),
            new FrameworkPropertyMetadata(LabelPlacement.Top, FrameworkPropertyMetadataOptions.AffectsRender));

        [Category("Switch")]
        public LabelPlacement LabelPlacement
        {
            get { return (LabelPlacement)GetValue(LabelPlacementProperty); }
            set { SetValue(LabelPlacementProperty, value); }
        }

        public static readonly DependencyProperty LabelsProperty = DependencyProperty.Register("Labels", typeof(ObservableCollection<string>), typeof(SlideSwitch),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        [Category("Switch")]
        public ObservableCollection<string> Labels
        {
            get { return (ObservableCollection<string>)GetValue(LabelsProperty); }
            set { SetValue(LabelsProperty, value); }
        }

        /// <summary>
        /// Holds the offset of the selected notch and is written only by OnSelectedNotchChanged. It
        /// is hidden from the property grid and registered without AffectsRender, so setting it
        /// does not by itself redraw this control.
        /// </summary>
        public static readonly DependencyProperty NotchPosProperty = DependencyProperty.Register("NotchPos", typeof(double), typeof(SlideSwitch),
            new PropertyMetadata(0.0));
        [Browsable(false)]
        public double NotchPos
        {
            get { return (double)GetValue(NotchPosProperty); }
            set { SetValue(NotchPosProperty, value); }
        }

        public static readonly DependencyProperty NotchesProperty = DependencyProperty.Register("Notches", typeof(ObservableCollection<double>), typeof(SlideSwitch),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        [Category("Switch")]
        public ObservableCollection<double> Notches
        {
            get { return (ObservableCollection<double>)GetValue(NotchesProperty); }
            set { SetValue(NotchesProperty, value); }
        }

        /// <summary>
        /// An index into Notches. WPF runs the callback only when the stored value actually
        /// changes, so setting the same index again raises no event.
        /// </summary>
        public static readonly DependencyProperty SelectedNotchProperty = DependencyProperty.Register("SelectedNotch", typeof(uint), typeof(SlideSwitch),
            new FrameworkPropertyMetadata((uint)0, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnSelectedNotchChanged)));

        [Category("Switch")]
        public uint SelectedNotch
        {
            get { return (uint)GetValue(SelectedNotchProperty); }
            set { SetValue(SelectedNotchProperty, value); }
        }

        public event SelectedNotchEventHandler SelectedNotchChanged;

        static SlideSwitch()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlideSwitch), new FrameworkPropertyMetadata(typeof(SlideSwitch)));
        }

        public SlideSwitch()
        {
            // Each instance gets its own collections, with the handlers attached here. These
            // handlers keep Notches and NotchPos in step with Labels.
            var notches = new ObservableCollection<double>();
            notches.CollectionChanged += Notches_CollectionChanged;
            this.SetValue(NotchesProperty, notches);

            var labels = new ObservableCollection<string>();
            labels.CollectionChanged += Labels_CollectionChanged;
            this.SetValue(LabelsProperty, labels);

            this.MouseLeftButtonDown += SlideSwitch_MouseLeftButtonDown;
            this.MouseRightButtonDown += SlideSwitch_MouseRightButtonDown;
            // Notch offsets depend on the width, so every resize rebuilds them.
            this.SizeChanged += (s, e) => RecalcNotches();
        }

        private void Labels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RecalcNotches();
        }

        private void Notches_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any edit to Notches, including each Clear and Add made by RecalcNotches, recomputes
            // NotchPos for the current index and raises SelectedNotchChanged again.
            OnSelectedNotchChanged(SelectedNotch);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // When there are no labels, nothing is drawn. A null Labels also returns here.
            if (Labels == null || Labels.Count == 0)
                return;

            var t = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            // Label centres are spread evenly from x = 12 to x = ActualWidth - 10, and Math.Max
            // keeps a single label from dividing by zero. For example, width 202 with three labels
            // gives a spacing of 90 and centres at 12, 102 and 192, each 12 past the notches at 0,
            // 90 and 180.
            var spacing = (ActualWidth - 22) / Math.Max(1, Labels.Count - 1);
            var y = (LabelPlacement == LabelPlacement.Top) ? 0.0 : ActualHeight * 0.5;
            var x = 12.0;

            for (var i = 0; i < Labels.Count; i++)
            {
                var formattedText = new FormattedText(Labels[i], CultureInfo.CurrentCulture, FlowDirection.LeftToRight, t, FontSize, Foreground);
                // Subtracting half the text width centres each label on x, and rounding puts it at
                // a whole-unit position.
                dc.DrawText(formattedText, new Point(Math.Round(x - formattedText.Width * 0.5), y));

                x += spacing;
            }
        }

        private static void OnSelectedNotchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SlideSwitch).OnSelectedNotchChanged((uint)e.NewValue);
        }

        /// <summary>
        /// The index wraps with a modulo, so with three notches an index of 4 reads Notches[1].
        /// With no notches, NotchPos falls back to 0. The event is raised in every case and carries
        /// the index as an int.
        /// </summary>
        private void OnSelectedNotchChanged(uint value)
        {
            var pos = 0.0;

            if (Notches.Count > 0)
            {
                pos = Notches[(int)value % Notches.Count];
            }

            NotchPos = pos;
            SelectedNotchChanged?.Invoke(this, new SelectedNotchEventArgs((int)value));
        }

        private void SlideSwitch_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Steps the selection through the virtual hook, which a subclass may override. It then
            // calls AppHelper and marks the event handled so it does not bubble further.
            RightButtonDown();

            AppHelper.BringZusiToFront();
            e.Handled = true;
        }

        protected virtual void RightButtonDown()
        {
            if (Notches.Count > 0)
            {
                // Moves one notch up and stops at the last one: with three notches, index 2 stays
                // at 2.
                var notch = (int)SelectedNotch + 1;

                if (notch < Notches.Count)
                    SelectedNotch = (uint)notch;
            }
        }

        private void SlideSwitch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Steps the selection down through the overridable hook, then calls AppHelper and
            // marks the event handled, as the right-button handler does.
            LeftButtonDown();

            AppHelper.BringZusiToFront();
            e.Handled = true;
        }
        protected virtual void LeftButtonDown()
        {
            if (Notches.Count > 0)
            {
                // Moves one notch down and stops at 0. Computing in int keeps 0 - 1 from wrapping
                // to a large uint.
                var notch = (int)SelectedNotch - 1;

                if (notch >= 0)
                    SelectedNotch = (uint)notch;
            }
        }

        private void RecalcNotches()
        {
            // Starting from an empty list keeps an old layout from mixing with the new one. Each
            // Clear and Add below also fires Notches_CollectionChanged.
            Notches.Clear();

            var w = ActualWidth - 2;
            // A control whose ActualWidth is 2 or less, or one with no labels, ends up with no
            // notches and therefore a NotchPos of 0.
            if (w > 0.0 && Labels.Count > 0)
            {
                var count = Labels.Count;
                // The first count - 1 notches sit at i * (w - 20) / (count - 1), under the labels
                // that OnRender spaces the same way, and the last one sits at w - 20. Example:
                // width 202 with three labels gives w = 200 and notches at 0, 90 and 180.
                for (var i = 0; i < count - 1; i++)
                    Notches.Add(i * (w - 20.0) / (count - 1));

                // The last notch is added outside the loop, so a single label still yields one
                // notch, at w - 20.
                Notches.Add(w - 20.0);
            }

            // Applies the selected index to the new layout, even when no notch was added.
            OnSelectedNotchChanged(SelectedNotch);
        }
    }
}
