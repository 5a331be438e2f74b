/*
 * Code-behind for the AT view that forwards Loaded, Unloaded, SizeChanged and baud-rate drop-down
 * events to commands on its ATViewModel and runs the view's own fade animations. Loaded subscribes
 * to the shared TerminalCore's IsConnected flag and Unloaded unsubscribes. Each change of that
 * flag shows or hides the Loader overlay on the UI thread. The start button's IsStart state sets
 * both its hover opacity and the Mask overlay, and starting sets IsConnected to true, the flag the
 * Loader handler reads.
 */
using System;
using System.ComponentModel;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using DalroZo;
using DalroZo.Libraries;
using DalroZo.Libraries.ObservableClass;
using MelteTia.ViewModels;

namespace MelteTia.Views
{
    /// <summary>
    /// ATView.xaml 的互動邏輯
    /// </summary>
    public partial class ATView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Read once from the DataContext set in XAML; it is null when that DataContext is not an
        /// ATViewModel, and each command-forwarding handler then does nothing.
        /// </summary>
        private ViewModels.ATViewModel vm;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Models.TerminalCore Core { get; set; } = Models.TerminalCore.Instance;
        public ATView()
        {
            InitializeComponent();
            vm = (DataContext as ViewModels.ATViewModel);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Subscribing here pairs with the unsubscribe in UserControl_Unloaded, so a view that is
        /// unloaded and loaded again holds one handler.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Core.IsConnected.PropertyChanged += IsConnected_PropertyChanged;
            if(vm != null && vm.LoadedCommmand.CanExecute(null))
            {
                vm.LoadedCommmand.Execute(sender);
            }
        }

        private void IsConnected_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Queues the Loader changes onto the UI thread at Send priority, whatever thread
            // raised the change.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                // sender is the Core.IsConnected object subscribed in UserControl_Loaded; its
                // Object holds the new connection state.
                var isConnected = (BindingObject<bool>)sender;
                if(isConnected != null)
                {
                    if (isConnected.Object)
                    {
                        // Connected: the Loader fades from 1 to 0 over 150 ms only if it is
                        // showing, then is collapsed; the 150 passed to Delaym matches the fade.
                        if (Loader.Visibility == Visibility.Visible)
                        {
                            UIAnimation.DoubleAnimation(Loader, OpacityProperty, 1, 0, new TimeSpan(0, 0, 0, 0, 150));
                        }
                        Thread.Delay.Delaym(150);
                        Loader.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // Disconnected: only a collapsed Loader is shown and faded from 0 to 1, so
                        // one already showing is left alone.
                        if (Loader.Visibility == Visibility.Collapsed)
                        {
                            Loader.Visibility = Visibility.Visible;
                            UIAnimation.DoubleAnimation(Loader, OpacityProperty, 0, 1, new TimeSpan(0, 0, 0, 0, 150));
                            Thread.Delay.Delaym(150);
                        }
                    }
                }
            }));
        }

        private void StartButton_MouseEnter(object sender, MouseEventArgs e)
        {
            var playButton = sender as PlayButton;
            // While started, the button rests invisible and fades in from 0 on hover; while
            // stopped it rests at 0.7 and rises to 1. MouseLeave reverses both.
            if(playButton.IsStart)
            {
                UIAnimation.DoubleAnimation(StartButton, OpacityProperty, 0, 1, new TimeSpan(0, 0, 0, 0, 500));
            }
            else
            {
                UIAnimation.DoubleAnimation(StartButton, OpacityProperty, 0.7, 1, new TimeSpan(0, 0, 0, 0, 500));
            }
        }

        private void StartButton_MouseLeave(object sender, MouseEventArgs e)
        {
            var playButton = sender as PlayButton;
            if (playButton.IsStart)
            {
                UIAnimation.DoubleAnimation(StartButton, OpacityProperty, 1, 0, new TimeSpan(0, 0, 0, 0, 500));
            }
            else
            {
                UIAnimation.DoubleAnimation(StartButton, OpacityProperty, 1, 0.7, new TimeSpan(0, 0, 0, 0, 500));
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if(vm !=null && vm.SizeChangedCommnad.CanExecute(null))
            {
                vm.SizeChangedCommnad?.Execute(sender);
            }
        }

        private void ComboBaudRate_DropDownClosed(object sender, EventArgs e)
        {
            // Only a closed drop-down sends AT+BR, so a baud rate the sensor reports back
            // (BaudRateSelectedIndex set by the view model) sends nothing.
            if (vm != null && vm.BaudRateCommmand.CanExecute(null))
            {
                vm.BaudRateCommmand.Execute(sender);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Core.IsConnected.PropertyChanged -= IsConnected_PropertyChanged;
            if(vm!=null && vm.UnloadedCommmand.CanExecute(null))
            {
                vm.UnloadedCommmand.Execute(sender);
            }
        }

        private void StartButton_IsStartChanged(object sender, RoutedEventArgs e)
        {
            var playButton = (sender as PlayButton);
            // Starting fades the Mask from 0.8 to 0, sets IsConnected to true and collapses the
            // Mask after the 300 ms fade. Stopping fades the Mask up to 0.8, leaves it visible and
            // collapses the Loader.
            if (playButton.IsStart)
            {
                Mask.Visibility = Visibility.Visible;
                UIAnimation.DoubleAnimation(Mask, OpacityProperty, 0.8, 0, new TimeSpan(0, 0, 0, 0, 300));
                Core.IsConnected.Object = true;
                Thread.Delay.Delaym(300);
                Mask.Visibility = Visibility.Collapsed;
            }
            else
            {
                Mask.Visibility = Visibility.Visible;
                UIAnimation.DoubleAnimation(Mask, OpacityProperty, 0, 0.8, new TimeSpan(0, 0, 0, 0, 300));

                Thread.Delay.Delaym(300);
                Loader.Visibility = Visibility.Collapsed;
            }
        }
    }
}
