/*
 * Keeps a window background description (a mode plus an optional color or image filename) and
 * turns it into a WPF Brush exposed through the read-only Background dependency property. Every
 * path that changes mode, color or filename ends in UpdateBrush, which picks the brush by mode. A
 * change of that property value raises BackgroundChanged through the property callback, and a mode
 * change raises BackgroundModeChanged. Initialize reads the state from a BackgroundSetting or a
 * Background XML element, and Save writes the same element form back, with the mode lowercased so
 * Initialize can read it again.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Xml.Linq;
using ZusiMeterGaugesLib.Editors;
using System.Xml;

namespace ZusiMeterGaugesLib.Classes
{
    [DisplayName("Fenster-Hintergrund")]
    public class LayoutBackground : DependencyObject
    {
        #region fields
        private BackgroundMode _backgroundMode;
        private Color?         _color;
        private string         _filename;

        /// <summary>
        /// True only while Initialize(XElement) runs, so the mode setter does not build a brush
        /// from a color or filename left over from earlier state; one UpdateBrush follows once the
        /// lock is released.
        /// </summary>
        private bool _locked;
        #endregion

        #region events
        public event EventHandler BackgroundChanged;
        public event EventHandler BackgroundModeChanged;
        #endregion

        #region dependency properties
        // Background display value (read/only)
        private static readonly DependencyPropertyKey _backgroundKey = DependencyProperty.RegisterReadOnly(
            "Background",
            typeof(Brush),
            typeof(LayoutBackground),
            new PropertyMetadata(null, OnBackgroundChanged));
        /// <summary>
        /// Public read-only handle; only this class can set the value, through _backgroundKey.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = _backgroundKey.DependencyProperty;
        #endregion

        #region public properties
        /// <summary>
        /// gets or set the current background mode.
        /// </summary>
        public BackgroundMode BackgroundMode
        {
            get { return _backgroundMode; }
            set
            {
                if (_backgroundMode != value)
                {
                    _backgroundMode = value;
                    // While locked, the brush rebuild is held back but BackgroundModeChanged still
                    // fires below.
                    if (!_locked)
                        UpdateBrush();

                    OnBackgroundModeChanged();
                }
            }
        }

        /// <summary>
        /// gets the currently brush used as background.
        /// </summary>
        [DisplayName("Textur/Farbe")]
        [Description("Ändert den Hintergrund des Fensters")]
        [Editor(typeof(BrushEditor), typeof(BrushEditor))]
        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            private set { SetValue(_backgroundKey, value); }
        }

        /// <summary>
        /// background color (mode == Color)
        /// </summary>
        public Color? Color
        {
            get { return _color;  }
            set
            {
                // The brush is rebuilt in every mode, even where UpdateBrush ignores the color, so
                // the value is kept for a later switch to Color or Text.
                if (_color != value)
                {
                    _color = value;
                    UpdateBrush();
                }
            }
        }

        /// <summary>
        /// background filename (mode == UserImage)
        /// </summary>
        public string Filename
        {
            get { return _filename; }
            set
            {
                // Case-insensitive compare, so changing only letter case, e.g. "Bg.png" to
                // "bg.png", neither stores the new name nor rebuilds the brush; two nulls count as
                // equal.
                if (String.Compare(_filename, value, true) != 0)
                { 
                    _filename = value;
                    UpdateBrush();
                }
            }
        }
        #endregion

        #region static helper functions
        public static Brush GetUserImage(string filename)
        {
            // Returns null when the name is empty or the file is missing, which leaves the window
            // without a brush in UserImage mode.
            if (!String.IsNullOrEmpty(filename) && File.Exists(filename))
            {
                BitmapImage image = new BitmapImage();
                using(FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    image.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the using block can close
                    // the stream without the bitmap losing its data.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = fs;
                    image.EndInit();
                }

                ImageBrush result = new ImageBrush(image);
                // No stretching plus an absolute viewport sized to the image repeats the picture
                // at its own size, e.g. a 64x64 image tiles in 64x64 cells.
                result.Stretch = Stretch.None;
                result.TileMode = TileMode.Tile;
                result.Viewport = new Rect(0, 0, image.Width, image.Height);
                result.ViewportUnits = BrushMappingMode.Absolute;
                return result;
            }
            return null;
        }
        #endregion

        #region construction
        public LayoutBackground()
        {
            // Builds the brush for whatever mode value the field holds by default, since no setter
            // has run yet.
            UpdateBrush();
        }

        public LayoutBackground(XElement x)
        {
            Initialize(x);
        }

        /// <summary>
        /// Color and filename are stored in the fields before the mode is assigned, because the
        /// mode setter builds the brush only when the mode actually changes.
        /// </summary>
        public LayoutBackground(BackgroundMode mode, string value)
        {
            switch (mode)
            {
                case BackgroundMode.Burlwood:
                    BackgroundMode = BackgroundMode.Burlwood;
                    break;

                case BackgroundMode.UserImage:
                    _filename = value;
                    BackgroundMode = BackgroundMode.UserImage;
                    break;

                case BackgroundMode.Color:
                    // The leading hash is optional, e.g. "FF336699" becomes "#FF336699" before
                    // ColorConverter parses it.
                    string color = value.StartsWith("#") ? value : "#" + value;
                    _color = (Color)ColorConverter.ConvertFromString(color);
                    BackgroundMode = BackgroundMode.Color;
                    break;

                case BackgroundMode.Text:
                    BackgroundMode = BackgroundMode.Text;
                    break;
            }
        }

        public LayoutBackground(Color color)
        {
            _color = color;
            BackgroundMode = BackgroundMode.Color;
        }

        public void Initialize(BackgroundSetting bs)
        {
            _color = bs.Color;
            _filename = bs.Filename;
            // The mode setter builds the brush only when the mode changes.
            if (_backgroundMode == bs.BackgroundMode)
                UpdateBrush();
            BackgroundMode = bs.BackgroundMode;
        }
        #endregion

        public void Initialize(XElement x)
        {
            _locked = true;
            try
            {
                // The mode attribute must exist, otherwise reading Value throws; any text other
                // than the three known lowercase names falls back to Burlwood.
                string modestr = x.Attribute("mode").Value;
                if (modestr == "userimage")
                    BackgroundMode = BackgroundMode.UserImage;
                else if (modestr == "color")
                    BackgroundMode = BackgroundMode.Color;
                else if (modestr == "text")
                    BackgroundMode = BackgroundMode.Text;
                else
                    BackgroundMode = BackgroundMode.Burlwood;

                // Text mode reads a color value just like Color mode; an absent or empty Value
                // element leaves the earlier color or filename in place.
                if (_backgroundMode == BackgroundMode.UserImage || _backgroundMode == BackgroundMode.Color || _backgroundMode == BackgroundMode.Text)
                {
                    XElement xval = x.Element("Value");
                    if (xval != null)
                    {
                        string cval = xval.Value;
                        if (!String.IsNullOrEmpty(cval))
                        {
                            if (_backgroundMode == BackgroundMode.UserImage)
                                _filename = cval;
                            else
                            {
                                if (!cval.StartsWith("#"))
                                    cval = "#" + cval;
                                _color = (Color)ColorConverter.ConvertFromString(cval);
                            }
                        }
                    }
                }
            }
            finally { _locked = false; }

            // Runs after the lock is released, so the brush is built once from the final mode,
            // color and filename.
            UpdateBrush();
        }

        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Background");
            // Lowercased enum names, e.g. UserImage to "userimage", match the strings Initialize
            // compares against.
            writer.WriteAttributeString("mode", _backgroundMode.ToString().ToLower());
            if (_backgroundMode != BackgroundMode.Burlwood)
            {
                writer.WriteStartElement("Value");
                // Color and Text both write the color in Color.ToString form, e.g. "#FF336699"; a
                // null color writes empty text, which Initialize skips when reading.
                if (_backgroundMode == BackgroundMode.UserImage)
                    writer.WriteString(_filename);
                else
                    writer.WriteString(_color.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        #region event emitters
        /// <summary>
        /// The callback runs only when the stored brush differs from the previous one; Color and
        /// Text mode create a new SolidColorBrush each time, so those updates always raise
        /// BackgroundChanged.
        /// </summary>
        private static void OnBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LayoutBackground lb = d as LayoutBackground;
            lb.OnBackgroundChanged();
        }

        private void OnBackgroundChanged()
        {
            BackgroundChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnBackgroundModeChanged()
        {
            BackgroundModeChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region update current background
        private void UpdateBrush()
        {
            switch (_backgroundMode)
            {
                case BackgroundMode.Burlwood:
                    Background = BackgroundSetting.BurlwoodBackground;
                    break;

                case BackgroundMode.UserImage:
                    Background = GetUserImage(_filename);
                    break;

                case BackgroundMode.Color:
                    // Color mode without a color shows transparent, while Text mode without a
                    // color uses the shared default text background instead.
                    Background = new SolidColorBrush(_color.HasValue ? _color.Value : Colors.Transparent);
                    break;

                case BackgroundMode.Text:
                    if (_color.HasValue)
                    {
                        Background = new SolidColorBrush(_color.Value);
                    }
                    else
                    {
                        Background = BackgroundSetting.DefaultTextBackground;
                    }
                    break;
            }
        }
        #endregion
    }
}
