using System.Windows;

namespace DalroZo
{
    /// <summary>
    /// The minimize button beside SmallFullScreenButton and SmallCancelButton: the same hover fade
    /// and properties as SmallCancelButton, with its own glyph from the theme.
    /// </summary>
    public class SmallMinimizeButton : SmallCancelButton
    {
        static SmallMinimizeButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SmallMinimizeButton), new FrameworkPropertyMetadata(typeof(SmallMinimizeButton)));
        }
    }
}
