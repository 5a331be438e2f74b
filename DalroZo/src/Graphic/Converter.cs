/*
 * Turns plot values and text sizes into canvas offsets for WPF multi-bindings, and declares the
 * attached properties that carry axis settings. The position converters map a value p to pixels as
 * (p - o) * r, taking the value, the ratio and the offset in that order from the binding. The
 * text-position converters shift a text element by its own size according to its alignment. Every
 * converter works one way only: ConvertBack throws NotSupportedException, so no TwoWay binding can
 * use them. When a required double input is missing or of another type, the converters return
 * Binding.DoNothing, which leaves the target property at its current value.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace DalroZo.Graphic
{
    /// <summary>
    /// Requires exactly three bound values, while the Y and axis converters accept three or more
    /// and ignore the extras; a fourth binding makes this one return DoNothing.
    /// </summary>
    public class ActualXPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length>2 && values.Length<4)
                if (values[0] is double && values[1] is double && values[2] is double)
                {
                    double p = (double)values[0];
                    double r = (double)values[1];
                    double o = (double)values[2];
                    // Subtracting the offset before scaling puts o at zero: with p = 3, o = -10
                    // and r = 20 the result is (3 + 10) * 20 = 260.
                    return (p - o) * r;
                }
            // Any count other than three, or any non-double input such as
            // DependencyProperty.UnsetValue from a failed source, ends here.
            return System.Windows.Data.Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Uses the same formula as the X converter but only checks for at least three values, so a
    /// binding with extra inputs still converts.
    /// </summary>
    public class ActualYPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length>2 )
                if (values[0] is double && values[1] is double && values[2] is double)
                {
                    double p = (double)values[0];
                    double r = (double)values[1];
                    double o = (double)values[2];
                    return (p - o) * r;
                }
            return System.Windows.Data.Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Computes a vertical offset from a text element's height in values[0] and a VerticalAlignment
    /// in values[1].
    /// </summary>
    public class VerticalAxisTextPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length > 0)
                if (values[0] is double)
                {
                    double height = (double)values[0];
                    if (values.Length > 1)
                        if (values[1] is VerticalAlignment)
                        {
                            VerticalAlignment alignment = (VerticalAlignment)values[1];
                            // Top moves the text up by its full height plus a gap of 5, and Center
                            // by half its height; for height 20 these give -25 and -10.
                            switch (alignment)
                            {
                                case VerticalAlignment.Top:
                                    return -height - 5;
                                case VerticalAlignment.Center:
                                    return -height / 2;
                                // Bottom and Stretch both fall here and give a fixed 5, whatever
                                // the height.
                                default:
                                    return 5.0;
                            }
                        }
                    // Returns 0 when no alignment is bound or it is of another type, as a double
                    // like the other cases.
                    return 0.0;
                }
            return System.Windows.Data.Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Horizontal twin of the vertical converter: values[0] is the width and values[1] a
    /// HorizontalAlignment, with Left in the role of Top.
    /// </summary>
    public class HorizontalAxisTextPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length > 0)
                if (values[0] is double)
                {
                    double width = (double)values[0];
                    if (values.Length > 1)
                        if (values[1] is HorizontalAlignment)
                        {
                            HorizontalAlignment alignment = (HorizontalAlignment)values[1];
                            switch (alignment)
                            {
                                // With width 40, Left gives -45 and Center gives -20.
                                case HorizontalAlignment.Left:
                                    return -width - 5;
                                case HorizontalAlignment.Center:
                                    return -width / 2;
                                // Right and Stretch give a fixed 5, whatever the width.
                                default:
                                    return 5.0;
                            }
                        }
                    // Returns 0 when the alignment is missing, as a double like the vertical
                    // case.
                    return 0.0;
                }
            return System.Windows.Data.Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Computes (p - o) * r with the same input order and checks as ActualYPositionConverter, so
    /// the two give identical results for identical bindings.
    /// </summary>
    public class AxisPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length > 2)
                if (values[0] is double && values[1] is double && values[2] is double)
                {
                    double p = (double)values[0];
                    double r = (double)values[1];
                    double o = (double)values[2];
                    return (p - o) * r;
                }
            return System.Windows.Data.Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Stores axis settings as attached properties on any DependencyObject; each value goes through
    /// the static Get/Set pair beside its field, which is the accessor pattern XAML needs for
    /// attached property syntax.
    /// </summary>
    public static class Axis
    {
        /// <summary>
        /// Value type of EnAutoX and EnAutoY, both of which default to Auto.
        /// </summary>
        public enum SettingMode
        {
            Auto,
            Manual
        }
        //auto scaling mode
        public static readonly DependencyProperty EnAutoXProperty = DependencyProperty.RegisterAttached("EnAutoX", typeof(SettingMode), typeof(Axis),new PropertyMetadata(SettingMode.Auto));
        /// <summary>
        /// Returns Auto when nothing was set on obj; the cast holds because the property is
        /// registered with type SettingMode.
        /// </summary>
        public static SettingMode GetEnAutoX(DependencyObject obj)
        {
            return (SettingMode)obj.GetValue(EnAutoXProperty);
        }

        public static void SetEnAutoX(DependencyObject obj, SettingMode value)
        {
            obj.SetValue(EnAutoXProperty, value);
        }

        /// <summary>
        /// Y-axis counterpart of EnAutoX, with the same Auto default.
        /// </summary>
        public static readonly DependencyProperty EnAutoYProperty = DependencyProperty.RegisterAttached("EnAutoY", typeof(SettingMode), typeof(Axis), new PropertyMetadata(SettingMode.Auto));
        public static SettingMode GetEnAutoY(DependencyObject obj)
        {
            return (SettingMode)obj.GetValue(EnAutoYProperty);
        }

        public static void SetEnAutoY(DependencyObject obj, SettingMode value)
        {
            obj.SetValue(EnAutoYProperty, value);
        }

        //related info of axis
        //max
        public static readonly DependencyProperty MaxXProperty = DependencyProperty.RegisterAttached("MaxX", typeof(double), typeof(Axis), new PropertyMetadata(10.0));
        /// <summary>
        /// With the registered defaults, each axis spans -10 to 10 until values are set.
        /// </summary>
        public static double GetMaxX(DependencyObject obj)
        {
            return (double)obj.GetValue(MaxXProperty);
        }

        public static void SetMaxX(DependencyObject obj, double value)
        {
            obj.SetValue(MaxXProperty, value);
        }

        //min
        public static readonly DependencyProperty MinXProperty = DependencyProperty.RegisterAttached("MinX", typeof(double), typeof(Axis), new PropertyMetadata(-10.0));
        public static double GetMinX(DependencyObject obj)
        {
            return (double)obj.GetValue(MinXProperty);
        }

        public static void SetMinX(DependencyObject obj, double value)
        {
            obj.SetValue(MinXProperty, value);
        }

        //index for label
        public static readonly DependencyProperty IndexXProperty = DependencyProperty.RegisterAttached("IndexX", typeof(double), typeof(Axis), new PropertyMetadata(2.0));
        /// <summary>
        /// Defaults to 2.0, as IndexY does.
        /// </summary>
        public static double GetIndexX(DependencyObject obj)
        {
            return (double)obj.GetValue(IndexXProperty);
        }

        public static void SetIndexX(DependencyObject obj, double value)
        {
            obj.SetValue(IndexXProperty, value);
        }

        //max
        public static readonly DependencyProperty MaxYProperty = DependencyProperty.RegisterAttached("MaxY", typeof(double), typeof(Axis), new PropertyMetadata(10.0));
        public static double GetMaxY(DependencyObject obj)
        {
            return (double)obj.GetValue(MaxYProperty);
        }

        public static void SetMaxY(DependencyObject obj, double value)
        {
            obj.SetValue(MaxYProperty, value);
        }

        //min
        public static readonly DependencyProperty MinYProperty = DependencyProperty.RegisterAttached("MinY", typeof(double), typeof(Axis), new PropertyMetadata(-10.0));
        public static double GetMinY(DependencyObject obj)
        {
            return (double)obj.GetValue(MinYProperty);
        }

        public static void SetMinY(DependencyObject obj, double value)
        {
            obj.SetValue(MinYProperty, value);
        }

        //index for label
        public static readonly DependencyProperty IndexYProperty = DependencyProperty.RegisterAttached("IndexY", typeof(double), typeof(Axis), new PropertyMetadata(2.0));
        public static double GetIndexY(DependencyObject obj)
        {
            return (double)obj.GetValue(IndexYProperty);
        }

        public static void SetIndexY(DependencyObject obj, double value)
        {
            obj.SetValue(IndexYProperty, value);
        }

        //text format of axis
        public static readonly DependencyProperty TextFormatXProperty = DependencyProperty.RegisterAttached("TextFormatX", typeof(string), typeof(Axis), new PropertyMetadata(""));
        /// <summary>
        /// Defaults to an empty string rather than null, as TextFormatY does.
        /// </summary>
        public static string GetTextFormatX(DependencyObject obj)
        {
            return (string)obj.GetValue(TextFormatXProperty);
        }

        public static void SetTextFormatX(DependencyObject obj, string value)
        {
            obj.SetValue(TextFormatXProperty, value);
        }

        //text format of axis
        public static readonly DependencyProperty TextFormatYProperty = DependencyProperty.RegisterAttached("TextFormatY", typeof(string), typeof(Axis), new PropertyMetadata(""));
        public static string GetTextFormatY(DependencyObject obj)
        {
            return (string)obj.GetValue(TextFormatYProperty);
        }

        public static void SetTextFormatY(DependencyObject obj, string value)
        {
            obj.SetValue(TextFormatYProperty, value);
        }
    }

    /// <summary>
    /// Returns the negated half of a bound double, so 8 becomes -4; any non-double input returns
    /// DoNothing, and ConvertBack is unsupported.
    /// </summary>
    public class HalfRadiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                double p = (double)value;
                return -p / 2;
            }
                return System.Windows.Data.Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
