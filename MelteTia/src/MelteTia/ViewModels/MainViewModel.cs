using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MVVM.Core;
using MelteTia.Models;
using MelteTia.Views;

namespace MelteTia.ViewModels
{
    /// <summary>
    /// Drives the main window: it loads the language, runs the auto detection at start and shows
    /// one view at a time. Each view is created once, on first use, because its view model
    /// attaches TerminalCore handlers that must not be attached twice.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public TerminalCore Core { get; set; } = TerminalCore.Instance;

        private double _scaleX = 1;
        public double ScaleX
        {
            get => _scaleX;
            set
            {
                _scaleX = value;
                OnPropertyChanged("ScaleX");
            }
        }
        private double _scaleY = 1;
        public double ScaleY
        {
            get => _scaleY;
            set
            {
                _scaleY = value;
                OnPropertyChanged("ScaleY");
            }
        }

        /// <summary>
        /// The view shown under the navigation buttons.
        /// </summary>
        public UserControl CurrentView
        {
            get => _CurrentView;
            set
            {
                _CurrentView = value;
                OnPropertyChanged("CurrentView");
            }
        }
        private UserControl _CurrentView;

        /// <summary>
        /// The COM detection mask covers the views while detecting (with the loader) and after a
        /// failed detection (with the fail text and the Retry and Skip buttons).
        /// </summary>
        public Visibility MaskVisibility
        {
            get => _MaskVisibility;
            set
            {
                _MaskVisibility = value;
                OnPropertyChanged("MaskVisibility");
            }
        }
        private Visibility _MaskVisibility = Visibility.Collapsed;
        public Visibility LoaderVisibility
        {
            get => _LoaderVisibility;
            set
            {
                _LoaderVisibility = value;
                OnPropertyChanged("LoaderVisibility");
            }
        }
        private Visibility _LoaderVisibility = Visibility.Visible;
        public Visibility FailVisibility
        {
            get => _FailVisibility;
            set
            {
                _FailVisibility = value;
                OnPropertyChanged("FailVisibility");
            }
        }
        private Visibility _FailVisibility = Visibility.Collapsed;

        private HomeView homeView;
        private ContinuousView continuousView;
        private ATView atView;
        private ModbusView modbusView;
        private I2CView i2cView;
        private SettingView settingView;

        public RelayCommand WindowSizeChanged { get; set; }
        public RelayCommand ContinuousCommand { get; set; }
        public RelayCommand ATCommand { get; set; }
        public RelayCommand ModbusCommand { get; set; }
        public RelayCommand I2CCommand { get; set; }
        public RelayCommand SettingCommand { get; set; }
        public RelayCommand GuideCommand { get; set; }
        public RelayCommand RetryCommand { get; set; }
        public RelayCommand SkipCommand { get; set; }

        /// <summary>
        /// The mode is set before the view is shown, so the view's Loaded starts the timer of
        /// that mode. Showing the view already shown does nothing: setting its mode again would
        /// stop its timers without a Loaded to start them again.
        /// </summary>
        private void Show(TerminalCore.FuncMode_t mode, UserControl view)
        {
            if (CurrentView == view) return;
            Core.FuncMode = mode;
            CurrentView = view;
        }

        public MainViewModel()
        {
            WindowSizeChanged = new RelayCommand((o) =>
            {
                if (o is Window window)
                {
                    // The same scale as the views: against a 580 × 450 reference, damped to 70%
                    // and never below 1.
                    double scale = Math.Min(window.ActualWidth / 580, window.ActualHeight / 450) * 0.7;
                    if (scale < 1) scale = 1;
                    ScaleX = scale;
                    ScaleY = scale;
                }
            }, null);

            ContinuousCommand = new RelayCommand((o) =>
            {
                if (continuousView == null) continuousView = new ContinuousView();
                Show(TerminalCore.FuncMode_t.Continuous, continuousView);
            }, null);
            ATCommand = new RelayCommand((o) =>
            {
                if (atView == null) atView = new ATView();
                Show(TerminalCore.FuncMode_t.AT, atView);
            }, null);
            ModbusCommand = new RelayCommand((o) =>
            {
                if (modbusView == null) modbusView = new ModbusView();
                Show(TerminalCore.FuncMode_t.Modbus, modbusView);
            }, null);
            I2CCommand = new RelayCommand((o) =>
            {
                if (i2cView == null) i2cView = new I2CView();
                Show(TerminalCore.FuncMode_t.I2C, i2cView);
            }, null);
            SettingCommand = new RelayCommand((o) =>
            {
                if (settingView == null) settingView = new SettingView();
                CurrentView = settingView;
            }, null);
            GuideCommand = new RelayCommand((o) =>
            {
                try
                {
                    Process.Start(Core.SelectedUserGuidePath);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }, null);
            RetryCommand = new RelayCommand((o) =>
            {
                Core.AutoDetectFlag = true;
            }, null);
            SkipCommand = new RelayCommand((o) =>
            {
                MaskVisibility = Visibility.Collapsed;
                CurrentView = homeView;
            }, null);

            // The language pack is loaded before any view is created, so the texts the view
            // models copy in their constructors are already in that language.
            Core.Init_Language();
            homeView = new HomeView();
            CurrentView = homeView;
            Core.AutoDetectStarted += Core_AutoDetectStarted;
            Core.AutoDetected += Core_AutoDetected;
            Core.AutoDetectFinished += Core_AutoDetectFinished;
            Core.AutoDetectFlag = true;
        }

        /// <summary>
        /// Detection also restarts when a mode loses its port. Home replaces the shown view, so
        /// the view of the detected mode is loaded again and its Loaded starts the run.
        /// </summary>
        private void Core_AutoDetectStarted(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal, new Action(() =>
                    {
                        CurrentView = homeView;
                        LoaderVisibility = Visibility.Visible;
                        FailVisibility = Visibility.Collapsed;
                        MaskVisibility = Visibility.Visible;
                    }));
        }

        /// <summary>
        /// Raised on the serial port's thread. The detection state tells what answered: 0 to 2 a
        /// line that came unasked (Continuous), 3 the reply to AT+VDD, 4 a Modbus reply and 6 an
        /// I2C reply.
        /// </summary>
        private void Core_AutoDetected(object sender, EventArgs e)
        {
            int state = Core._AutoDetectFlag.Object;
            Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal, new Action(() =>
                    {
                        MaskVisibility = Visibility.Collapsed;
                        switch (state)
                        {
                            case 0:
                            case 1:
                            case 2:
                                ContinuousCommand.Execute(null);
                                break;
                            case 3:
                                // PreStart makes the AT view start reading as soon as it loads.
                                if (atView == null) atView = new ATView();
                                (atView.DataContext as ATViewModel).PreStart = true;
                                ATCommand.Execute(null);
                                break;
                            case 4:
                                ModbusCommand.Execute(null);
                                break;
                            case 6:
                                I2CCommand.Execute(null);
                                break;
                        }
                    }));
        }

        /// <summary>
        /// No port and baud rate answered: the mask shows the fail text with Retry and Skip.
        /// </summary>
        private void Core_AutoDetectFinished(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal, new Action(() =>
                    {
                        LoaderVisibility = Visibility.Collapsed;
                        FailVisibility = Visibility.Visible;
                        MaskVisibility = Visibility.Visible;
                    }));
        }
    }
}
