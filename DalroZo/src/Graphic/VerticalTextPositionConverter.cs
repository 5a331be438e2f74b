/*
 * Computes a vertical offset for text of a given height, taken from values[0], based on the
 * VerticalAlignment in values[1].
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace DalroZo.Graphic
{
    public class VerticalTextPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double height;
            if (values != null && values.Length > 0 && values[0] is double)
            {
                height = (double)values[0];

                VerticalAlignment alignment;
                // If the second value is missing or not a VerticalAlignment, the offset is 0.0
                // rather than DoNothing.
                if (values.Length > 1 && values[1] is VerticalAlignment)
                {
                    alignment = (VerticalAlignment)values[1];
                    switch (alignment)
                    {
                        // Top shifts by the full height and Center by half, so height 16 gives -16
                        // or -8. Bottom and Stretch use 0.0.
                        case VerticalAlignment.Top: return -height;
                        case VerticalAlignment.Center: return -height / 2;
                        default: return 0.0;
                    }
                }
                else
                    return 0.0;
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
