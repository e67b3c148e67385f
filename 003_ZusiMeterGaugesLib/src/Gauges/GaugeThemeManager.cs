/*
 * Attached Theme and DefaultTheme properties choose a GaugeTheme for a control, and a change sets
 * that control's Background and Foreground. The brushes are read once, in the static constructor,
 * from the current application's resources under keys of the form
 * "GaugeTheme.<theme>.<Background|Foreground>". The application and all of these resources must
 * therefore exist before the class is first used. A Theme change always applies. A DefaultTheme
 * change applies only while Theme is unset or still equals the previous default.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using SolnetroLib.Utilities;

namespace ZusiMeterGaugesLib.Gauges
{
    public class GaugeThemeManager : DependencyObject
    {
        public static readonly DependencyProperty DefaultThemeProperty;

        public static readonly DependencyProperty ThemeProperty;

        public static GaugeTheme GetDefaultTheme(DependencyObject d)
        {
            return (GaugeTheme)d.GetValue(DefaultThemeProperty);
        }

        public static void SetDefaultTheme(DependencyObject d, GaugeTheme value)
        {
            d.SetValue(DefaultThemeProperty, value);
        }

        public static GaugeTheme GetTheme(DependencyObject d)
        {
            return (GaugeTheme)d.GetValue(ThemeProperty);
        }

        public static void SetTheme(DependencyObject d, GaugeTheme value)
        {
            d.SetValue(ThemeProperty, value);
        }

        /// <summary>
        /// These names must match GaugeTheme member names, because lookups build the key from
        /// theme.ToString(). Names missing here, such as Unset, have no entry, and the dictionary
        /// indexer throws KeyNotFoundException for them.
        /// </summary>
        private static readonly string[] _themeKeys;
        private static readonly string[] _subThemeKeys;
        private static readonly string _keyBase;
        private static readonly Dictionary<string, Brush> _brushes;

        static GaugeThemeManager()
        {
            _themeKeys = new[]
            {
                "WhiteOnBlack", "BlackOnWhite",
                "Steuerwagen",
                "Tachometer", "Manometer", "Dynamometer", "Amperemeter", "Voltmeter", "Gyrometer",
                "Torquemeter", "Accelerometer", "Flowmeter"
            };
            _subThemeKeys = new[]
            {
                "Background", "Foreground"
            };
            _keyBase = "GaugeTheme.";
            _brushes = new Dictionary<string, Brush>();

            DefaultThemeProperty = DependencyProperty.RegisterAttached("DefaultTheme", typeof(GaugeTheme), typeof(GaugeThemeManager), new PropertyMetadata(GaugeTheme.Unset, OnDefaultThemeChanged));
            ThemeProperty = DependencyProperty.RegisterAttached("Theme", typeof(GaugeTheme), typeof(GaugeThemeManager), new PropertyMetadata(GaugeTheme.Unset, OnThemeChanged));
            // Requires a running Application. FindResource throws if any of the keys is missing.
            var app = Application.Current;
            foreach (var themeKey in _themeKeys)
            {
                foreach (var subThemeKey in _subThemeKeys)
                {
                    var key = $"{_keyBase}{themeKey}.{subThemeKey}";
                    // The "as" cast stores null when a resource exists but is not a Brush.
                    _brushes[key] = app.FindResource(key) as Brush;
                }
            }
        }

        public static void ApplyTheme(Control control, GaugeTheme theme)
        {
            // Targets that are not a Control, which arrive here as null from the callbacks, are
            // ignored.
            if (control != null)
            {
                control.Background = GetBackground(theme);
                control.Foreground = GetForeground(theme);
            }
        }

        public static Brush GetBackground(GaugeTheme theme)
        {
            // Example: theme Voltmeter gives the key "GaugeTheme.Voltmeter.Background".
            var key = $"{_keyBase}{theme.ToString()}.Background";
            return _brushes[key];
        }

        public static Brush GetForeground(GaugeTheme theme)
        {
            var key = $"{_keyBase}{theme.ToString()}.Foreground";
            return _brushes[key];
        }

        private static void OnDefaultThemeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A new default is applied only while Theme is unset or still equals the old default.
            // If Theme was set to something else, for example Voltmeter, default changes are
            // ignored. Theme itself is not rewritten.
            if (GetTheme(d) == GaugeTheme.Unset || GetTheme(d) == (GaugeTheme)e.OldValue)
            {
                ApplyTheme(d as Control, (GaugeTheme)e.NewValue);
            }
        }

        private static void OnThemeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Applies unconditionally and ignores DefaultTheme.
            ApplyTheme(d as Control, (GaugeTheme)e.NewValue);
        }
    }
}
