/*
 * Formats two doubles as "x,y" text for a multi-binding, each with its own numeric format string.
 * Missing or mistyped input yields Binding.DoNothing, so the target keeps its value, and
 * converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace DalroZo.Graphic
{
    public class DataTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double x, y;
            string xFormat, yFormat;
            // Needs at least four values: x and y as boxed doubles, then their two format strings.
            // Any extra values are ignored.
            if (values != null && values.Length > 3 && values[0] is double && values[1] is double && (xFormat = values[2] as string) != null && (yFormat = values[3] as string) != null)
            {
                x = (double)values[0];
                y = (double)values[1];
                return x.ToString(xFormat) + "," + y.ToString(yFormat);
            }
            else
                return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
