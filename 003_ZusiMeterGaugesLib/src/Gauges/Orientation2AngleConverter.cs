/*
 * Maps a panel orientation to a rotation angle in degrees for bindings: Horizontal gives 0 and
 * anything else gives -90. Converting back treats exactly 0 as Horizontal and any other number as
 * Vertical.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZusiMeterGaugesLib.Gauges
{
    [ValueConversion(typeof(Orientation), typeof(double))]
    public class Orientation2AngleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Orientation)value == Orientation.Horizontal ? 0d : -90d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value == 0 ? Orientation.Horizontal : Orientation.Vertical;
        }
    }
}
