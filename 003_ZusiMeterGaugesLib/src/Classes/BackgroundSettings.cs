using System.Windows.Media;

namespace ZusiMeterGaugesLib.Classes
{
    /// <summary>
    /// The default backgrounds of layouts without a Background element, one for dial layouts and
    /// one for text layouts. They are kept in memory only and start as burlwood and plain text.
    /// </summary>
    public static class BackgroundSettings
    {
        public static BackgroundSetting DefaultDialBackground { get; private set; } = new BackgroundSetting(BackgroundMode.Burlwood, null, null);

        public static BackgroundSetting DefaultTextBackground { get; private set; } = new BackgroundSetting(BackgroundMode.Text, null, null);

        /// <summary>
        /// Replaces the defaults chosen in options and returns which of them changed: 0x01 the dial
        /// default, 0x02 the text default. The text default stays in Text mode and takes only the
        /// colour, so text layouts keep their text cells; a Text mode given for the dial default
        /// becomes Color.
        /// </summary>
        public static int SetSettings(DefaultSettingTypeOptions options, BackgroundMode mode, string filename, Color? color)
        {
            int result = 0;
            if ((options & DefaultSettingTypeOptions.Dial) != 0)
            {
                var setting = new BackgroundSetting(mode == BackgroundMode.Text ? BackgroundMode.Color : mode, filename, color);
                if (!AreEqual(setting, DefaultDialBackground))
                {
                    DefaultDialBackground = setting;
                    result |= (int)DefaultSettingTypeOptions.Dial;
                }
            }
            if ((options & DefaultSettingTypeOptions.Text) != 0)
            {
                var setting = new BackgroundSetting(BackgroundMode.Text, null, color);
                if (!AreEqual(setting, DefaultTextBackground))
                {
                    DefaultTextBackground = setting;
                    result |= (int)DefaultSettingTypeOptions.Text;
                }
            }
            return result;
        }

        private static bool AreEqual(BackgroundSetting a, BackgroundSetting b)
        {
            return a.BackgroundMode == b.BackgroundMode && a.Color == b.Color && string.Equals(a.Filename, b.Filename);
        }
    }
}
