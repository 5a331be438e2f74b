using System.Windows.Controls;

namespace DalroZo
{
    /// <summary>
    /// A TextBox with TextBox's own style and template.
    /// </summary>
    public class CustomTextBox : TextBox
    {
    }
}
