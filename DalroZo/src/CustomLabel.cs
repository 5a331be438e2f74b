using System.Windows;
using System.Windows.Controls;

namespace DalroZo
{
    /// <summary>
    /// A Label with a BorderOpacity. It keeps Label's own style and template, which draws the
    /// border without BorderOpacity.
    /// </summary>
    public class CustomLabel : Label
    {
        public static readonly DependencyProperty
               BorderOpacityProperty = DependencyProperty.Register("BorderOpacity", typeof(double),
               typeof(CustomLabel), new PropertyMetadata(1.0));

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
