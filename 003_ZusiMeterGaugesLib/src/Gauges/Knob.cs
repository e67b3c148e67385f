/*
 * A rotary selector control that places its label strings evenly around a circle, keeps one
 * selected position, and lets mouse clicks step that selection past locked positions. Editing
 * Labels rebuilds Notches as evenly spaced angles. Edits to Notches, lock changes and
 * SelectedNotch changes all end in OnSelectedNotchChanged, which turns the selected index into an
 * angle in NotchPos, sets Backlit from LitNotches and raises SelectedNotchChanged. Clicks go
 * through TurnKnobLeft or TurnKnobRight, which set _direction before changing SelectedNotch so the
 * angle can keep moving the same way across the 0/360 seam. Render draws every label in a brush
 * chosen by its locked or selected state.
 */
using SolnetroLib;
using SolnetroLib.Utilities;
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZusiMeterGaugesLib.Controls;
using ZusiMeterGaugesLib.Utils;

namespace ZusiMeterGaugesLib.Gauges
{
    public class Knob : RerenderableControl
    {
        /// <summary>
        /// Holds +1 after a right turn, -1 after a left turn and 0 otherwise; it is set just before
        /// SelectedNotch changes and reset to 0 once OnSelectedNotchChanged has used it to unwrap
        /// the angle.
        /// </summary>
        int _direction;

        /// <summary>
        /// Raised at the end of every OnSelectedNotchChanged run with the raw index, not reduced by
        /// the notch count. It also fires on label and notch edits when the index itself has not
        /// changed.
        /// </summary>
        public event SelectedNotchEventHandler SelectedNotchChanged;

        /// <summary>
        /// Written by OnSelectedNotchChanged: true when the selected notch, taken modulo the notch
        /// count, is in LitNotches.
        /// </summary>
        public static readonly DependencyProperty BacklitProperty =
            DependencyProperty.Register("Backlit", typeof(bool), typeof(Knob), new PropertyMetadata(false));

        [Category("Knob")]
        public bool Backlit
        {
            get { return (bool)GetValue(BacklitProperty); }
            set { SetValue(BacklitProperty, value); }
        }

        /// <summary>
        /// When false, turning stops at the first or last notch instead of wrapping around to the
        /// other end.
        /// </summary>
        public static readonly DependencyProperty CanRoundAboutProperty =
            DependencyProperty.Register("CanRoundAbout", typeof(bool), typeof(Knob), new PropertyMetadata(true));

        [Category("Knob")]
        public bool CanRoundAbout
        {
            get { return (bool)GetValue(CanRoundAboutProperty); }
            set { SetValue(CanRoundAboutProperty, value); }
        }

        /// <summary>
        /// Checked only by the default click actions; when false, clicks do not turn the knob.
        /// </summary>
        public static readonly DependencyProperty IsInteractiveProperty =
            DependencyProperty.Register("IsInteractive", typeof(bool), typeof(Knob), new PropertyMetadata(true));
        [Category("Knob")]
        public bool IsInteractive
        {
            get { return (bool)GetValue(IsInteractiveProperty); }
            set { SetValue(IsInteractiveProperty, value); }
        }

        public static readonly DependencyProperty KnobSizeProperty =
            DependencyProperty.Register("KnobSize", typeof(double), typeof(Knob), new PropertyMetadata(40.0));

        [Category("Knob")]
        public double KnobSize
        {
            get { return (double)GetValue(KnobSizeProperty); }
            set { SetValue(KnobSizeProperty, value); }
        }
        
