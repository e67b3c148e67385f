/*
 * Shows a measuring unit as rich text in the template's PART_Content TextBlock. A shared
 * MeasuringUnit2String converter turns the unit into a string in which '^' switches superscript on
 * or off and an apostrophe does the same for subscript. UpdateContent splits that string into Runs
 * with matching font variants. It runs when the template is applied and on each Unit change, and
 * returns early until the TextBlock exists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Represents the physical measuring unit as indication.
    /// </summary>
    [TemplatePart(Name = "PART_Content", Type = typeof(TextBlock))]
    public class UnitDisplay : Control
    {
        /// <summary>
        /// One converter instance is shared by every UnitDisplay; it is used only through Convert.
        /// </summary>
        private static MeasuringUnit2String _mu2s = new MeasuringUnit2String();
        private TextBlock _content;

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation",
                                        typeof(Orientation),
                                        typeof(UnitDisplay),
                                        new PropertyMetadata(Orientation.Horizontal));
        [Category("Darstellung")]
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register("Unit",
                                        typeof(MeasuringUnit),
                                        typeof(UnitDisplay),
                                        new PropertyMetadata(MeasuringUnit.None,
                                                             OnUnitChanged));
        [Category("Instrument")]
        public MeasuringUnit Unit
        {
            get { return (MeasuringUnit)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment",
                                        typeof(TextAlignment),
                                        typeof(UnitDisplay),
                                        new FrameworkPropertyMetadata(TextAlignment.Right));
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        static UnitDisplay()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UnitDisplay),
                                                     new FrameworkPropertyMetadata(typeof(UnitDisplay)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template != null)
            {
                // Looking the part up again after each template change keeps _content in step with
                // the current template. UpdateContent is then called so a Unit set before the
                // template existed is shown.
                _content = Template.FindName("PART_Content", this) as TextBlock;
                UpdateContent(Unit);
            }
        }

        private static void OnUnitChanged(DependencyObject d,
                                          DependencyPropertyChangedEventArgs e)
        {
            (d as UnitDisplay).OnUnitChanged((MeasuringUnit)e.NewValue);
        }

        private void OnUnitChanged(MeasuringUnit value)
        {
            UpdateContent(value);
        }

        private void UpdateContent(MeasuringUnit value)
        {
            // Before the template is applied there is nothing to fill; OnApplyTemplate repeats the
            // update later.
            if (_content == null)
                return;

            var v = (string)_mu2s.Convert(value, typeof(string), null, CultureInfo.CurrentCulture);
            var inlines = new List<Run>();
            var sb = new StringBuilder();
            var isSuperscript = false;
            var isSubscript = false;

            // Each marker closes the text collected so far as a Run styled by the current flags,
            // then toggles its flag. The markers themselves never appear. Example: "m/s^2^" gives
            // "m/s" as plain text and "2" as superscript.
            foreach (var c in v)
            {
                if (c == '^' || c == '\'')
                {
                    if (sb.Length > 0)
                    {
                        var run = new Run(sb.ToString());

                        // When both flags are on, superscript wins.
                        if (isSuperscript)
                            run.Typography.Variants = FontVariants.Superscript;
                        else if (isSubscript)
                            run.Typography.Variants = FontVariants.Subscript;

                        inlines.Add(run);
                        sb.Clear();
                    }

                    if (c == '^')
                        isSuperscript = !isSuperscript;

                    if (c == '\'')
                        isSubscript = !isSubscript;
                }
                else sb.Append(c);
            }

            // Flushes trailing text that has no closing marker, styled by the flags still active.
            if (sb.Length > 0)
            {
                var run = new Run(sb.ToString());

                if (isSuperscript)
                    run.Typography.Variants = FontVariants.Superscript;
                else if (isSubscript)
                    run.Typography.Variants = FontVariants.Subscript;

                inlines.Add(run);
            }

            // The old inlines are always cleared, so a unit that converts to an empty string
            // leaves the TextBlock empty.
            _content.Inlines.Clear();

            if (inlines.Count > 0)
                _content.Inlines.AddRange(inlines);
        }
    }
}
