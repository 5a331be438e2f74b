/*
 * Label that shows a double formatted with a .NET format string. Changing either Value or
 * TextFormat rebuilds Content from both, so the order in which they are set does not matter; with
 * the default null format, ToString(null) uses the general format.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalroZo.Graphic
{
    public class Label_d:Label
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(Label_d),
            new PropertyMetadata(0.0, (sender, e) =>
            {
                var label=sender as Label_d;
                // Reads the current TextFormat so each new value keeps the chosen format.
                label.Content = ((double)e.NewValue).ToString(label.TextFormat);
            }));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty TextFormatProperty =
            DependencyProperty.Register("TextFormat", typeof(string), typeof(Label_d),
            new PropertyMetadata(null, (sender, e) =>
            {
                var label = sender as Label_d;
                label.Content = label.Value.ToString((string)e.NewValue);
            }));

        public string TextFormat
        {
            get { return (string)GetValue(TextFormatProperty); }
            set { SetValue(TextFormatProperty, value); }
        }
    }
}
