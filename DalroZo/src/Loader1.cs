/*
 * A WPF control whose only member is a FillColor brush; its appearance comes from a default style
 * looked up by its own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace DalroZo
{
    public class Loader1 : Control
    {
        public static readonly DependencyProperty FillColorProperty;

        public Brush FillColor
        {
            get
            {
                return (Brush)GetValue(FillColorProperty);
            }
            set
            {
                SetValue(FillColorProperty,value);
            }
        }

        static Loader1()
        {
            // FillColor falls back to a white brush when neither code nor a style sets it.
            FillColorProperty = DependencyProperty.Register("FillColor", typeof(Brush), typeof(Loader1), new PropertyMetadata(Brushes.White));
            // This makes WPF look up a default style keyed to Loader1 rather than to the base
            // Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Loader1), new FrameworkPropertyMetadata(typeof(Loader1)));
        }
    }
}
