/*
 * Multiplies the first two values of a WPF multi-binding when both are doubles, so 200 and 1.5
 * give 300; any other input returns Binding.DoNothing and the target keeps its current value.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace MelteTia.Tools
{
    public class ScaleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, 
        object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() <= 1) return Binding.DoNothing;
            // Both values must be boxed doubles: an int such as 2 fails this type check and is not
            // converted.
            if (values[0] is double)
            {
                double value = (double)values[0];
                if (values[1] is double)
                {
                    double scale = (double)values[1];
                    return value * scale;
                }
            }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
