/*
 * Shows a preview of a gauge layout file as a grid of fixed-size cells. ShowPreview empties the
 * grid and parses the file, and the parse handler sets up the shared background, picks the cell
 * size from the background mode, creates one gauge template per element, sizes rows and columns to
 * the farthest extent, then places each template's gauge. Each template's cell is kept in a
 * private attached property between collection and placement. CalcZoom, run after loading and on
 * every size change, computes a scale factor of at most 1 that fits the grid into the nearest
 * enclosing Border.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using SovomaLib;
using SovomaLib.Utilities;
using ZusiMeterGaugesLib.Classes;
using ZusiMeterGaugesLib.GaugeTemplates;
using ZusiMeterGaugesLib.Interfaces;

namespace ZusiMeterGaugesLib.Controls
{
    public class LayoutPreview : Grid
    {
        #region fields
        private double _colWidth;       // Breite einer Spalte in Pixel
        private double _rowHeight;      // Höhe einer Zeile in Pixel

        /// <summary>
        /// One instance for the control's lifetime; each parsed file reinitializes it rather than
        /// replacing it, so handlers on its events stay attached.
        /// </summary>
        private LayoutBackground _background = new LayoutBackground();
        #endregion

        #region dependency properties
        // internal used property
        private static readonly DependencyProperty InsertPositionProperty = DependencyProperty.RegisterAttached(
            "InsertPosition",
            typeof(Coordinate?),
            typeof(LayoutPreview),
            new PropertyMetadata(null));

        // preview mode: gauges are enabled only when true
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool),
            typeof(LayoutPreview),
            new PropertyMetadata(false));

        // zoom (read only)
        private static readonly DependencyPropertyKey _zoomKey = DependencyProperty.RegisterReadOnly(
            "Zoom",
            typeof(double),
            typeof(LayoutPreview),
            new PropertyMetadata(1.0));
        public static readonly DependencyProperty ZoomProperty = _zoomKey.DependencyProperty;
        #endregion

        #region attached property accessors
        /// <summary>
        /// Holds a template's grid cell from parsing until InsertGauge reads it; the template is
        /// cast to DependencyObject to carry the value.
        /// </summary>
        private static Coordinate? GetInsertPosition(DependencyObject d)
        {
            return (Coordinate?)d.GetValue(InsertPositionProperty);
        }

        private static void SetInsertPosition(DependencyObject d, Coordinate? value)
        {
            d.SetValue(InsertPositionProperty, value);
        }
        #endregion

        #region public properties
        /// <summary>
        /// gets or sets the readonly (preview) mode.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// gets the current zoom factor.
        /// </summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            private set { SetValue(_zoomKey, value); }
        }

        /// <summary>
        /// gets the currently LayoutBackground instance;
        /// </summary>
        public LayoutBackground LayoutBackground
        {
            get { return _background; }
        }
        #endregion

        #region lifetime
        static LayoutPreview()
        {
            // Lets a theme style keyed on this type apply instead of the plain Grid style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutPreview), new FrameworkPropertyMetadata(typeof(LayoutPreview)));
        }

        public LayoutPreview()
        {
            // Zoom is recomputed on every resize, not only after a file is loaded.
            SizeChanged += (s, e) => CalcZoom();
        }
        #endregion

        public void ShowPreview(string layoutFile)
        {
            // Old gauges, rows and columns are removed first, since the parse handler only adds
            // rows and columns up to the counts it needs.
            Children.Clear();
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();

            ZMLFile file = new ZMLFile(layoutFile);
            // A new ZMLFile is created per call, and the handler does all the grid building when
            // the file raises ParseDocument.
            file.ParseDocument += new ZMLReadDocumentEventHandler(ZmlFile_ParseDocument);
            file.Parse();
        }

        private void InsertGauge(IGaugeTemplate gt)
        {
            Coordinate? pos = GetInsertPosition((DependencyObject)gt);
            // Templates without a stored position are skipped, as are those whose gauge is not a
            // Control.
            if (pos != null)
            {
                Control gauge = gt.GetGauge() as Control;
                if (gauge != null)
                {
                    // Gauges accept input only when IsReadOnly is true.
                    gauge.IsEnabled = IsReadOnly;
                    gauge.SetValue(Grid.ColumnProperty, pos.Value.C);
                    // Spans come from the template size, so a gauge of size 2x3 at column 1, row 0
                    // covers columns 1 and 2 and rows 0 to 2.
                    gauge.SetValue(Grid.ColumnSpanProperty, gt.SizeX);
                    gauge.SetValue(Grid.RowProperty, pos.Value.R);
                    gauge.SetValue(Grid.RowSpanProperty, gt.SizeY);
                    Children.Add(gauge);
                }
            }
        }

        private void ZmlFile_ParseDocument(object sender, ZMLReadDocumentEventArgs e)
        {
            // A missing version attribute gives 0.
            float fileVersion = e.Layout.GetAttrValue("version", 0f);

            XElement xBackground = e.Layout.Element("Background");
            // Without a Background element, the default is chosen from the displayMode attribute:
            // text versus dial.
            if (xBackground != null)
            {
                _background.Initialize(xBackground);
            }
            else
            {
                if (e.Layout.GetAttrValue("displayMode", "").ToLower() == "text")
                {
                    _background.Initialize(BackgroundSettings.DefaultTextBackground);
                }
                else
                {
                    _background.Initialize(BackgroundSettings.DefaultDialBackground);
                }
            }

            if (_background.BackgroundMode == BackgroundMode.Text)
            {
                // Standard-Größe bei Textmodus einstellen
                _colWidth = 75.0;
                _rowHeight = 20.0;
                // Text layouts are always passed to the template factory as version 1.1, whatever
                // the file states.
                fileVersion = 1.1f;
            }
            else
            {
                // Standard-Größe einstellen
                _colWidth = 50.0;
                _rowHeight = 50.0;
            }

            // versuche alle Gauge-Elemente aus der Datei zu lesen
            List<IGaugeTemplate> templates = new List<IGaugeTemplate>();

            // Extents are exclusive ends, e.g. column 2 with width 3 covers columns 2 to 4, so
            // maxC becomes 5; starting at -1, an empty layout adds no rows or columns.
            int maxC = -1, maxR = -1;
            foreach (XElement xe in e.Layout.Elements())
            {
                // The background element is not a gauge, so it is skipped before template
                // creation.
                if (xe.Name.LocalName == "Background")
                    continue;

                IGaugeTemplate gt = GaugeTemplateFactory.CreateTemplate(e.Namespace, xe, fileVersion);
                if (gt != null)
                {
                    int newMaxC = gt.Column + gt.SizeX;
                    if (newMaxC > maxC)
                        maxC = newMaxC;

                    int newMaxR = gt.Row + gt.SizeY;
                    if (newMaxR > maxR)
                        maxR = newMaxR;

                    Coordinate c = new Coordinate(gt.Row, gt.Column);
                    SetInsertPosition((DependencyObject)gt, c);
                    templates.Add(gt);
                }
            }
            
            // Zeilen und Spalten festlegen
            GridLength rowHeight = new GridLength(_rowHeight);
            // Every added row and column gets the fixed cell size chosen above for the background
            // mode.
            while (RowDefinitions.Count < maxR)
                RowDefinitions.Add(new RowDefinition() { Height = rowHeight });

            GridLength colWidth = new GridLength(_colWidth);
            while (ColumnDefinitions.Count < maxC)
                ColumnDefinitions.Add(new ColumnDefinition() { Width = colWidth });

            // alle Gauges ins Layout einfügen
            templates.ForEach(t => InsertGauge(t));

            // update preview size
            CalcZoom();
        }

        private void CalcZoom()
        {
            // Nothing changes when there is no Border ancestor, e.g. before the control is in a
            // visual tree.
            Border parent = this.GetVisualAncestor<Border>();
            if (parent != null)
            {
                Thickness padding = parent.Padding;
                Thickness border = parent.BorderThickness;
                double w = parent.ActualWidth - padding.Left - padding.Right - border.Left - border.Right;
                double h = parent.ActualHeight - padding.Top - padding.Bottom - border.Top - border.Bottom;
                // The Border's inner size is divided by the grid's nominal size, each ratio is
                // capped at 1, and the smaller one wins. Example: inner 300x400 with 10 columns of
                // 50 and 4 rows of 50 gives 300/500 = 0.6 and 400/200 capped to 1, so Zoom is 0.6.
                // An empty grid with positive inner size divides to infinity and is capped to 1.
                Zoom = Math.Min(Math.Min(w / (ColumnDefinitions.Count * _colWidth), 1), Math.Min(h / (RowDefinitions.Count * _rowHeight), 1));
            }
        }
    }
}
