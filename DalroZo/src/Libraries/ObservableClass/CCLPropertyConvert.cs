using System;
using System.Globalization;
using System.Windows.Controls;

namespace DalroZo.Libraries.ObservableClass
{
    /// <summary>
    /// Adapts a delegate to a value converter; with no delegate or a value not of type T (V going
    /// back) it returns DoNothing, leaving the other side unchanged.
    /// </summary>
    public class CustomConverter<T, V> : System.Windows.Data.IValueConverter
    {
        public Func<T, V> converterFunc;
        /// <summary>
        /// The back delegate takes the target's V and gives the source's T.
        /// </summary>
        public Func<V, T> converterBackFunc;
      


      

        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (converterFunc != null && value is T typedValue)
            {
                return converterFunc(typedValue);
            }
            return System.Windows.Data.Binding.DoNothing;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (converterBackFunc != null && value is V typedValue)
            {
                return converterBackFunc(typedValue);
            }
            return System.Windows.Data.Binding.DoNothing;
        }
    }
    public class CustomMultiConverter<V> : System.Windows.Data.IMultiValueConverter
    {
        public Func<object[], V> converterFunc;
        public Func<V, object[]> converterBackFunc;

        /// <summary>
        /// Passes the raw value array unchanged, so the delegate must check types and unset values
        /// itself.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (converterFunc != null)
            {
                return converterFunc(values);
            }
            return System.Windows.Data.Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (converterBackFunc != null && value is V typedValue)
            {
                return converterBackFunc(typedValue);
            }
            else
            {
                // ConvertBack throws rather than returning DoNothing when no back delegate is set
                // or the value is not a V.
                throw new NotSupportedException();
            }
        }

    }

}
