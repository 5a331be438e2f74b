using System.Windows;
using System.Windows.Controls;

namespace MelteTia.Views
{
    /// <summary>
    /// ContinuousView.xaml 的互動邏輯
    /// </summary>
    public partial class ContinuousView : UserControl
    {
        private ViewModels.ContinuousViewModel vm;
        public ContinuousView()
        {
            InitializeComponent();
            // The DataContext is created by the XAML, so it only exists after InitializeComponent.
            vm = (DataContext as ViewModels.ContinuousViewModel);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm != null && vm.LoadedCommmand.CanExecute(null))
            {
                vm.LoadedCommmand.Execute(sender);
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The view model measures this UserControl, so it is passed as the parameter.
            if (vm != null && vm.SizeChangedCommmand.CanExecute(null))
            {
                vm.SizeChangedCommmand.Execute(sender);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (vm != null && vm.UnloadedCommmand.CanExecute(null))
            {
                vm.UnloadedCommmand.Execute(sender);
            }
        }
    }
}
