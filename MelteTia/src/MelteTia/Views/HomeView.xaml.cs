/*
 * Code-behind for the home view, which only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelteTia.Views
{
    /// <summary>
    /// HomeView.xaml 的互動邏輯
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
