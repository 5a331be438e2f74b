using System.Windows;
using System.Windows.Controls.Primitives;

namespace DalroZo
{
    /// <summary>
    /// An on/off switch: IsChecked true is on. Its theme template draws a track whose knob sits
    /// left when off and right when on.
    /// </summary>
    public class EnableButton : ToggleButton
    {
        /// <summary>
        /// Makes the switch look up the style keyed by its own type rather than the ToggleButton
        /// style.
        /// </summary>
        static EnableButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EnableButton), new FrameworkPropertyMetadata(typeof(EnableButton)));
        }
    }
}
