/*
 * Base for linear gauges that wires up template parts and lets a left click switch between two
 * measured quantities. OnApplyTemplate picks up an optional plus-minus knob, whose ticks go to the
 * overridable MaximumChanged. It then requires the trench rectangle and finally applies the gauge
 * template found for this control. AltIDs edits are forwarded to SetAdditionalIDs, and the click
 * handler reads from _additionalIDs to switch FtdID and Value.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using ZusiMeterGaugesLib.GaugeTemplates;
using FahrpultLib;
using SolnetroLib.Utilities;
using ZusiMeterGaugesLib.Utils;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Stellt das Basiselement für ein "einfaches" lineares, vertikales Messinstrument dar.
    /// </summary>
    [TemplatePart(Name = "PART_Trench", Type = typeof(Rectangle))]
    public class LinearGaugeBase : Gauge
    {
        /// <summary>
        /// Position, 0 or 1, of the entry currently shown among the two alternative IDs; the click
        /// handler toggles it.
        /// </summary>
        uint _curIndex;
        protected PlusMinusKnob _plusMinusKnob;
        protected Rectangle _rect;

        [Category("Instrument")]
        public ObservableCollection<ZFtdID> AltIDs
        {
            get => (ObservableCollection<ZFtdID>)GetValue(AltIDsProperty);
            set => SetValue(AltIDsProperty, value);
        }

        public static readonly DependencyProperty AltIDsProperty =
            DependencyProperty.Register("AltIDs", typeof(ObservableCollection<ZFtdID>), typeof(LinearGaugeBase), new PropertyMetadata(null));

        [Category("Instrument")]
        public bool HasUpDown
        {
            get => (bool)GetValue(HasUpDownProperty);
            set => SetValue(HasUpDownProperty, value);
        }


        public static readonly DependencyProperty HasUpDownProperty =
            DependencyProperty.Register("HasUpDown", typeof(bool), typeof(LinearGaugeBase), new PropertyMetadata(false));

        public LinearGaugeBase()
        {
            ObservableCollection<ZFtdID> altIDs = new ObservableCollection<ZFtdID>();
            // Only edits to this collection, created in the constructor, reach SetAdditionalIDs,
            // and the whole current AltIDs collection is passed each time.
            altIDs.CollectionChanged += (s, e) => SetAdditionalIDs(this.AltIDs);
            SetValue(AltIDsProperty, altIDs);

            this.MouseLeftButtonDown += LinearGaugeBase_MouseLeftButtonDown;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template is not null)
            {
                // Optionaler Plus-Minus-Knopf zum Ändern des Maximums.
                _plusMinusKnob = Template.FindName("PART_PlusMinusKnob", this) as PlusMinusKnob;
                if (_plusMinusKnob is not null)
                {
                    // Each tick forwards e.Upwards to MaximumChanged.
                    _plusMinusKnob.Tick += (s, e) => MaximumChanged(e.Upwards);
                }

                // Die Rinne der Skala ist ein Pflichtbestandteil der Vorlage.
                this._rect = ControlTemplateEx.FindMandatoryTemplatePart<Rectangle>(this.Template, "PART_Trench", this);
            }

            // Wendet die zugehörige Instrumentvorlage an.
            GaugeTemplateBase.GetGaugeTemplate(this)?.ApplyTemplate(this);
        }

        /// <summary>
        /// Empty here; subclasses override it to react to the plus-minus knob's ticks.
        /// </summary>
        protected virtual void MaximumChanged(bool upwards)
        {
            
        }

        /// <summary>
        /// Es wird zwischen der Anzeige unterschiedlicher Instrumente gewechselt.
        /// </summary>
        private void LinearGaugeBase_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Bei genau zwei Alternativanzeigen wird per Linksklick zwischen ihnen umgeschaltet.
            if (_additionalIDs.Count == 2)
            {
                // & 1 keeps the index at 0 or 1, so 0 becomes 1 and 1 becomes 0. FtdID and Value
                // are then taken from the key at that position and its stored value, and
                // IsSteuerwagen is true only while the second entry is shown.
                _curIndex = (_curIndex + 1) & 1;
                FtdID = _additionalIDs.Keys.ElementAt((int)_curIndex);
                Value = _additionalIDs[_additionalIDs.Keys.ElementAt((int)_curIndex)];
                IsSteuerwagen = _curIndex == 1;
                AppHelper.BringZusiToFront();
            }
        }

        private void PlusMinusKnob_Tick(object sender, PlusMinusKnobEventArgs e)
        {
            this.MaximumChanged(e.Upwards);
        }
    }
}
