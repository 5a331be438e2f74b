/*
 * Maps a list of PointF data points into a WPF PointCollection in display coordinates. Each point
 * is offset by the data minimum and then scaled by a per-axis ratio. Missing or mistyped inputs
 * yield Binding.DoNothing.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using DalroZo.Libraries.ObservableClass;

namespace DalroZo.Graphic
{
    public class LinkedListToPointCollectionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ObservableList<PointF> list;
            double Xratio, Yratio, minX, minY;
            // Expects five values in order: the list, X ratio, Y ratio, minimum X and minimum Y. A
            // list of any other type fails this check.
            if (values != null && values.Length > 4 && (list = values[0] as ObservableList<PointF>) != null && values[1] is double && values[2] is double && values[3] is double && values[4] is double)
            {
                Xratio = (double)values[1];
                Yratio = (double)values[2];
                minX = (double)values[3];
                minY = (double)values[4];
                if (list == null)
                    return null;
                else
                {
                    // A new collection is built on every call rather than updating a previous one.
                    PointCollection result = new PointCollection();
                    foreach (PointF item in list)
                    {
                        // For example, X=12 with minX=10 and Xratio=5 gives 10. Y is scaled the
                        // same way with no axis flip, so larger Y values sit lower in WPF's
                        // top-down coordinates.
                        result.Add(new System.Windows.Point((item.X - minX) * Xratio, (item.Y - minY) * Yratio));
                    }
                    return result;
                }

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