        /// <summary>
        /// Each label gets one notch. The property has no change callback, so only the collection
        /// created in the constructor rebuilds Notches when it is edited.
        /// </summary>
        public static readonly DependencyProperty LabelsProperty =
            DependencyProperty.Register("Labels", typeof(ObservableCollection<String>), typeof(Knob), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        [Category("Knob")]
        public ObservableCollection<String> Labels 
        {
             get { return (ObservableCollection<String>)GetValue(LabelsProperty); }
             set { SetValue(LabelsProperty, value); }
        }

        public static readonly DependencyProperty LitNotchesProperty =
            DependencyProperty.Register("LitNotches", typeof(ObservableCollection<uint>), typeof(Knob),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// _Collection_ der Drehmarkierungen, die angezeigt werden sollen.
        /// </summary>
        [Category("Knob")]
        public ObservableCollection<uint> LitNotches
        {
            get { return (ObservableCollection<uint>)GetValue(LitNotchesProperty); }
            set { SetValue(LitNotchesProperty, value); }
        }

        public static readonly DependencyProperty LockedLabelBrushProperty =
            DependencyProperty.Register("LockedLabelBrush", typeof(Brush), typeof(Knob),
                 new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush LockedLabelBrush
        {
            get { return (Brush)GetValue(LockedLabelBrushProperty); }
            set { SetValue(LockedLabelBrushProperty, value); }
        }

        public static readonly DependencyProperty LockedNotchesProperty =
            DependencyProperty.Register("LockedNotches", typeof(ObservableCollection<uint>), typeof(Knob),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnLockedNotchesChanged));

        /// <summary>
        /// Die _Menge_ der Marker, die "locked" werden sollen.
        /// </summary>
        [Category("Knob")]
        public ObservableCollection<uint> LockedNotches
        {
            get { return (ObservableCollection<uint>)GetValue(LockedNotchesProperty); }
            set { SetValue(LockedNotchesProperty, value); }
        }

        /// <summary>
        /// Angle in degrees of the selected notch. It is not kept within 0–360, because directional
        /// turns can push it above 360 or below 0.
        /// </summary>
        public static readonly DependencyProperty NotchPosProperty =
            DependencyProperty.Register("NotchPos", typeof(double), typeof(Knob), new PropertyMetadata(0.0));

        [Browsable(false)]
        public double NotchPos
        {
            get { return (double)GetValue(NotchPosProperty); }
            set { SetValue(NotchPosProperty, value); }
        }

        public static readonly DependencyProperty NotchesProperty =
            DependencyProperty.Register("Notches", typeof(ObservableCollection<double>), typeof(Knob),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Menge der Winkelpositionen
        /// </summary>
        [Category("Knob")]
        public ObservableCollection<double> Notches
        {
            get { return (ObservableCollection<double>)GetValue(NotchesProperty); }
            set { SetValue(NotchesProperty, value); }
        }

        public static readonly DependencyProperty SelectedLabelBrushProperty =
             DependencyProperty.Register("SelectedLabelBrush", typeof(Brush), typeof(Knob),
               new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush SelectedLabelBrush
        {
            get { return (Brush)GetValue(SelectedLabelBrushProperty); }
            set { SetValue(SelectedLabelBrushProperty, value); }
        }

        /// <summary>
        /// The index may exceed the notch count; angle, highlight and Backlit all use it modulo
        /// Notches.Count.
        /// </summary>
        public static readonly DependencyProperty SelectedNotchProperty =
            DependencyProperty.Register("SelectedNotch", typeof(uint), typeof(Knob),
                new FrameworkPropertyMetadata((uint)0, FrameworkPropertyMetadataOptions.AffectsRender, OnSelectedNotchChanged));

        /// <summary>
        /// Index des ausgewählten Markers
        /// </summary>
        [Category("Knob")]
        public uint SelectedNotch
        {
            get { return (uint)GetValue(SelectedNotchProperty); }
            set { SetValue(SelectedNotchProperty, value); }
        }

        static Knob()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Knob), new FrameworkPropertyMetadata(typeof(Knob)));
        }

        /// <summary>
        /// Every knob gets its own collections, and each handler is attached before the collection
        /// is stored, so edits from the start recompute positions, locks or the drawing. LitNotches
        /// edits only re-render; Backlit is recalculated on the next selection change.
        /// </summary>
        public Knob()
            :base()
        {
            ObservableCollection<double> notches = new ObservableCollection<double>();
            notches.CollectionChanged += Notches_CollectionChanged;
            SetValue(NotchesProperty, notches);

            ObservableCollection<string> labels = new ObservableCollection<string>();
            labels.CollectionChanged += Labels_CollectionChanged;
            SetValue(LabelsProperty, labels);

            ObservableCollection<uint> lockedNotches = new ObservableCollection<uint>();
            lockedNotches.CollectionChanged += LockedNotches_CollectionChanged;
            SetValue(LockedNotchesProperty, lockedNotches);
            
            ObservableCollection<uint> litNotches = new ObservableCollection<uint>();
            litNotches.CollectionChanged += (s, e) => Render();
            SetValue(LitNotchesProperty, litNotches);
            
            this.MouseLeftButtonDown += Knob_MouseLeftButtonDown;
            this.MouseRightButtonDown += Knob_MouseRightButtonDown;
        }

        /// <summary>
        /// Ändern sich die Labels, werden die Marker neu erstellt und gleichmäßig im Kreis angeordnet.
        /// Die Anzahl der Marker entspricht der Anzahl der Label.
        /// </summary>
        void Labels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Notches.Clear and every Add raise Notches_CollectionChanged, so
            // OnSelectedNotchChanged runs once per step. The explicit call at the end runs again
            // with the complete set, and also covers the case where Labels becomes empty.
            Notches.Clear();
            if (Labels.Count > 0)
            {
                int n = Labels.Count;

                for (int i = 0; i < n; i++)
                {
                    // Spacing starts at 0: with 4 labels the angles are 0, 90, 180 and 270
                    // degrees.
                    Notches.Add(i * 360d / n);
                }
            }
            OnSelectedNotchChanged(this.SelectedNotch);
        }

