/*
 * Code-behind for the main window. It forwards size changes to the view model's command and pauses
 * the shared TerminalCore while the window is dragged. It closes itself when another process with
 * the same name is running, and it handles custom close, maximize-toggle and minimize buttons.
 */
using IO.Meter;
using IO.PowerSupply.EX_Teck;
using System.Windows;
using System.Windows.Input;
using MelteTia.Models;
using MelteTia.ViewModels;

namespace MelteTia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public TerminalCore core { get; set; }=TerminalCore.Instance;
        MelteTia.ViewModels.MainViewModel vm;
        public MainWindow()
        {
            InitializeComponent();
            // vm is null when the DataContext is not a MainViewModel, and the size handler then
            // does nothing.
            vm = this.DataContext as MelteTia.ViewModels.MainViewModel;
        }
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (vm != null)
            {
                if (vm.WindowSizeChanged.CanExecute(null))
                {
                    vm.WindowSizeChanged.Execute(sender);
                }
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                bool wasStarted = false;
                // DragMove blocks until the mouse button is released, so IsStart stays off for the
                // whole drag and is restored only if it was on before.
                if (core.IsStart) { this.core.IsStart = false; wasStarted = true; }
                this.DragMove();
                if (wasStarted) { this.core.IsStart = true; }
            }
        }
        private WindowState preState;
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            preState = this.WindowState;
            // The list includes this process itself, so a length above 1 means another copy is
            // running.
            var list = System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName);
            if (list.Length > 1)
            {
                MessageBox.Show("Application is already be executed.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
                return;
            }
        }
        private void SmallCancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SmallFullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState != WindowState.Maximized)
            {
                // Remembers the state before maximizing, so the next click restores that state
                // rather than a fixed one.
                this.preState = this.WindowState;
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.WindowState = this.preState;
            }
        }

        private void SmallMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState != WindowState.Minimized)
            {
                this.WindowState = WindowState.Minimized;
            }
        }
    }
}
