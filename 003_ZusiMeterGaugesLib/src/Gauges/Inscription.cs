using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;

namespace ZusiMeterGaugesLib.Gauges
{
    /// <summary>
    /// Displays dial gauges inscriptions automatically allowing wrapping text blocks.
    /// </summary>
    public class Inscription : TextBlock
    {

        public Inscription()
        {
            Loaded += Inscription_Loaded;
        }

        /// <summary>
        /// Measured once on Loaded at the real FontSize and weight. Later changes to text or size are
        /// not re-checked. Null or empty text is skipped.
        /// </summary>
        private void Inscription_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.Text))
            {
                var typeFace = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
                var text = new FormattedText(Text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeFace, FontSize, Foreground);
                if (text.Width > this.ActualWidth || text.Height > this.ActualHeight)
                {
                    // When the text does not fit, the line height is fixed to FontSize so that
                    // wrapped lines stack tightly.
                    LineHeight = FontSize;
                    LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                }
            }
        }
    }
}