        /// <summary>
        /// Aktualisiert die Position des ausgewählten Markers.
        /// </summary>
        void Notches_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnSelectedNotchChanged(this.SelectedNotch);
        }

        /// <summary>
        /// Es wird geprüft, welche Nocken als "gelockt" markiert werden können.
        /// </summary>
        void LockedNotches_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // First drops locked indices that point past the last notch, for example index 5 when
            // there are 4 notches.
            foreach (var notch in LockedNotches.FindAll(ln => ln >= Notches.Count))
            {
                LockedNotches.Remove(notch);
            }
                        
            // Then, while the locked set is as large as the notch count, removes index 0 if
            // present and otherwise the last entry. Example: 3 notches with locks {1, 2, 0} lose 0
            // and keep {1, 2}, so notch 0 stays selectable.
            while (this.LockedNotches.Count > 0 && this.LockedNotches.Count >= this.Notches.Count)
            {
                if (this.LockedNotches.Contains((uint)0))
                {
                    this.LockedNotches.Remove((uint)0);
                }
                else
                {
                    this.LockedNotches.RemoveAt(this.LockedNotches.Count - 1);
                }
            }

            // If the current selection is now locked, it moves right to the next free notch. Only
            // if that leaves it unchanged does it try the left. Both calls pass the current index
            // as origin, so a full loop ends without a change.
            if (this.LockedNotches.Contains(this.SelectedNotch))
            {
                uint origin = this.SelectedNotch;
                this.TurnKnobRight(origin);
                if (origin == this.SelectedNotch)
                {
                    this.TurnKnobLeft(origin);
                }
            }

