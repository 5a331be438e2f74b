using System.Windows.Controls;

namespace DalroZo
{
    /// <summary>
    /// A RadioButton with RadioButton's own style and template.
    /// </summary>
    public class CustomRadioButton : RadioButton
    {
    }
}
