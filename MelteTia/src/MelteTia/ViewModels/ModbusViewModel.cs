/*
 * Drives a Modbus sensor screen. It keeps one SenserUnit tile per bus unit in UnitPanel and one
 * plot series per unit, keyed by the unit's MAC, and turns button clicks into missions queued on
 * TerminalCore.Instance.cmdFlags. LoadedCommmand runs InitialSeries once; that wires the control
 * panel events, sets up the axes and starts a rescan. Units that the core then reports through
 * ModbusUnitListPropertyChanged are added by AddSensor on the UI thread. Each new reading appends
 * a point to its unit's series and rescales the Y axis to the largest visible magnitude. The
 * podcastmode flag, SelectedUnit and addresslist of free slave addresses are shared by the
 * selection, address and removal handlers, and the FlagEmptyed handlers finish queued
 * reconfigurations by clearing all units.
 */
using MVVM.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DalroZo;
using DalroZo.Graphic;
using DalroZo.Libraries.ObservableClass;
using MelteTia.Models;
using MelteTia.UserControls;
using MelteTia.UserControls.Modbus;

namespace MelteTia.ViewModels
{
    /// <summary>
    /// Bindable state for the view. Most setters raise PropertyChanged with their own name even
    /// when the value is unchanged; only ControlPanelAddressText, ControlPanelAddressFontSize and
    /// UnitSelectedMode compare first.
    /// </summary>
    public class ModbusViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds either PodcastControlPanel or SingleAddressControlPanel. Both panels are built
        /// once in the constructor and swapped here, so their event handlers stay attached across
        /// switches.
        /// </summary>
        private object _controlPanel;
        private PodcastControlPanel PodcastControlPanel;
        private SingleAddressControlPanel SingleAddressControlPanel;
        private Visibility _SenserPanelTitleBarVisibility;
        private Orientation _SenserPanalEndBarOrientation;
        private bool _PlugInMaskEnable;
        /// <summary>
        /// Set after the first load so InitialSeries, which attaches handlers to the panels and the
        /// core, runs only once however often the view is loaded.
        /// </summary>
        private bool p_isInit;
        /// <summary>
        /// The unit shown in single mode, or null when none is chosen. Cleared when edit mode
        /// starts or when the selected tile is clicked again.
        /// </summary>
        private SenserUnit SelectedUnit;
        /// <summary>
        /// Anchor for a Shift range: it gets the previous SelectedUnit at the start of each tile
        /// click.
        /// </summary>
        private SenserUnit PreviusSelectedUnit;
        private Visibility _SenserPanelTitleBarValue3Visibility;
        private bool _EnEdit;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The two scale pairs come from SizeChangedCommand and are never below 1; ScaleX2 and
        /// ScaleY2 are the larger pair and are bound to every tile.
        /// </summary>
        private double _scaleX = 1;
        public double ScaleX
        {
            get { return _scaleX; }
            set { _scaleX = value; OnPropertyChanged("ScaleX"); }
        }
        private double _scaleY = 1;
        public double ScaleY
        {
            get { return _scaleY; }
            set { _scaleY = value; OnPropertyChanged("ScaleY"); }
        }
        private double _scaleX2 = 1;
        public double ScaleX2
        {
            get { return _scaleX2; }
            set { _scaleX2 = value; OnPropertyChanged("ScaleX2"); }
        }
        private double _scaleY2 = 1;
        public double ScaleY2
        {
            get { return _scaleY2; }
            set { _scaleY2 = value; OnPropertyChanged("ScaleY2"); }
        }
        private double _SensorPanelWidth = 285;
        public double SensorPanelWidth
        {
            get { return _SensorPanelWidth; }
            set { _SensorPanelWidth = value; OnPropertyChanged("SensorPanelWidth"); }
        }

        private double _lineThickness = 2;
        public double LineThickness
        {
            get { return _lineThickness; }
            set { _lineThickness = value; OnPropertyChanged("LineThickness"); }
        }        

        /// <summary>
        /// Each series is reached through Plot.Series[MAC], using the key that AddSensor stores in
        /// the unit's MAC. Points sit at X 0 for the newest reading and lower X for older ones.
        /// </summary>
        private Plot _Plot = new Plot() { Background = Brushes.Transparent, Foreground = Brushes.White };
        public Plot Plot
        {
            get { return _Plot; }
            set { _Plot = value; OnPropertyChanged("Plot"); }
        }
        public RelayCommand SizeChangedCommand { get; set; }
        
        public RelayCommand UnloadedCommmand { get; set; }
        public RelayCommand LoadedCommmand { get; set; }
        private string _RecordButtonText = "REC";
        public string RecordButtonText
        {
            get { return _RecordButtonText; }
            set { _RecordButtonText = value; OnPropertyChanged("RecordButtonText"); }
        }
        public RelayCommand RecordCommmand { get; set; }
        /// <summary>
        /// Shows the elapsed record time on the record button. For example, 1 day 2 h 3 min 4 s
        /// gives "01.02:03:04", and 5 minutes gives "00:05:00".
        /// </summary>
        void Core_RecordTimerTick(object sender, EventArgs e)
        {
            // The sender must be a boxed TimeSpan; any other object makes this cast throw
            // InvalidCastException.
            TimeSpan ts = ((TimeSpan)sender);
            if (ts.Days > 0)
            {
                RecordButtonText = ts.ToString("dd\\.hh\\:mm\\:ss");
            }
            else
            {
                RecordButtonText = ts.ToString("hh\\:mm\\:ss");
            }
        }
        /// <summary>
        /// Header of the control panel: the language's podcast text, "Multi", or the selected
        /// unit's address text, set by the podcastmode setter.
        /// </summary>
        private string _ControlPanelAddressText = "Podcast";
        public string ControlPanelAddressText
        {
            get { return _ControlPanelAddressText; }
            set { if (_ControlPanelAddressText != value) { _ControlPanelAddressText = value; OnPropertyChanged("ControlPanelAddressText"); } }
        }
        private int _ControlPanelAddressFontSize = 18;
        public int ControlPanelAddressFontSize
        {
            get { return _ControlPanelAddressFontSize; }
            set { if (_ControlPanelAddressFontSize != value) { _ControlPanelAddressFontSize = value; OnPropertyChanged("ControlPanelAddressFontSize"); } }
        }
                
        public object ControlPanel
        {
            get { return _controlPanel; }
            set { _controlPanel = value; OnPropertyChanged("ControlPanel"); }
        }

        /// <summary>
        /// The order of this collection defines Shift ranges, and its first unit supplies the
        /// baud-rate index shown on load.
        /// </summary>
        private ObservableCollection<SenserUnit> _UnitPanel = new ObservableCollection<SenserUnit>();
        public ObservableCollection<SenserUnit> UnitPanel
        {
            get { return _UnitPanel; }
            set { _UnitPanel = value; OnPropertyChanged("UnitPanel"); }
        }
        public TerminalCore Core { get; set; }

