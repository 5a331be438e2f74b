/*
 * Computes a horizontal offset for text of a given width, taken from values[0], based on the
 * HorizontalAlignment in values[1].
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace DalroZo.Graphic
{
    public class HorizontalTextPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double width;
            if (values != null && values.Length > 0 && values[0] is double)
            {
                width = (double)values[0];

                HorizontalAlignment alignment;
                // If the alignment is missing or of another type, the offset is 0.0. Only a
                // missing or non-double width returns Binding.DoNothing.
                if (values.Length > 1 && values[1] is HorizontalAlignment)
                {
                    alignment = (HorizontalAlignment)values[1];
                    switch (alignment)
                    {
                        // Left shifts by the full width and Center by half, so width 40 gives -40
                        // or -20. Right and Stretch fall through to the default of 0.0.
                        case HorizontalAlignment.Left: return -width;
                        case HorizontalAlignment.Center: return -width / 2;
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
