/*
 * Converts between MeasuringUnit values and display strings for WPF bindings through one lookup
 * table indexed by the enum's numeric value. Convert returns the table entry, or the number as
 * text when it falls outside the table. ConvertBack searches the table for an exact,
 * case-sensitive match and returns MeasuringUnit.None for null, empty or unknown text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZusiMeterGaugesLib.Gauges
{
    [ValueConversion(typeof(MeasuringUnit), typeof(string))]
    public class MeasuringUnit2String : IValueConverter
    {
        /// <summary>
        /// Position i must hold the text for the MeasuringUnit whose numeric value is i, because
        /// both directions map purely by index.
        /// </summary>
        static string[] _texts = new string[] {"","© 2018 Erika Beispiel","bar","m/s","km/h","mph","V","kV","A","A x 100","kA","1/min","1/min x 100","1/min x 1000","N",
        "N x 100","kN","kN x 10","m/s^2","rad/s^2","Nm","%","m","km","g","kg","t"};

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int mu = (int)(MeasuringUnit)value;
            if (mu < 0 || mu >= _texts.Length)
                return mu.ToString();
                
            return _texts[mu];
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var v = value as string;
            if (!string.IsNullOrEmpty(v))
            {
                for (int i = 0; i < _texts.Length; ++i)
                {
                    if (_texts[i] == v)
                        return (MeasuringUnit)i;
                }
            }
            return MeasuringUnit.None;           
        }
    }
}
