using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalroZo;
using DalroZo.Libraries;
using MelteTia.Models;
using MelteTia.UserControls;
using MelteTia.ViewModels;

namespace MelteTia.Views
{
    /// <summary>
    /// ModbusView.xaml 的互動邏輯
    /// </summary>
    public partial class ModbusView : UserControl
    {
        public ViewModels.ModbusViewModel vm;

        public TerminalCore Core { get; set; } = TerminalCore.Instance;
        public ModbusView()
        {
            InitializeComponent();

            // The XAML creates the DataContext, so it is only set after InitializeComponent. The
            // subscriptions below throw if it is not a ModbusViewModel.
            vm = DataContext as ViewModels.ModbusViewModel;

            vm.UnitSelectedModeChanged += (object sender, EventArgs e) =>
            {
                // ControlPanal holds the control panel, the measurement, zeroing, AC and DC
                // controls and starts at Height 66. Each mode change replays the reveal from 0 to 66.
                UIAnimation.DoubleAnimation(ControlPanal, HeightProperty, 0, 66, new TimeSpan(0, 0, 0, 0, 150));
            };
            vm.SensorAdded += (object sender, EventArgs e) =>
            {
                SensorScrollViewer.ScrollToEnd();
            };
        }

        /// <summary>
        /// PreviewMouseDown tunnels, so this sees a click before the sensor units do. Clicks on a
        /// unit or on the expand button return early.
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
            if(ExpendPanelButton.IsMouseOver)
            {
                return;
            }
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.RightShift) && !Keyboard.IsKeyDown(Key.LeftShift))
            {
                vm.podcastmode = true;
            }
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
