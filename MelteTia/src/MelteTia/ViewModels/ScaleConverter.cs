/*
 * Multiplies two bound numbers for a multi-binding, so a size can follow a scale factor from the
 * view model. Conversion back is not supported.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace MelteTia.ViewModels
{
    public class ScaleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both of the first two values must be doubles. Otherwise DoNothing leaves the
            // target's current value unchanged. For example, 100 and 1.5 give 150.
            if (values.Count() > 1 && values[0] is double && values[1] is double)
            {
                double value = (double)values[0];
                double scale = (double)values[1];
                return value * scale;
            }
            return Binding.DoNothing;
        }

        // No need to implement converting back on a one-way binding 
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
