using System.Windows.Controls;

namespace DalroZo
{
    /// <summary>
    /// A ComboBox with ComboBox's own style and template.
    /// </summary>
    public class CustomComboBox : ComboBox
    {
    }
}
