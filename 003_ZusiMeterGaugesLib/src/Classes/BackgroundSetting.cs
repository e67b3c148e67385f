using System.Windows.Media;

namespace ZusiMeterGaugesLib.Classes
{
    /// <summary>
    /// One background choice: the mode with its colour or image file. It also holds the shared
    /// brushes for the burlwood texture and the default text background.
    /// </summary>
    public class BackgroundSetting
    {
        /// <summary>
        /// Placeholder for the burlwood texture, whose image is not part of the library: a plain
        /// burlwood colour.
        /// </summary>
        public static Brush BurlwoodBackground { get; } = CreateFrozenBrush(Colors.BurlyWood);

        /// <summary>
        /// Used in text mode when no colour is set, and as the default colour of the brush editor.
        /// </summary>
        public static Brush DefaultTextBackground { get; } = CreateFrozenBrush(Colors.Black);

        public BackgroundMode BackgroundMode { get; }

        /// <summary>
        /// Colour for Color and Text mode; null in Text mode means DefaultTextBackground.
        /// </summary>
        public Color? Color { get; }

        /// <summary>
        /// Image file for UserImage mode.
        /// </summary>
        public string Filename { get; }

        public BackgroundSetting(BackgroundMode mode, string filename, Color? color)
        {
            BackgroundMode = mode;
            Filename = filename;
            Color = color;
        }

        /// <summary>
        /// Frozen, so the one instance can be shared by all layouts.
        /// </summary>
        private static SolidColorBrush CreateFrozenBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
