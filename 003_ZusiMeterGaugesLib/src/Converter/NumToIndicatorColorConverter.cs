using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ZusiMeterGaugesLib.Converter
{
    /// <summary>
    /// Maps an IndicatorType number to the indicator's brush: 1 (track maximum speed) red,
    /// 2 (AFB target speed) yellow, anything else transparent.
    /// </summary>
    [ValueConversion(typeof(int), typeof(Brush))]
    public class NumToIndicatorColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (System.Convert.ToInt32(value))
            {
                case 1:
                    return Brushes.Red;
                case 2:
                    return Brushes.Yellow;
                default:
                    return Brushes.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
