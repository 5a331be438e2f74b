using System.Windows;
using System.Windows.Controls;

namespace DalroZo
{
    /// <summary>
    /// A Button with a BorderOpacity. It keeps Button's own style and template, so it looks and
    /// reacts like a Button; that template draws the border without BorderOpacity.
    /// </summary>
    public class CustomButton : Button
    {
        public static readonly DependencyProperty
               BorderOpacityProperty = DependencyProperty.Register("BorderOpacity", typeof(double),
               typeof(CustomButton), new PropertyMetadata(1.0));

        public double BorderOpacity
        {
            get
            {
                return ((double)GetValue(BorderOpacityProperty));
            }
            set
            {
                SetValue(BorderOpacityProperty, value);
            }
        }
    }
}
