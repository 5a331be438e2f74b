/*
 * Holds a nested value converter that shows a double as text using a settable numeric format
 * string, and parses edited text back into a double.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace DalroZo.Libraries.ObservableClass
{
    public static class CustomConverters
    {
        public class DoubleToStringConvertor : IValueConverter
        {
            /// <summary>
            /// The default "F3" gives three decimals, so 2.5 shows as "2.500". Setting the public
            /// Format property replaces it.
            /// </summary>
            string _format = "F3";
            public string Format
            {
                get { return _format; }
                set { _format = value; }
            }
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                double d;
                if (value is double)
                {
                    d = (double)value;
                    return d.ToString(Format);
                }
                else
                    return Binding.DoNothing;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                string s;
                // Non-string input returns Binding.DoNothing, which leaves the source unchanged.
                if ((s = value as string) != null)
                {
                    try
                    {
                        // Parses with the current thread culture, not the culture argument. Text
                        // that fails to parse, such as "abc" or an empty string, becomes NaN
                        // instead of raising a binding error.
                        return System.Convert.ToDouble(s);
                    }
                    catch (System.Exception)
                    {
                        return double.NaN;
                    }
                }
                else
                    return Binding.DoNothing;
            }
        }
    }
}