        /// <summary>
        /// Free slave addresses for the change-to combo. Each key is hex text such as "0AH" and
        /// each value is the byte. Entries are inserted in ascending order and removed as units
        /// take them.
        /// </summary>
        ObservableList<KeyValuePair<string, byte>> addresslist = new ObservableList<KeyValuePair<string, byte>>();
        private Visibility _MaskVisibility = Visibility.Collapsed;
        /// <summary>
        /// The Core.MaxAddress value addresslist was last built for. Starting at 0, it makes the
        /// first load build the list unless MaxAddress is also 0.
        /// </summary>
        int maxaddress = 0;
        /// <summary>
        /// Shared flag bound to every tile's MinimizeMode, toggled by the two Expend commands.
        /// </summary>
        BindingObject<Boolean> EnMinimize = new BindingObject<bool>();

        /// <summary>
        /// The panels must exist before ControlPanel is set and before RescanCommand is assigned to
        /// the ReScan button, which is why they are created first.
        /// </summary>
        public ModbusViewModel()
        {
            Core = TerminalCore.Instance;
            PodcastControlPanel = new PodcastControlPanel(false);
            // These bindings take their source from TerminalCore.language, so the panel labels
            // follow whatever strings that object holds.
            PodcastControlPanel.SetBinding(PodcastControlPanel.AddressProperty, new Binding("Address") { Source = TerminalCore.language.Modbus });
            PodcastControlPanel.SetBinding(PodcastControlPanel.FactoryResetTextProperty, new Binding("FactoryReset") { Source = TerminalCore.language.Modbus });

            PodcastControlPanel.SetBinding(PodcastControlPanel.ReScanTextProperty, new Binding("ReScan") { Source = TerminalCore.language.Modbus });
            PodcastControlPanel.SetBinding(PodcastControlPanel.ScanProperty, new Binding("Scan") { Source = TerminalCore.language.Modbus });
            PodcastControlPanel.SetBinding(PodcastControlPanel.BaudRateTextProperty, new Binding("BaudRate") { Source = TerminalCore.language.Modbus });

            PodcastControlPanel.SetBinding(PodcastControlPanel.ReScanPopUpProperty, new Binding("ReScan") { Source = TerminalCore.language.Modbus.PopUp });
            PodcastControlPanel.SetBinding(PodcastControlPanel.FactoryResetPopUpProperty, new Binding("FactoryReset") { Source = TerminalCore.language.Modbus.PopUp });
            PodcastControlPanel.SetBinding(PodcastControlPanel.BaudRatePopUpProperty, new Binding("BaudRate") { Source = TerminalCore.language.AT.PopUp });

            // The single-address panel gets the same kind of text bindings. It is shown only when
            // exactly one unit is selected.
            SingleAddressControlPanel = new SingleAddressControlPanel();
            SingleAddressControlPanel.SetBinding(SingleAddressControlPanel.AddressProperty, new Binding("Address") { Source = TerminalCore.language.Modbus });
            SingleAddressControlPanel.SetBinding(SingleAddressControlPanel.DisplayProperty, new Binding("Display") { Source = TerminalCore.language.Modbus });
            SingleAddressControlPanel.SetBinding(SingleAddressControlPanel.ChangeToProperty, new Binding("ChangeTo") { Source = TerminalCore.language.Modbus });

            SingleAddressControlPanel.SetBinding(SingleAddressControlPanel.ChangeToPopUpProperty, new Binding("ChangeTo") { Source = TerminalCore.language.Modbus.PopUp });
            SingleAddressControlPanel.SetBinding(SingleAddressControlPanel.DisplayPopUpProperty, new Binding("Color") { Source = TerminalCore.language.Modbus.PopUp });

            this.ControlPanel = PodcastControlPanel;
            // Opens a Windows Forms colour dialog. On OK with a unit selected, it gives that unit
            // a new brush; the series line follows because AddSensor binds Lineground to
            // SensorBrush. Cancel, or no selected unit, changes nothing.
            SingleAddressControlPanel.Color.Click += delegate (object sender, RoutedEventArgs e)
            {
                System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
                if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var cc = colorDialog.Color;
                    if (SelectedUnit != null)
                    {
                        // Converts the System.Drawing colour to a WPF colour component by
                        // component, keeping its alpha.
                        SelectedUnit.SensorBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(cc.A, cc.R, cc.G, cc.B));
                        SingleAddressControlPanel.Color.Background = SelectedUnit.SensorBrush;
                        SingleAddressControlPanel.Color.BorderOpacity = 0.7;
                    }
                }
            };
            // With no units it only leaves edit mode. Otherwise, after an OK, it clears the
            // series, the tiles and the core's unit list, in that order, then leaves edit mode.
            // Cancel keeps everything.
            this.SenserPanelTitleBarClearCommand = new RelayCommand((o) =>
            {
                if (UnitPanel.Count < 1)
                {
                    SetEditMode(false);
                }
                else
                {
                    if (MessageBox.Show("Are you sure to Remove All the Sensor?", "Caution", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                    {
                        Plot.Series.Clear();
                        UnitPanel.Clear();
                        Core.ModbusClearUnit();
                        SetEditMode(false);
                    }
                }
            }, null);

            // Scales the view against a 580 x 450 reference size, using the smaller of the two
            // ratios. For example, 1160 x 675 gives 2 and 1.5, so ratio is 1.5 and ratio2 is 1.05;
            // LineThickness becomes 2.1 and the Y font 12.6. The parameter must be the
            // UserControl; any other value leaves uc null.
            SizeChangedCommand = new RelayCommand((o) =>
            {
                UserControl uc = o as UserControl;
                double ratioX = uc.ActualWidth / 580;
                double ratioY = uc.ActualHeight / 450;
                double ratio = Math.Min(ratioX, ratioY);
                double ratio2 = ratio * 0.7;
                // Both ratios are clamped to at least 1, so a small window never shrinks the
                // layout. At exactly 580 x 450, ratio2 is 0.7 and is raised to 1.
                if (ratio < 1)
                    ratio = 1;
                if (ratio2 < 1)
                    ratio2 = 1;
                ScaleX = ratio2;
                ScaleY = ratio2;
                ScaleX2 = ratio;
                ScaleY2 = ratio;
                LineThickness = 2 * ratio2;
                Plot.Axis.Y.FontSize.Object = 12 * (ratio2);
            }, null);
            // Toggles recording. Starting subscribes the tick handler so the button shows elapsed
            // time; stopping unsubscribes it and restores "REC". Removing with a new delegate
            // works because delegates with the same target and method compare equal.
            this.RecordCommmand = new RelayCommand((o) =>
            {
                if (Core.EnRecord)
                {
                    Core.RecordTimerTick -= new EventHandler(Core_RecordTimerTick);
                    RecordButtonText = "REC";
                    Core.EnRecord = false;
                }
                else
                {
                    Core.RecordTimerTick += new EventHandler(Core_RecordTimerTick);
                    Core.EnRecord = true;
                }
            }, null);
            // Replaces the built-in "Podcast" default with the language's podcast text.
            this.ControlPanelAddressText = TerminalCore.language.Modbus.Podcast;            
            // Runs on every load of the view. The two subscriptions added here are removed in
            // UnloadedCommmand, so the pair must stay balanced or each reading would be handled
            // twice.
            this.LoadedCommmand = new RelayCommand((o) =>
            {
                if (!p_isInit)
                {
                    InitialSeries();
                }
                p_isInit = true;
                Core.ModbusUnitListPropertyChanged += new PropertyChangedEventHandler(Core_ModbusUnitListPropertyChanged);
                Core.CurrentValue.PropertyChanged += new PropertyChangedEventHandler(CurrentValue_PropertyChanged);

                // The third value column is shown only when the core reports temperature enabled;
                // every tile binds its Visibility_Value3 to this property.
                if (Core.EnTemp)
                {
                    SenserPanelTitleBarValue3Visibility = Visibility.Visible;
                }
                else
                {
                    SenserPanelTitleBarValue3Visibility = Visibility.Collapsed;
                }


                // Rebuilds the free-address list only when MaxAddress changed. For example, a
                // MaxAddress of 0x12 gives 02H through 12H, minus any address a tile already uses.
                // Address 1 is never offered.
                if (maxaddress != Core.MaxAddress)
                {
                    addresslist.Clear();
                    for (byte i = 2; i <= Core.MaxAddress; i++)
                    {
                        string addressText = String.Empty;
                        // Two-digit hex with an H suffix: 31 gives "1FH", and 10 gives "0AH"
                        // through the leading zero in the else branch.
                        if (i > 0x0F)
                        {
                            addressText = i.ToString("X") + "H";
                        }
                        else
                        {
                            addressText = "0" + i.ToString("X") + "H";
                        }                        
                        bool inUse = false;
                        foreach (var item in UnitPanel)
                        {
                            if (item.SlaveAddress == i)
                            {
                                inUse = true;
                                break;
                            }
                        }
                        if (!inUse)
                        {
                            addresslist.Add(new KeyValuePair<string, byte>(addressText, i));
                        }
                    }
                    maxaddress = Core.MaxAddress;
                }
                // A nonzero AutoPlugInBaudRateMode locks the combo to that mode. The combo index
                // is the mode value minus 1, so mode 3 selects index 2, matching the plus 1 in
                // DropDownClosed.
                if (Core.AutoPlugInBaudRateMode != 0)
                {
                    PodcastControlPanel.BaudRate.IsEnabled = false;
                    PodcastControlPanel.BaudRate.SelectedIndex = Core.AutoPlugInBaudRateMode - 1;
                }
                else
                {
                    PodcastControlPanel.BaudRate.IsEnabled = true;
                    if (UnitPanel.Count > 0)
                    {
                        // With free baud-rate choice, the first tile's rate is shown; an empty
                        // panel shows index 0.
                        PodcastControlPanel.BaudRate.SelectedIndex = (int)(UnitPanel.OfType<SenserUnit>().First().BaudRateMode) - 1;
                    }
                    else
                    {
                        PodcastControlPanel.BaudRate.SelectedIndex = 0;
                    }
                }
                // In podcast mode the header text is read again from the language strings.
                if (podcastmode)
                {
                    ControlPanelAddressText = TerminalCore.language.Modbus.Podcast;
                }
                // IsStart stays true while the view is loaded; UnloadedCommmand sets it back to
                // false.
                Core.IsStart = true;
            }, null);
            this.UnloadedCommmand = new RelayCommand((o) =>
            {
                Core.ModbusUnitListPropertyChanged -= new PropertyChangedEventHandler(Core_ModbusUnitListPropertyChanged);
                Core.CurrentValue.PropertyChanged -= new PropertyChangedEventHandler(CurrentValue_PropertyChanged);
                Core.IsStart = false;
            }, null);            
            // Shows the mask, drops all units and series, and pauses through Thread.Delay.Delaym
            // before starting a scan. The handler is subscribed before RescanFlag is set, so the
            // end of the scan is caught by _RescanFlag_PropertyChanged, which hides the mask
            // again.
            this.RescanCommand = new RelayCommand((o) =>
            {
                MaskVisibility = Visibility.Visible;
                Plot.Series.Clear();
                UnitPanel.Clear();
                Core.ModbusClearUnit();
                Thread.Delay.Delaym(200);
                Core._ModbusRescanFlag.PropertyChanged += new PropertyChangedEventHandler(_RescanFlag_PropertyChanged);
                Core.RescanFlag = true;
            }, null);
            PodcastControlPanel.ReScan.Command = RescanCommand;
            // Assigning true runs the podcastmode setter, which deselects every tile, shows the
            // podcast panel and rescales the Y axis.
            this.PodcastCommand = new RelayCommand((o) =>
            {
                podcastmode = true;
            }, null);
            // Toggles edit mode through SetEditMode; entering it also clears the selection and
            // returns to podcast mode.
            this.EnEditCommmand = new RelayCommand((o) =>
            {
                SetEditMode(!EnEdit);
            }, null);
            // Checked minimizes all tiles through EnMinimize, hides the title bar and turns the
            // end bar vertical; the unchecked command reverses all three.
            this.ExpendCheckedCommand = new RelayCommand((o) =>
            {               
                EnMinimize.Object = true;
                SenserPanelTitleBarVisibility = Visibility.Collapsed;
                SenserPanalEndBarOrientation = Orientation.Vertical;
            }, null);
            this.ExpendUnCheckedCommand = new RelayCommand((o) =>
            {
                EnMinimize.Object = false;
                SenserPanelTitleBarVisibility = Visibility.Visible;
                SenserPanalEndBarOrientation = Orientation.Horizontal;
            }, null);
            // Podcast mode resets every unit; otherwise only the selected tiles are reset. Each
            // mission uses the unit's current address and baud rate.
            this.ResetCommand = new RelayCommand((o) =>
            {
                if (podcastmode)
                {
                    foreach (var item in UnitPanel)
                    {
                        Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.Reset, null);
                    }
                }
                else
                {
                    foreach (var item in UnitPanel)
                    {
                        if (item.IsSelected)
                        {
                            Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.Reset, null);
                        }
                    }
                }
            }, null);
            // For each targeted unit it queues a Mode mission with CurrentMode_t.NaN and then a
            // Reset, so the reset is queued after the mode change for the same unit.
            this.DCCommand = new RelayCommand((o) =>
            {
                if (podcastmode)
                {
                    foreach (var item in UnitPanel)
                    {
                        Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.Mode, IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t.NaN);
                        Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.Reset, null);
                    }
                }
                else
                {
                    foreach (SenserUnit item in UnitPanel)
                    {
                        if (item.IsSelected)
                        {
                            Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.Mode, IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t.NaN);
                            Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.Reset, null);
                        }
                    }
                }
            }, null);
            // Same targeting and order as DCCommand, but the Mode mission carries
            // CurrentMode_t.AC.
            this.ACCommand = new RelayCommand((o) =>
            {
                if (podcastmode)
                {
                    foreach (var item in UnitPanel)
                    {
                        Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.Mode, IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t.AC);
                        Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.Reset, null);
                    }
                }
                else
                {
                    foreach (SenserUnit item in UnitPanel)
                    {
                        if (item.IsSelected)
                        {
                            Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.Mode, IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t.AC);
                            Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.Reset, null);
                        }
                    }
                }
            }, null);
        }
        public Visibility SenserPanelTitleBarVisibility
        {
            get { return _SenserPanelTitleBarVisibility; }
            set { _SenserPanelTitleBarVisibility = value; OnPropertyChanged("SenserPanelTitleBarVisibility"); }
        }
        public Orientation SenserPanalEndBarOrientation
        {
            get { return _SenserPanalEndBarOrientation; }
            set { _SenserPanalEndBarOrientation = value; OnPropertyChanged("SenserPanalEndBarOrientation"); }
        }
        public RelayCommand SenserPanelTitleBarClearCommand { get; set; }
        public RelayCommand RescanCommand { get; set; }
        public RelayCommand NextedCommand { get; set; }
        /// <summary>
        /// Visible while a scan or queued reconfiguration is running; the rescan and FlagEmptyed
        /// handlers collapse it when they finish.
        /// </summary>
        public Visibility MaskVisibility
        {
            get { return _MaskVisibility; }
            set { _MaskVisibility = value; OnPropertyChanged("MaskVisibility"); }
        }


        /// <summary>
        /// Called once from LoadedCommmand. Calling it again would attach every panel and core
        /// handler a second time. It wires the panel events, configures the axes and starts the
        /// first scan.
        /// </summary>
        public void InitialSeries()
        {
            #region Setting ControlPanel Event
            // Factory reset asks for confirmation before queueing anything. It first forces
            // IsStart on if the core was stopped.
            PodcastControlPanel.FactoryReset.Click += delegate (object sender, RoutedEventArgs e)
            {
                if (!this.Core.IsStart)
                {
                    this.Core.IsStart = true;
                }
                if (MessageBox.Show(
                        "Are You Sure Want to Set All the Sensor on bus to Factory Initial(01H,9600 bps)?",
                        "Caution", MessageBoxButton.OKCancel, MessageBoxImage.Question,
                        MessageBoxResult.Cancel) != MessageBoxResult.OK)
                    return;
                // The end handler is attached before the missions are queued so the drain event
                // cannot be missed; the handler detaches itself.
                Core.FlagEmptyed += Core_FactoryResetEndEvent;
                // Queues, for address 0 and each baud-rate value 0 through 5, a change to address
                // 1 followed by a change to 9600.
                for (int i = 0; i < 6; i++)
                {
                    Core.cmdFlags.AddMisson(0, (TerminalCore.BaudRate_t)i,
                        TerminalCore.CommandMode_t.ChangeAddress, (byte) 1, 5);
                    Core.cmdFlags.AddMisson(0, (TerminalCore.BaudRate_t)i,
                        TerminalCore.CommandMode_t.BaudRate, TerminalCore.BaudRate_t.BR9600, 5);
                }

                MaskVisibility = Visibility.Visible;
            };
            // Applies the chosen baud rate once the drop-down closes. Index -1 means nothing is
            // chosen; otherwise the rate is the index plus 1, so index 0 maps to BaudRate_t value
            // 1.
            PodcastControlPanel.BaudRate.DropDownClosed += delegate (object sender, EventArgs e)
            {
                CustomComboBox cb = (CustomComboBox)sender;
                if (cb == null)
                    return;

                if (cb.SelectedIndex == -1)
                    return;
                TerminalCore.BaudRate_t baudrate = (TerminalCore.BaudRate_t)(cb.SelectedIndex + 1);
                if (MessageBox.Show("Are You Sure Want to Set the Sensors to " + baudrate + " ?", "Caution", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) != MessageBoxResult.OK)
                    return;
                // Core_FlagEmptyed runs when the queue drains; it asks for a repower and rescans.
                Core.FlagEmptyed += Core_FlagEmptyed;
                // Podcast mode targets every unit and other modes only the selected ones. Each
                // unit is addressed at its current rate.
                if (podcastmode)
                {
                    foreach (var item in UnitPanel)
                    {
                        Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.BaudRate, baudrate);
                    }
                }
                else
                {
                    foreach (var item in UnitPanel)
                    {
                        if (item.IsSelected)
                        {
                            Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.BaudRate, baudrate);
                        }
                    }
                }
                MaskVisibility = Visibility.Visible;
            };
            // The combo shows each pair's hex Key and yields its byte Value as SelectedValue.
            SingleAddressControlPanel.addrChange.ItemsSource = addresslist;
            SingleAddressControlPanel.addrChange.SelectedValuePath = "Value";
            SingleAddressControlPanel.addrChange.DisplayMemberPath = "Key";
            SingleAddressControlPanel.addrChange.SelectedIndex = -1;
            // A null SelectedValue, as after index -1, is ignored. Otherwise one ChangeAddress
            // mission is queued for SelectedUnit at its current address and rate. The combo sits
            // on the single-address panel, which is shown only when SelectedUnit is set.
            SingleAddressControlPanel.addrChange.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                CustomComboBox cb = sender as CustomComboBox;
                if (cb.SelectedValue == null)
                    return;
                Core.cmdFlags.AddMisson(this.SelectedUnit.SlaveAddress, this.SelectedUnit.BaudRateMode, TerminalCore.CommandMode_t.ChangeAddress, (byte)cb.SelectedValue);
            };
            // Keeps addresslist in step after an address change. mc.Addr is put back as free, and
            // the entry equal to mc.Data[2] is removed as taken. For example, a free list of 02H,
            // 04H, 07H with a unit moving from 05H to 04H becomes 02H, 05H, 07H.
            Core.SlaveAddressChanged += delegate (object sender, EventArgs e)
            {
                ModbusCmd_t mc = (ModbusCmd_t)sender;
                // Runs on the UI dispatcher because addresslist is the combo's ItemsSource.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {

                    string addressText = String.Empty;
                    if (mc.Addr > 0x0F)
                    {
                        addressText = mc.Addr.ToString("X") + "H";
                    }
                    else
                    {
                        addressText = "0" + mc.Addr.ToString("X") + "H";
                    }

                    bool inserted = false;
                    // Inserts before the first larger address, keeping the list ascending; if no
                    // entry is larger the address is appended.
                    for (int i = 0; i < addresslist.Count(); i++)
                    {
                        if (addresslist[i].Value > mc.Addr)
                        {
                            if (i > 0)
                            {
                                addresslist.AddAfter(addresslist[i - 1], new KeyValuePair<string, byte>(addressText, mc.Addr));
                            }
                            else
                            {
                                addresslist.AddFirst(new KeyValuePair<string, byte>(addressText, mc.Addr));
                            }
                            inserted = true;
                            break;
                        }
                    }
                    if (!inserted)
                    {
                        addresslist.Add(new KeyValuePair<string, byte>(addressText, mc.Addr));
                    }
                    // If no entry matches, the default pair with a null key and value 0 is what
                    // gets passed to Remove.
                    KeyValuePair<string, byte> removevalue = new KeyValuePair<string, byte>();
                    foreach (var item in addresslist)
                    {
                        if (item.Value == mc.Data[2])
                        {
                            removevalue = item;
                        }
                    }
                    addresslist.Remove(removevalue);
                }), null);
            };            
            #endregion
            #region Setting Plot Event
            // The axis settings are made between BeginInit and EndInit. The X axis spans the 30
            // steps that the data handlers shift points through, with its labels hidden.
            Plot.BeginInit();
            Plot.Axis.X.DockMode = AxisPlot.DockMode_t.Inner;
            Plot.Axis.X.TextVisibility = Visibility.Hidden;
            Plot.Axis.X.Color = Brushes.DarkGray;
            Plot.Axis.X.SetAxis(0, -30, 3);

            Plot.Axis.Y.DockMode = AxisPlot.DockMode_t.Inner;
            Plot.Axis.Y.MajorUnitLineLength = 3;
            Plot.Axis.Y.MajorUnitMode = AxisPlot.MajorUnitMode_t.Outter;
            Plot.Axis.Y.Color = Brushes.DarkGray;
            Plot.Axis.Y.HorizontalTextAlignment = HorizontalAlignment.Left;
            // Y labels show three decimals.
            Plot.Axis.Y.TextFormat = "F3";
            Plot.EndInit();

            // Starts the first scan the same way RescanCommand does, without its pause: subscribe
            // first, then set the flag.
            MaskVisibility = Visibility.Visible;
            Plot.Series.Clear();
            UnitPanel.Clear();
            Core.ModbusClearUnit();
            Core._ModbusRescanFlag.PropertyChanged += new PropertyChangedEventHandler(_RescanFlag_PropertyChanged);
            Core.RescanFlag = true;
            #endregion
        }

        /// <summary>
        /// Runs when the queue empties after a baud-rate change. It detaches itself first so it
        /// fires once per subscription. On the UI thread it stops the core while the repower
        /// message is shown, then clears all units and starts a new scan with the mask visible.
        /// </summary>
        private void Core_FlagEmptyed(object sender, EventArgs e)
        {
            Core.FlagEmptyed -= Core_FlagEmptyed;
            MaskVisibility = Visibility.Collapsed;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.Core.IsStart = false;
                MessageBox.Show(TerminalCore.language.Modbus.Repower);
                this.Core.IsStart = true;
                Plot.Series.Clear();
                UnitPanel.Clear();
                Core.ModbusClearUnit();
                SetEditMode(false);
                Core._ModbusRescanFlag.PropertyChanged += new PropertyChangedEventHandler(_RescanFlag_PropertyChanged);
                Core.RescanFlag = true;
                MaskVisibility = Visibility.Visible;
            }), null);
        }

        /// <summary>
        /// Runs when the factory-reset queue empties. It detaches itself, stops the core, clears
        /// every unit and series, and raises PlugInMaskEnable; unlike Core_FlagEmptyed it starts no
        /// rescan.
        /// </summary>
        private void Core_FactoryResetEndEvent(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {              
                this.MaskVisibility = Visibility.Collapsed;
                Core.FlagEmptyed -= Core_FactoryResetEndEvent;
                this.Core.IsStart = false;

                Plot.Series.Clear();
                UnitPanel.Clear();
                Core.ModbusClearUnit();
                SetEditMode(false);
                PlugInMaskEnable = true;
            }), null);
        }
        public bool PlugInMaskEnable
        {
            get { return _PlugInMaskEnable; }
            set { _PlugInMaskEnable = value; OnPropertyChanged("PlugInMaskEnable"); }
        }
        /// <summary>
        /// Acts only when the rescan flag turns false, meaning the scan has ended. It hides the
        /// mask and detaches itself so later flag changes are ignored. It then checks whether the
        /// units found share one baud rate.
        /// </summary>
        private void _RescanFlag_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BindingObject<bool> rescanflag = (BindingObject<bool>)sender;
            if (rescanflag != null && !rescanflag.Object)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MaskVisibility = Visibility.Collapsed;
                    Core._ModbusRescanFlag.PropertyChanged -= new PropertyChangedEventHandler(_RescanFlag_PropertyChanged);
                    // Mixed rates with an older unit on the bus offers to move every unit to 9600.
                    // Mixed rates otherwise offers the fastest rate found. In either case Cancel
                    // keeps the rates as they are and the mask stays hidden.
                    if (!Core.IsBuadRateTheSame)
                    {
                        if (Core.IsContainOldVersion)
                        {
                            if (MessageBox.Show("Detect different BaudRate Sensor on Bus.\n Please Press OK to Set all the Sensor on bus to Default BaudRate(9600 bps) for better Communication. or Press Cancel to run Compact Mode.", "Caution", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                            {
                                // Core_FlagEmptyed is attached before the missions so the drain,
                                // and the rescan it triggers, is not missed. The return keeps the
                                // mask visible until then.
                                Core.FlagEmptyed += Core_FlagEmptyed;
                                foreach (var item in UnitPanel)
                                {
                                    Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.BaudRate, TerminalCore.BaudRate_t.BR9600);
                                }
                                PodcastControlPanel.BaudRate.IsEnabled = false;
                                MaskVisibility = Visibility.Visible;
                                return;
                            }                                
                        }
                        else
                        {
                            // The fastest rate is the highest BaudRate_t value among the tiles,
                            // never below BR9600. Only tiles not already at it get a mission.
                            TerminalCore.BaudRate_t fastestbaudrate = TerminalCore.BaudRate_t.BR9600;
                            foreach (var item in UnitPanel)
                            {
                                if (item.BaudRateMode > fastestbaudrate)
                                {
                                    fastestbaudrate = item.BaudRateMode;
                                }
                            }
                            if (MessageBox.Show("Detect different BaudRate Sensor on Bus.\n Please Press OK to Set all the Sensor on bus to fastest BaudRate(" + fastestbaudrate + " bps) for better Communication. or Press Cancel to run Compact Mode.", "Caution", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                            {
                                Core.FlagEmptyed += Core_FlagEmptyed;
                                foreach (var item in UnitPanel)
                                {
                                    if (item.BaudRateMode != fastestbaudrate)
                                        Core.cmdFlags.AddMisson(item.SlaveAddress, item.BaudRateMode, TerminalCore.CommandMode_t.BaudRate, fastestbaudrate);
                                }
                                // The combo is enabled only when no automatic plug-in rate is set.
                                if (Core.AutoPlugInBaudRateMode == 0)
                                {
                                    PodcastControlPanel.BaudRate.IsEnabled = true;
                                }
                                MaskVisibility = Visibility.Visible;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // All units share one rate: the combo shows the highest value found. It is
                        // locked when an older unit is present, and otherwise unlocked unless an
                        // automatic rate is set.
                        TerminalCore.BaudRate_t fastestbaudrate = TerminalCore.BaudRate_t.BR9600;
                        foreach (var item in UnitPanel)
                        {
                            if (item.BaudRateMode > fastestbaudrate)
                            {
                                fastestbaudrate = item.BaudRateMode;
                            }
                        }
                        // Combo index is the BaudRate_t value minus 1, the inverse of the plus 1
                        // in DropDownClosed.
                        PodcastControlPanel.BaudRate.SelectedIndex = (int)fastestbaudrate - 1;
                        if (Core.IsContainOldVersion)
                        {
                            PodcastControlPanel.BaudRate.IsEnabled = false;
                        }
                        else
                        {
                            if (Core.AutoPlugInBaudRateMode == 0)
                            {
                                PodcastControlPanel.BaudRate.IsEnabled = true;
                            }
                        }
                    }
                }), null);
            }
        }
        /// <summary>
        /// One shared generator, so colours for units beyond address 9 keep varying between calls.
        /// </summary>
        private static readonly Random r = new Random();
        /// <summary>
        /// Addresses 1 through 9 get fixed colours. Any other address gets a random colour with
        /// each channel from 0 to 254, because Next(255) excludes 255.
        /// </summary>
        public SolidColorBrush getColor(MAC_Address_t MAC)
        {            
            switch (MAC.Address)
            {
                case 1: return Brushes.Red;                    
                case 2: return Brushes.Blue;
                case 3: return Brushes.Green;
                case 4: return Brushes.Magenta;
                case 5: return Brushes.Yellow;
                case 6: return Brushes.Orange;
                case 7: return Brushes.Orchid;
                case 8: return Brushes.Purple;
                case 9: return Brushes.Gray;
                default: return new SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)r.Next(255), (byte)r.Next(255), (byte)r.Next(255)));
            }
        }
        /// <summary>
        /// Defaults to podcast mode, in which every series is plotted and the podcast panel is
        /// shown.
        /// </summary>
        private bool _podcastmode = true;
        public bool podcastmode
        {
            get { return this._podcastmode; }
            // Every assignment rebuilds the panel and the Y range, even when the value is
            // unchanged. True deselects every tile, shows the podcast panel and scales to the
            // largest magnitude among connected units. False shows Multi or Single depending on
            // how many tiles are selected.
            set
            {
                if (value)
                {
                    ControlPanelAddressFontSize = 18;
                    ControlPanelAddressText = TerminalCore.language.Modbus.Podcast;
                    ControlPanel = this.PodcastControlPanel;
                    UnitSelectedMode = SelectedMode_t.Podcast;
                    double max = 0;
                    foreach (var item in UnitPanel)
                    {
                        if (item.IsSelected)
                        {
                            item.IsSelected = false;
                        }
                        if (item.IsConnected == SenserUnit.Status_t.Connected)
                        {
                            // Series are looked up by the unit's MAC key, so every tile in
                            // UnitPanel must still have its series.
                            foreach (var pg in Plot.Series[item.MAC].Data)
                            {
                                double absolute = Math.Abs(pg.Y);
                                if (absolute > max)
                                {
                                    max = absolute;
                                }
                            }

                        }
                    }

                    // Keeps a minimum range of ±0.1 with five steps per side. For example, a peak
                    // of 0.05 gives ±0.1 in steps of 0.02, and a peak of 2 gives ±2 in steps of
                    // 0.4 with no headroom.
                    if (max < 0.1)
                    {
                        Plot.Axis.Y.SetAxis(0.1, -0.1, 0.1 / 5);
                    }
                    else
                    {
                        Plot.Axis.Y.SetAxis(max, -max, max / 5);
                    }
                }
                else
                {
                    // Counting stops at two, since only one versus more than one matters.
                    int count = 0;
                    foreach (var item in UnitPanel)
                    {
                        if (item.IsSelected)
                        {
                            count++;
                            if (count > 1)
                            {
                                break;
                            }
                        }
                    }
                    if (count > 1)
                    {
                        // Several selected tiles share the podcast panel, with a larger "Multi"
                        // header.
                        ControlPanelAddressFontSize = 28;
                        ControlPanelAddressText = "Multi";
                        ControlPanel = this.PodcastControlPanel;
                        UnitSelectedMode = SelectedMode_t.Muitl;
                    }
                    else
                    {
                        // Single mode shows the one selected unit; a Shift range of one unit
                        // leaves SelectedUnit unset, so it is taken from the panel.
                        SelectedUnit = UnitPanel.FirstOrDefault(item => item.IsSelected) ?? SelectedUnit;
                        ControlPanelAddressFontSize = 36;
                        // SelectedUnit must be non-null here; with no tile selected and none
                        // remembered, this line throws.
                        SingleAddressControlPanel.Color.Background = SelectedUnit.SensorBrush;
                        SingleAddressControlPanel.Color.BorderOpacity = 0.7;
                        ControlPanelAddressText = SelectedUnit.AddressText;
                        ControlPanel = SingleAddressControlPanel;
                        UnitSelectedMode = SelectedMode_t.Single;

                        double max = 0;
                        foreach (var item in Plot.Series[SelectedUnit.MAC].Data)
                        {
                            double absolute = Math.Abs(item.Y);
                            if (absolute > max)
                            {
                                max = absolute;
                            }
                        }
                        // Single mode adds 10 percent headroom: a peak of 2 gives ±2.2 in steps of
                        // 0.44, while peaks below 0.1 still get ±0.1.
                        if (max < 0.1)
                        {
                            Plot.Axis.Y.SetAxis(0.1, -0.1, 0.1 / 5);
                        }
                        else
                        {
                            max *= 1.1;
                            Plot.Axis.Y.SetAxis(max, -max, max / 5);
                        }
                    }
                }
                // The field is stored only after the branches, then announced. The series
                // visibility converter therefore reads the new mode once the selection changes are
                // already in place.
                this._podcastmode = value;
                OnPropertyChanged("podcastmode");
            }
        }
        public Visibility SenserPanelTitleBarValue3Visibility
        {
            get { return _SenserPanelTitleBarValue3Visibility; }
            set { _SenserPanelTitleBarValue3Visibility = value; OnPropertyChanged("SenserPanelTitleBarValue3Visibility"); }
        }

        /// <summary>
        /// Builds a tile for one ModbusUnit and its plot series. The tile's address, rate, values,
        /// MAC and status are bound to the unit, so later reads such as p.SlaveAddress go through
        /// those bindings. Called on the UI thread from Core_ModbusUnitListPropertyChanged.
        /// </summary>
        public void AddSensor(ModbusUnit b)
        {
            SenserUnit p = new SenserUnit();
            // Every property change of the unit reaches B_PropertyChanged, which plots Value1
            // changes.
            b.PropertyChanged += B_PropertyChanged;
            p.SetBinding(SenserUnit.SlaveAddressProperty, b._Addr.Binding);
            p.SetBinding(SenserUnit.BaudRateModeProperty, b._baudrate_t.Binding);
            p.SetBinding(SenserUnit.Value1Property, b.Value1.Binding);
            p.SetBinding(SenserUnit.Value3Property, b.Value3.Binding);
            p.SetBinding(SenserUnit.MACProperty, b.MAC.Binding);
            p.SetBinding(SenserUnit.IsConnectedProperty, b.IsConnected.Binding);            
            
            // Queues a Mode mission with CurrentMode_t.NaN for the new unit, addressed at the
            // values just bound from it.
            Core.cmdFlags.AddMisson(p.SlaveAddress, p.BaudRateMode, TerminalCore.CommandMode_t.Mode, IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t.NaN);
            // The unit's address is taken out of the free-address list by removing the equal pair.
            addresslist.Remove(new KeyValuePair<string, byte>(p.AddressText, p.SlaveAddress));
            
            p.Visibility_Value2 = Visibility.Collapsed;
            // Tiles follow the view model's Value3 visibility and edit mode through bindings
            // rather than copies.
            p.SetBinding(SenserUnit.Visibility_Value3Property, new Binding() { Source = this, Path=new PropertyPath("SenserPanelTitleBarValue3Visibility")});

            p.SetBinding(SenserUnit.EnEditModeProperty, new Binding() { Source = this, Path = new PropertyPath("EnEdit") });
            p.SetBinding(SenserUnit.MinimizeModeProperty, EnMinimize.Binding);

            p.Margin = new Thickness(0, 0, 0, 2);

            #region Plot
            // Plot.Series.Add returns the new series key. Storing it in the unit's MAC updates
            // p.MAC through its binding, and p.MAC is used as the key for every later series
            // lookup here.
            b.MAC.Object = Plot.Series.Add();
            // The three bindings below are added in the order the converter reads them:
            // IsSelected, IsConnected, then podcastmode.
            MultiBinding mb = new MultiBinding();
            CustomMultiConverter<Visibility> cc = new CustomMultiConverter<Visibility>();
            // A series is visible when its tile is selected or podcast mode is on, and the unit's
            // status is not Unknow. Fewer than three values, or values of the wrong type, hide it.
            cc.converterFunc = new Func<object[], Visibility>((obs) =>
            {
                if (obs.Length > 2)
                {
                    if ((obs[0] is bool) && (obs[1] is SenserUnit.Status_t) && (obs[2] is bool))
                    {
                        bool IsSelected = (bool)obs[0];
                        SenserUnit.Status_t IsConnected = (SenserUnit.Status_t)obs[1];
                        bool podcastmode = (bool)obs[2];
                        if (IsSelected || podcastmode)
                        {
                            if (IsConnected != SenserUnit.Status_t.Unknow)
                            {
                                return Visibility.Visible;
                            }
                            else
                            {
                                return Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }
                    }
                }
                return Visibility.Collapsed;
            });
            mb.Converter = cc;
            Binding bind = new Binding();
            bind.Source = p;
            bind.Path = new PropertyPath(SenserUnit.IsSelectedProperty);
            mb.Bindings.Add(bind);
            bind = new Binding();
            bind.Source = p;
            bind.Path = new PropertyPath(SenserUnit.IsConnectedProperty);
            mb.Bindings.Add(bind);
            bind = new Binding();
            bind.Source = this;
            bind.Path = new PropertyPath("podcastmode");
            mb.Bindings.Add(bind);
            Plot.Series[p.MAC].SetBinding(Series.VisibilityProperty, mb);
            #endregion

            // Colour is picked from the MAC key, so the first nine series get fixed colours.
            p.SensorBrush = this.getColor(p.MAC);
            // New tiles start as Connecting until their bound status changes.
            p.IsConnected = SenserUnit.Status_t.Connecting;
            // Tiles use the larger scale pair from SizeChangedCommand.
            p.SetBinding(SenserUnit.ScaleXProperty, new Binding("ScaleX2") { Source = this });
            p.SetBinding(SenserUnit.ScaleYProperty, new Binding("ScaleY2") { Source = this });
            #region Event Set
            // Clicks are ignored in edit mode. A click on a unit with Unknow status only moves it to
            // Connecting. Shift selects the range between the previous and the current unit,
            // inclusive. With no earlier selection IndexOf gives -1, so the range starts at the
            // first unit. Ctrl keeps the other selections. Clicking the selected unit again
            // returns to podcast mode.
            p.PreviewMouseDown += delegate (object ss, System.Windows.Input.MouseButtonEventArgs ee)
            {
                if (EnEdit)
                    return;
                if (!(ss is SenserUnit cb))
                    return;
                if (SelectedUnit != null)
                {
                    // The anchor is saved before the click is processed, so a Shift click spans
                    // from the last plainly clicked tile.
                    PreviusSelectedUnit = SelectedUnit;
                }
                if (cb.IsConnected == SenserUnit.Status_t.Unknow)
                {
                    cb.IsConnected = SenserUnit.Status_t.Connecting;
                    return;
                }
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
                {
                    // For example, a previous tile at index 4 and a Shift click at index 1 select
                    // indexes 1 through 4 and clear all others.
                    int Now = this.UnitPanel.IndexOf(cb);
                    int Previous = this.UnitPanel.IndexOf(PreviusSelectedUnit);
                    int lower = Math.Min(Now, Previous);
                    int upper = Math.Max(Now, Previous);
                    foreach (var item in UnitPanel)
                    {
                        int index = this.UnitPanel.IndexOf(item);
                        if (index >= lower && index <= upper)
                        {
                            item.IsSelected = true;
                        }
                        else
                        {
                            item.IsSelected = false;
                        }
                    }
                    // SelectedUnit is left as it was after a Shift range; the podcastmode setter
                    // picks the single unit from the panel when needed.
                    podcastmode = false;
                    return;
                }
                // Without Ctrl, all other selections are cleared before this tile is toggled.
                if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl)))
                {
                    foreach (var item in UnitPanel)
                    {
                        if (item.IsSelected)
                        {
                            item.IsSelected = false;
                        }
                    }
                }
                if (cb == this.SelectedUnit)
                {
                    cb.IsSelected = false;
                    this.SelectedUnit = null;
                    this.podcastmode = true;
                }
                else
                {
                    this.SelectedUnit = cb;
                    cb.IsSelected = true;
                    podcastmode = false;
                }
            };
            // Removes the unit. It drops the series, returns the address to the free list in
            // ascending order, removes the tile, and tells the core to forget the unit. The last
            // removal also leaves edit mode.
            p.Clicked += delegate (object sender, RoutedEventArgs e)
            {
                SenserUnit senser = (SenserUnit)sender;
                Plot.Series.Remove(senser.MAC);
                bool inserted = false;
                for (int i = 0; i < addresslist.Count(); i++)
                {
                    if (addresslist[i].Value > senser.SlaveAddress)
                    {

                        if (i > 0)
                        {
                            addresslist.AddAfter(addresslist[i - 1], new KeyValuePair<string, byte>(senser.AddressText, senser.SlaveAddress));
                        }
                        else
                        {
                            addresslist.AddFirst(new KeyValuePair<string, byte>(senser.AddressText, senser.SlaveAddress));
                        }
                        inserted = true;
                        break;
                    }
                }
                if (!inserted)
                {
                    addresslist.Add(new KeyValuePair<string, byte>(senser.AddressText, senser.SlaveAddress));
                }

                // The tile is removed only after its MAC and address have been used above.
                UnitPanel.Remove(senser);
                Core.RemoveUnit(senser.SlaveAddress, senser.BaudRate);
                if (UnitPanel.Count < 1)
                {
                    SetEditMode(false);
                }
            };
            #endregion

            #region Plot Event Set
            // TwoWay binding keeps the series line colour equal to the tile's SensorBrush, so the
            // colour dialog recolours the line.
            Binding binding = new Binding("SensorBrush");
            binding.Source = p;
            binding.Mode = BindingMode.TwoWay;
            BindingOperations.SetBinding(Plot.Series[p.MAC], Series.LinegroundProperty, binding);
            Plot.Series[p.MAC].SetBinding(Series.LineThicknessProperty, new Binding("LineThickness") { Source = this });
            #endregion


            // Series show only their line, with no fill or value text.
            Plot.Series[p.MAC].FillVisibility = Visibility.Hidden;
            Plot.Series[p.MAC].FontVisibility = Visibility.Hidden;
            UnitPanel.Add(p);
            // Raised after the tile is in UnitPanel, with null event args.
            this.SensorAdded?.Invoke(this, null);
        }
        public event EventHandler SensorAdded;

        /// <summary>
        /// Reads the value and MAC on the raising thread, then plots only when the change is to
        /// Value1. The window keeps 31 points. With X running from -30 to 0, the oldest point is
        /// dropped, the rest shift to -30 through -1, and the new reading lands at 0.
        /// </summary>
        private void B_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ModbusUnit s = (ModbusUnit)sender;
            double data = s.Value1.Object.Current;
            MAC_Address_t MAC = s.MAC.Object;
            if (e.PropertyName == "Value1")
            {
                // Exceptions from the plotting block are caught and dropped, so a failed update
                // leaves the plot as it was.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        if (Plot.Series[MAC].Data.Count() > 30)
                        {
                            Plot.Series[MAC].Data.RemoveFirst();
                        }
                        foreach (PointF item in Plot.Series[MAC].Data)
                        {
                            item.X -= 1;
                        }
                        Plot.Series[MAC].Add(0, data);
                        double max = 0;
                        // Only visible series count toward the Y range. That range gets 10 percent
                        // headroom above 0.1, for example a peak of 1 gives ±1.1 in steps of 0.22.
                        foreach (var item in UnitPanel)
                        {
                            if (Plot.Series[item.MAC].Visibility == Visibility.Visible)
                            {
                                foreach (var pg in Plot.Series[item.MAC].Data)
                                {
                                    double absolute = Math.Abs(pg.Y);
                                    if (absolute > max)
                                    {
                                        max = absolute;
                                    }
                                }
                            }
                        }
                        if (max < 0.1)
                        {
                            Plot.Axis.Y.SetAxis(0.1, -0.1, 0.1 / 5);
                        }
                        else
                        {
                            max *= 1.1;
                            Plot.Axis.Y.SetAxis(max, -max, max / 5);
                        }
                    }
                    catch (Exception )
                    {
                    }
                }), null);
            }
        }

        /// <summary>
        /// Bound to every tile's EnEditMode; tile clicks are ignored while it is true.
        /// </summary>
        public bool EnEdit
        {
            get { return _EnEdit; }
            set
            {
                _EnEdit = value; OnPropertyChanged("EnEdit");
            }
        }
        public RelayCommand PodcastCommand { get; set; }
        public RelayCommand EnEditCommmand { get; set; }
        public RelayCommand ExpendCheckedCommand { get; set; }
        public RelayCommand ExpendUnCheckedCommand { get; set; }

        private void CustomRadioButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Entering edit mode clears SelectedUnit and switches to podcast mode, which deselects all
        /// tiles. Leaving it only clears the flag.
        /// </summary>
        public void SetEditMode(bool Enable)
        {
            this.EnEdit = Enable;
            if (EnEdit)
            {
                SelectedUnit = null;
                podcastmode = true;
            }
        }
        public RelayCommand ResetCommand { get; set; }

        /// <summary>
        /// Plots readings from the core's current value onto the tile with the same address and
        /// baud rate. TEMP readings are not plotted, but every visible series still counts toward
        /// the new Y range. The window keeps 31 points as in B_PropertyChanged, but this range has
        /// no 10 percent headroom.
        /// </summary>
        private void CurrentValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BindingObject<SignedCurrent> currentValue = (BindingObject<SignedCurrent>)sender;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                double max = 0;
                foreach (var item in UnitPanel)
                {
                    if ((item.SlaveAddress == currentValue.Object.ModbusUnit.Addr) && (item.BaudRate == currentValue.Object.ModbusUnit.BaudRate))
                    {
                        if (currentValue.Object.Sign != SignedCurrent.Sign_t.TEMP)
                        {
                            if (Plot.Series[item.MAC].Data.Count() > 30)
                            {
                                Plot.Series[item.MAC].Data.RemoveFirst();
                            }
                            foreach (PointF pg in Plot.Series[item.MAC].Data)
                            {
                                pg.X -= 1;
                            }
                            Plot.Series[item.MAC].Add(0, currentValue.Object.Current);
                        }
                    }

                    if (Plot.Series[item.MAC].Visibility == Visibility.Visible)
                    {
                        foreach (var pg in Plot.Series[item.MAC].Data)
                        {
                            double absolute = Math.Abs(pg.Y);
                            if (absolute > max)
                            {
                                max = absolute;
                            }
                        }
                    }
                }
                if (max < 0.1)
                {
                    Plot.Axis.Y.SetAxis(0.1, -0.1, 0.1 / 5);
                }
                else
                {
                    Plot.Axis.Y.SetAxis(max, -max, max / 5);
                }
            }), null);
        }

        /// <summary>
        /// The sender is the ModbusUnit to add. Tiles and series are created on the UI thread
        /// through the dispatcher.
        /// </summary>
        private void Core_ModbusUnitListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                AddSensor((ModbusUnit)sender);
            }), null);
        }

        public RelayCommand ACCommand { get; set; }

        public RelayCommand DCCommand { get; set; }
        /// <summary>
        /// Podcast means no tile is selected, Single exactly one and Muitl several; the podcastmode
        /// setter chooses among them.
        /// </summary>
        public enum SelectedMode_t {Single,Muitl,Podcast};
        private SelectedMode_t _UnitSelectedMode = SelectedMode_t.Podcast;
        /// <summary>
        /// Raised with the new mode as the sender and empty args.
        /// </summary>
        public event EventHandler UnitSelectedModeChanged;
        public SelectedMode_t UnitSelectedMode
        {
            get { return _UnitSelectedMode; }
            set
            {
                // Fires only on a real change; for example, setting Podcast while already in
                // Podcast raises neither event.
                if (_UnitSelectedMode != value)
                {
                    _UnitSelectedMode = value;
                    OnPropertyChanged("UnitSelectedMode");
                    this.UnitSelectedModeChanged?.Invoke(value, EventArgs.Empty);
                }
            }
        }
    }
}