            this.Render();
        }

        /// <summary>
        /// Labels are placed on a circle centred on the control, with a radius of half the width
        /// minus 14; the height does not affect the radius.
        /// </summary>
        protected override void Render(DrawingContext dc)
        {
            if ((Labels != null) && (Labels.Count > 0))
            {
                // Typeface des Labels
                Typeface tf = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);

                // Mittelpunkt des Steuerelements (:= Mittelpunkt des Labelkreises)
                double mx = (this.ActualWidth * 0.5);
                double my = (this.ActualHeight * 0.5);

                // Radius des Knob-Colliders
                double r = mx - 14;
                // Labels[i] is read for each notch, so there must be at least as many labels as
                // notches. This holds when Notches is built from Labels.
                for (int i = 0; i < Notches.Count; i++)
                {
                    // Subtracting 90 measures angles clockwise from the top in screen coordinates.
                    // At angle 0 the result is cos 0 and sin -1, so that label sits straight above
                    // the centre; at 90 it sits to the right.
                    double angleInRad = Trigonometry.Radians(Notches[i] - 90);

                    double cos = Math.Cos(angleInRad);
                    double sin = Math.Sin(angleInRad);

                    // entweder locked oder selektiert
                    Brush brush = null;
                    // A locked notch's brush overrides the selected one. A notch that is neither,
                    // or whose brush property is null, uses Foreground.
                    if (i == (int)(SelectedNotch % Notches.Count))
                        brush = SelectedLabelBrush;
                    if (LockedNotches.Contains((uint)i))
                        brush = LockedLabelBrush;
                    if (brush is null)
                        brush = Foreground;

                    // Lokalisierung des MittelPunkts der Colliders (genauer: des Colliders nicht des Labels)
                    double x = mx + cos * r;
                    double y = my + sin * r;

                    // Einstellung des Labels
                    FormattedText txt = new FormattedText(Labels[i], CultureInfo.CurrentCulture, FlowDirection.LeftToRight, tf, this.FontSize, brush);

                    // Horizontaler Versatz des Labels abhängig von der Richtung
                    double halfWidth = txt.Width * 0.5;
                    // Moves the text outward by up to half its width. At the right (cos 1) the
                    // text's left edge sits on the point, at the left (cos -1) its right edge
                    // does, and at the top and bottom the text is centred.
                    double shiftX = halfWidth * cos;

                    // Korrigierung der Lage um das Label zu zentrieren.
                    double shiftY = 3.0 * sin;

                    dc.DrawText(txt, new Point(x - halfWidth + shiftX, y - txt.Height * 0.5 + shiftY));
                }
            }
        }

        /// <summary>
        /// Runs on every assignment of LockedNotches, including the one made in the constructor.
        /// </summary>
        private static void OnLockedNotchesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The replaced set no longer reaches this knob.
            if (e.OldValue is ObservableCollection<uint> old)
                old.CollectionChanged -= (d as Knob).LockedNotches_CollectionChanged;
            (d as Knob).OnLockedNotchesChanged((ObservableCollection<uint>)e.NewValue);
        }

        private void OnLockedNotchesChanged(ObservableCollection<uint> value)
        {
            // A replacement set gets the same lock check on later edits, but it is not checked
            // when it is assigned. Subscribed once, also for the set the constructor subscribed.
            value.CollectionChanged -= LockedNotches_CollectionChanged;
            value.CollectionChanged += LockedNotches_CollectionChanged;
        }

        private static void OnSelectedNotchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Knob).OnSelectedNotchChanged((uint)e.NewValue);
        }

        /// <summary>
        /// Trace with notches 0, 90, 180, 270 and NotchPos 270: a right turn to index 0 gives 0,
        /// which is below 270, so 360 is added and NotchPos becomes 360 instead of jumping back to
        /// 0. A left turn from NotchPos 0 to index 3 gives 270, which is above 0, so it becomes
        /// -90. Without a pending direction the raw notch angle is used, which brings NotchPos back
        /// into 0–360.
        /// </summary>
        private void OnSelectedNotchChanged(uint value)
        {
            double newPos = 0;
            if (Notches.Count > 0)
            {
                double curPos = this.NotchPos;
                int n = (int)value % Notches.Count;
                newPos = Notches[n];
                if (_direction != 0)
                {
                    if (_direction > 0)
                    {
                        while (newPos < curPos) 
                        {
                            newPos += 360.0;
                        }
                    }
                    else
                    {
                        while (newPos > curPos) 
                        {
                            newPos -= 360.0;
                        }
                    }
                    _direction = 0;
                }
            }
            this.NotchPos = newPos;

            // With no notches the raw index is looked up; otherwise the index modulo the notch
            // count is used.
            this.Backlit = this.LitNotches.Contains(Notches.Count > 0 ? value % (uint)Notches.Count : value);
            SelectedNotchChanged?.Invoke(this, new SelectedNotchEventArgs((int)value));
        }

        private void Knob_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click runs the overridable turn and then calls AppHelper.BringZusiToFront,
            // whether or not the knob actually turned.
            this.RightButtonDown();
            AppHelper.BringZusiToFront();
        }

        /// <summary>
        /// Subclasses can override this to change what a right click does. The default turns one
        /// step right only when IsInteractive is true.
        /// </summary>
        protected virtual void RightButtonDown()
        {
            if (IsInteractive)
                this.TurnKnobRight(this.SelectedNotch);
        }

        private void Knob_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left click runs the overridable left turn, then calls AppHelper.BringZusiToFront
            // regardless of the outcome.
            this.LeftButtonDown();
            AppHelper.BringZusiToFront();
        }

        protected virtual void LeftButtonDown()
        {
            if (IsInteractive)
                this.TurnKnobLeft(this.SelectedNotch);
        }

        /// <summary>
        /// Steps forward from the current index, skipping locked notches. Example: 4 notches,
        /// selection 3, locks {0}, CanRoundAbout true: index 4 wraps to 0, which is locked, so 1 is
        /// selected. With CanRoundAbout false the wrap returns at once and nothing changes. Coming
        /// back to origin means no other notch is free, so the selection stays.
        /// </summary>
        private void TurnKnobRight(uint origin)
        {
            if (Notches.Count > 0)
            {
                int i = (int)this.SelectedNotch;
                do
                {
                    i += 1;
                    if (i == origin)
                        return;
                    if (i >= Notches.Count)
                    {
                        if (!CanRoundAbout)
                            return;
                        i = 0;
                    }

                } while (this.LockedNotches.Contains((uint)i));

                // _direction is set before SelectedNotch so that the change callback sees it when
                // it computes the angle.
                this._direction = 1;
                this.SelectedNotch = (uint)i;
            }
        }

        /// <summary>
        /// Mirrors TurnKnobRight. It steps down, wraps from below 0 to the last notch only when
        /// CanRoundAbout is true, and marks the turn with _direction -1.
        /// </summary>
        private void TurnKnobLeft(uint origin)
        {
            if (Notches.Count > 0)
            {
                int i = (int)this.SelectedNotch;
                do
                {
                    i -= 1;
                    if (i == origin)
                        return;
                    if (i < 0)
                    {
                        if (!CanRoundAbout)
                            return;
                        i = Notches.Count - 1;
                    }

                } while (this.LockedNotches.Contains((uint)i));

                this._direction = -1;
                this.SelectedNotch = (uint)i;
            }
        }
    }
}
