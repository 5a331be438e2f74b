/*
 * Code-behind for the I2C view that forwards Loaded, Unloaded and SizeChanged to commands on its
 * I2CViewModel and reacts to two view-model events. A unit mode change replays the control panel's
 * height reveal, and an added sensor scrolls the sensor list to its end. A mouse-down on the
 * sensor grid sets view-model state, and the expand button's click runs one of two expand
 * commands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalroZo;
using DalroZo.Libraries;
using MelteTia.Models;
using MelteTia.ViewModels;

namespace MelteTia.Views
{
    /// <summary>
    /// I2CView.xaml 的互動邏輯
    /// </summary>
    public partial class I2CView : UserControl
    {
        /// <summary>
        /// Taken from the XAML DataContext; the constructor subscribes to its events at once, so it
        /// must be an I2CViewModel by then.
        /// </summary>
        public ViewModels.I2CViewModel vm;
        public TerminalCore Core { get; set; } = TerminalCore.Instance;
        public I2CView()
        {
            InitializeComponent();
            vm = DataContext as ViewModels.I2CViewModel;
            vm.UnitSelectedModeChanged += (object sender, EventArgs e) =>
            {
                // ControlPanal starts at Height 66 in the XAML. Each mode change replays the reveal
                // from 0 to 66.
                UIAnimation.DoubleAnimation(ControlPanal, HeightProperty, 0, 66, new TimeSpan(0, 0, 0, 0, 150));
            };
            vm.SensorAdded += (object sender, EventArgs e) =>
            {
                SensorScrollViewer.ScrollToEnd();
            };
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm != null && vm.LoadedCommmand.CanExecute(null))
            {
                vm.LoadedCommmand.Execute(sender);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (vm != null && vm.UnloadedCommmand.CanExecute(null))
            {
                vm.UnloadedCommmand.Execute(sender);
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (vm != null && vm.SizeChangedCommand.CanExecute(null))
            {
                vm.SizeChangedCommand.Execute(sender);
            }
        }

        /// <summary>
        /// Preview events tunnel down, so this runs before child controls handle the press. A press
        /// over any unit panel or the expand button, or one made with either Ctrl or Shift held,
        /// leaves podcastmode unchanged; any other press sets it true.
        /// </summary>
        private void SenserGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            foreach (var unit in vm.UnitPanel)
            {
                if (unit.IsMouseOver)
                {
                    return;
                }
            }
            if (ExpendPanelButton.IsMouseOver)
            {
                return;
            }
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.RightShift) && !Keyboard.IsKeyDown(Key.LeftShift))
            {
                vm.podcastmode = true;
            }
        }

        /// <summary>
        /// A radio button never unchecks itself on a click, so the click toggles it here. The title
        /// bar is collapsed exactly while the panel is shrunk, so its visibility tells which
        /// command runs.
        /// </summary>
        private void ExpendPanelButton_Click(object sender, RoutedEventArgs e)
        {
            if (vm.SenserPanelTitleBarVisibility == Visibility.Visible)
            {
                ExpendPanelButton.IsChecked = true;
                vm.ExpendCheckedCommand.Execute(sender);
            }
            else
            {
                ExpendPanelButton.IsChecked = false;
                vm.ExpendUnCheckedCommand.Execute(sender);
            }
        }
    }
}
