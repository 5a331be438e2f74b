/*
 * Drives a WPF sensor-bus screen: it keeps an ordered panel of sensor tiles, a live line plot with
 * one series per sensor, and a list of free bus addresses, and switches between three control
 * modes. Sensors come in through Core_ModbusUnitListPropertyChanged, which calls AddSensor on the
 * UI thread; AddSensor wires each ModbusUnit to a tile, a plot series and B_PropertyChanged, which
 * appends readings and rescales the Y axis. Mouse clicks on tiles set selection and then the
 * podcastmode setter, which picks the control panel, the mode and the axis range. LoadedCommmand
 * must run before sensors arrive, since it calls InitialSeries once and subscribes to the core's
 * events, and UnloadedCommmand undoes those subscriptions. Rescan and factory reset show
 * MaskVisibility until a one-shot core event or flag reports the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DalroZo.Libraries.ObservableClass;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using DalroZo;
using DalroZo.Graphic;
using MelteTia.Models;
using IO.Evnevio.DWCS;
using System.Windows.Media;
using MelteTia.UserControls;
using MelteTia.UserControls.Modbus;
using MVVM.Core;

namespace MelteTia.ViewModels
{
    public class I2CViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property. Most setters here call it
        /// unconditionally, so bindings refresh even when the value is unchanged; only the setters
        /// with an equality check skip it.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set to scale2 by SizeChangedCommand, so it is never below 1.0 after the first resize;
        /// ScaleY mirrors it.
        /// </summary>
        public double ScaleX
        {
            get
            {
                return _scaleX;
            }
            set
            {
                _scaleX = value;
                OnPropertyChanged(nameof(ScaleX));
            }
        }

        public double ScaleY
        {
            get
            {
                return _scaleY;
            }
            set
            {
                _scaleY = value;
                OnPropertyChanged(nameof(ScaleY));
            }
        }
        /// <summary>
        /// Set to the unreduced scale by SizeChangedCommand and bound into every SenserUnit's
        /// ScaleX in AddSensor; ScaleY2 feeds ScaleY the same way.
        /// </summary>
        public double ScaleX2
        {
            get
            {
                return _scaleX2;
            }
            set
            {
                _scaleX2 = value;
                OnPropertyChanged(nameof(ScaleX2));
            }
        }

        public double ScaleY2
        {
            get
            {
                return _scaleY2;
            }
            set
            {
                _scaleY2 = value;
                OnPropertyChanged(nameof(ScaleY2));
            }
        }

        /// <summary>
        /// Bound to the line thickness of every plot series created in AddSensor and recomputed as
        /// 2 × scale2 on resize, so the default of 2 matches a scale of 1.
        /// </summary>
        public double LineThickness
        {
            get
            {
                return _lineThickness;
            }
            set
            {
                _lineThickness = value;
                OnPropertyChanged(nameof(LineThickness));
            }
        }
        /// <summary>
        /// Shared terminal core singleton; every bus command, unit list event and status flag used
        /// here goes through it.
        /// </summary>
        public TerminalCore Core { get; set; } = TerminalCore.Instance;

        /// <summary>
        /// All scales start at 1.0 so tiles and fonts render at base size before the first
        /// SizeChangedCommand.
        /// </summary>
        private double _scaleX = 1.0;
        private double _scaleY =1.0;
        private double _scaleX2 =1.0;
        private double _scaleY2 =1.0;
        private double _lineThickness = 2;

        private object _controlPanel;
        /// <summary>
        /// Both panels are built once in the constructor and reused; the podcastmode setter swaps
        /// which one is assigned to ControlPanel.
        /// </summary>
        private PodcastControlPanel PodcastControlPanel;
        private SingleAddressControlPanel SingleAddressControlPanel;
        private bool _PlugInMaskEnable;
        /// <summary>
        /// The one unit shown in single mode, or null in podcast mode; the colour button, the
        /// address combo and the single branch of podcastmode all read it.
        /// </summary>
        private SenserUnit SelectedUnit;
        /// <summary>
        /// Anchor for Shift range selection: each tile click copies SelectedUnit here before the
        /// selection changes.
        /// </summary>
        private SenserUnit PreviusSelectedUnit;

        #region PlotProperty
        /// <summary>
        /// One plot for all sensors; each sensor owns a series keyed by its MAC value from
        /// Plot.Series.Add().
        /// </summary>
        private Plot _Plot = new Plot()
        {
            Background = Brushes.Transparent,
            Foreground = Brushes.White
        };
        public Plot Plot
        {
            get
            {
                return _Plot;
            }

            set
            {
                _Plot = value;
                OnPropertyChanged(nameof(Plot));
            }
        }

        /// <summary>
        /// Tile order in this collection is the order used for Shift range selection and for the
        /// first-sensor baud rate lookup on load.
        /// </summary>
        private ObservableCollection<SenserUnit> _UnitPanel = new ObservableCollection<SenserUnit>();

        public ObservableCollection<SenserUnit> UnitPanel
        {
            get
            {
                return _UnitPanel;
            }

            set
            {
                _UnitPanel = value;
                OnPropertyChanged(nameof(UnitPanel));
            }
        }
        #endregion
        #region command
        /// <summary>
        /// Free bus addresses, kept in ascending Value order with keys like "0AH", shown by the
        /// single-address combo; addresses in use by a tile are removed and freed ones put back in
        /// order.
        /// </summary>
        private ObservableList<KeyValuePair<string, byte>> addresslist = new ObservableList<KeyValuePair<string, byte>>();
        private int maxaddress = 16;
        #endregion

        #region EnedModeProperty
        /// <summary>
        /// One shared flag: every tile binds its minimize mode to it, so the expand toggle
        /// collapses or restores all tiles at once.
        /// </summary>
        private BindingObject<bool> EnMinimize = new BindingObject<bool>() ;
        private bool _EnEdit;
        /// <summary>
        /// Bound into each tile's edit mode; while true, tile mouse clicks are ignored so tiles can
        /// be removed instead of selected.
        /// </summary>
        public bool EnEdit
        {
            get
            {
                return _EnEdit;
            }
            set
            {
                _EnEdit = value;
                OnPropertyChanged(nameof(EnEdit));
            }
        }

        #endregion

        #region ControlPanel

        private SelectedMode_t _UnitSelectedMode = SelectedMode_t.Podcast;
        /// <summary>
        /// Only a real change stores the value, notifies and raises UnitSelectedModeChanged.
        /// </summary>
        public SelectedMode_t UnitSelectedMode
        {
            get
            {
                return _UnitSelectedMode;
            }
            set
            {
                if (_UnitSelectedMode != value)
                {
                    _UnitSelectedMode = value;
                    OnPropertyChanged(nameof(UnitSelectedMode));
                    // The event's sender is the new mode value, not this view model, so handlers
                    // must cast sender to SelectedMode_t.
                    UnitSelectedModeChanged?.Invoke(value, EventArgs.Empty);
                }
                
            }
        }
        public event EventHandler UnitSelectedModeChanged;
        public event EventHandler SensorAdded;
        /// <summary>
        /// Single shows one tile's panel, Muitl covers two or more selected tiles, Podcast covers
        /// the whole bus.
        /// </summary>
        public enum SelectedMode_t
        {
            Single,Muitl,Podcast
        }

        /// <summary>
        /// Starts in podcast mode, matching the initial PodcastControlPanel and the Podcast value
        /// of _UnitSelectedMode.
        /// </summary>
        private bool _podcastmode = true;

        //Command
        public RelayCommand ResetCommand { get; set; }
        public RelayCommand PodcastCommand { get; set; }
        public RelayCommand ACCommand { get; set; }
        public RelayCommand DCCommand { get; set; }

        public RelayCommand EnEditCommmand { get; set; }
        public RelayCommand ExpendCheckedCommand { get; set; }
        public RelayCommand ExpendUnCheckedCommand { get; set; }
        public RelayCommand SizeChangedCommand { get; set; }
        public RelayCommand UnloadedCommmand { get; set; }
        public RelayCommand LoadedCommmand { get; set; }

        public RelayCommand RescanCommand { get; set; }
        public RelayCommand SenserPanelTitleBarClearCommand { get; set; }

        public I2CViewModel()
        {
            // Builds the podcast panel and binds each of its text properties to the current
            // language strings, so the labels follow a language switch.
            PodcastControlPanel = new PodcastControlPanel(true);

            var bind1 = new Binding("Address")
            {
                Source = TerminalCore.language.I2C
            };
            PodcastControlPanel.SetBinding(PodcastControlPanel.AddressProperty, bind1);

            bind1 = new Binding("FactoryReset")
            {
                Source = TerminalCore.language.I2C
            };
            PodcastControlPanel.SetBinding(PodcastControlPanel.FactoryResetTextProperty, bind1);

            bind1 = new Binding("ReScan")
            {
                Source = TerminalCore.language.I2C
            };
            PodcastControlPanel.SetBinding(PodcastControlPanel.ReScanTextProperty, bind1);

            bind1 = new Binding("Scan")
            {
                Source = TerminalCore.language.I2C
            };
            PodcastControlPanel.SetBinding(PodcastControlPanel.ScanProperty, bind1);

            bind1 = new Binding("ReScan")
            {
                Source = TerminalCore.language.I2C.PopUp
            };
            PodcastControlPanel.SetBinding(PodcastControlPanel.ReScanPopUpProperty, bind1);

            bind1 = new Binding("FactoryReset")
            {
                Source = TerminalCore.language.I2C.PopUp
            };
            PodcastControlPanel.SetBinding(PodcastControlPanel.FactoryResetPopUpProperty, bind1);

            // Same pattern for the single-address panel; note that its display pop-up text binds
            // to the pop-up "Color" string.
            SingleAddressControlPanel = new SingleAddressControlPanel();
            bind1 = new Binding("Address")
            {
                Source = TerminalCore.language.I2C
            };
            SingleAddressControlPanel.SetBinding(SingleAddressControlPanel.AddressProperty, bind1);

            bind1 = new Binding("Display")
            {
                Source = TerminalCore.language.I2C
            };
            SingleAddressControlPanel.SetBinding(SingleAddressControlPanel.DisplayProperty, bind1);

            bind1 = new Binding("ChangeTo")
            {
                Source = TerminalCore.language.I2C
            };
            SingleAddressControlPanel.SetBinding(SingleAddressControlPanel.ChangeToProperty, bind1);

            bind1 = new Binding("ChangeTo")
            {
                Source = TerminalCore.language.I2C.PopUp
            };
            SingleAddressControlPanel.SetBinding(SingleAddressControlPanel.ChangeToPopUpProperty, bind1);

            bind1 = new Binding("Color")
            {
                Source = TerminalCore.language.I2C.PopUp
            };
            SingleAddressControlPanel.SetBinding(SingleAddressControlPanel.DisplayPopUpProperty, bind1);

            // Podcast panel is shown first, matching the default _podcastmode of true.
            ControlPanel = PodcastControlPanel;

            // Colour button opens a Windows Forms colour dialog; a chosen colour is applied only
            // when a unit is selected, otherwise it is dropped.
            SingleAddressControlPanel.Color.Click += (sender, e) =>
            {
                System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var c = dialog.Color;
                    if (SelectedUnit != null)
                    {
                        // Converts the System.Drawing colour channel by channel into a WPF brush;
                        // the series line follows because its brush is bound TwoWay to
                        // SensorBrush.
                        SelectedUnit.SensorBrush = new SolidColorBrush(Color.FromArgb(c.A,c.R, c.G, c.B));
                        SingleAddressControlPanel.Color.Background = SelectedUnit.SensorBrush;
                        SingleAddressControlPanel.Color.BorderOpacity = 0.7;
                    }
                    
                }
            };

            // Clear-all command: with no tiles it just leaves edit mode; otherwise, after OK, it
            // removes every series, tile and core unit and then leaves edit mode.
            SenserPanelTitleBarClearCommand = new RelayCommand((o) =>
            {
                if (UnitPanel.Count < 1)
                {
                    SetEditMode(false);
                    return;
                }
                if (MessageBox.Show("Are you sure to Remove All the Sensor?", "Caution", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                {
                    Plot.Series.Clear();
                    UnitPanel.Clear();
                    Core.I2CClearUnit();
                    SetEditMode(false);
                }
            }, null);

            // Forces podcast mode, which deselects all tiles through the podcastmode setter.
            PodcastCommand = new RelayCommand((O)=> 
            {
                podcastmode = true;
            },null);
            
            EnEditCommmand = new RelayCommand((O) =>
            {
                SetEditMode(!EnEdit);
            }, null);

            // In podcast mode every listed unit gets a Reset mission; otherwise only selected
            // units do.
            RescanCommand = new RelayCommand((o) =>
            {
                if (podcastmode)
                {
                    foreach (SenserUnit u in UnitPanel)
                    {
                        Core.cmdFlags.AddMisson(u.SlaveAddress, TerminalCore.CommandMode_t.Reset, null);
                    }
                }
                else
                {
                    foreach (SenserUnit u in UnitPanel)
                    {
                        if (u.IsSelected)
                        {
                            Core.cmdFlags.AddMisson(u.SlaveAddress, TerminalCore.CommandMode_t.Reset, null);
                        }
                    }
                }

            }, null);
            // Same target choice as the rescan logic: all units in podcast mode, only selected
            // units otherwise, each queued as a Reset mission.
            ResetCommand = new RelayCommand((o) =>
            {
                if (podcastmode)
                {
                    foreach(SenserUnit u in UnitPanel)
                    {
                        Core.cmdFlags.AddMisson(u.SlaveAddress, TerminalCore.CommandMode_t.Reset, null);
                    }
                }
                else
                {
                    foreach(SenserUnit u in UnitPanel)
                    {
                        if(u.IsSelected)
                        {
                            Core.cmdFlags.AddMisson(u.SlaveAddress, TerminalCore.CommandMode_t.Reset, null);
                        }
                    }
                }
            }, null);
            // Runs on each load of the view; the series setup and event wiring in InitialSeries
            // happen only on the first load.
            LoadedCommmand = new RelayCommand((o) =>
            {
                if (p_isInit == false)
                {
                    InitialSeries();
                }
                p_isInit = true;
                
                // Paired with the removal in UnloadedCommmand so new units are only turned into
                // tiles while the view is loaded.
                Core.ModbusUnitListPropertyChanged += Core_ModbusUnitListPropertyChanged;


                // A nonzero auto mode fixes the baud combo at index mode − 1 and disables it; mode
                // 3, for example, selects index 2.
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
                        // With no fixed mode, the combo follows the first listed sensor's
                        // BaudRateMode, less one as the index. It falls back to the first
                        // entry when the panel is empty.
                        PodcastControlPanel.BaudRate.SelectedIndex = (int)(UnitPanel.OfType<SenserUnit>().First().BaudRateMode) - 1;
                    }
                    else
                    {
                        PodcastControlPanel.BaudRate.SelectedIndex = 0;
                    }
                    
                }

                // The demo flag is reset to false before subscribing, so the demo mask is shown
                // until the core sets the flag true again.
                Core._DemoBoardDetectionFlag.Object = false;
                Core.IsStart = true;

                // Restores the podcast label on reload in case the language changed while
                // unloaded.
                if(podcastmode)
                {
                    ControlPanelAddressText = TerminalCore.language.I2C.Podcast;
                }
                Core._DemoBoardDetectionFlag.PropertyChanged += _DemoBoardDetectionFlag_PropertyChanged;

                if (Core._DemoBoardDetectionFlag.Object==false)
                {
                    DemoMaskVisibility = Visibility.Visible;
                }
            }, null);

            // Undoes the unit list and demo flag subscriptions made on load and stops the core.
            UnloadedCommmand = new RelayCommand((o) =>
            {
                Core.ModbusUnitListPropertyChanged -= Core_ModbusUnitListPropertyChanged;
                Core.IsStart = false;


                Core._DemoBoardDetectionFlag.PropertyChanged -= _DemoBoardDetectionFlag_PropertyChanged;

            }, null);
           
            // Collapsing stacks the end bar vertically and hides the title bar; all tiles minimise
            // through the shared EnMinimize binding.
            ExpendCheckedCommand = new RelayCommand((o) =>
               { EnMinimize.Object = true;
                    SenserPanelTitleBarVisibility = Visibility.Collapsed;
                    SenserPanalEndBarOrientation = Orientation.Vertical; },
               null);

            ExpendUnCheckedCommand = new RelayCommand((o) => {
                EnMinimize.Object = false;

                SenserPanelTitleBarVisibility = Visibility.Visible;
                SenserPanalEndBarOrientation = Orientation.Horizontal;
            }, null);

            // The handler reads RescanCommand at click time, so the button runs whichever command
            // is assigned last in this constructor.
            PodcastControlPanel.ReScan.Click += (sender, e) =>
            {
                if (RescanCommand != null && RescanCommand.CanExecute(null))
                {
                    RescanCommand.Execute(null);
                }
            };

            

            // This assignment replaces the RescanCommand created above: it clears every series,
            // tile and core unit, shows the mask, subscribes the one-shot flag handler and then
            // raises the core's rescan flag.
            RescanCommand = new RelayCommand((o) =>
            {
                MaskVisibility = Visibility.Visible;
                Plot.Series.Clear();
                UnitPanel.Clear();
                Core.I2CClearUnit();
                Thread.Delay.Delaym(200);
                // Subscribing before setting RescanFlag ensures the flag's return to false is seen
                // and hides the mask.
                Core._I2CRescanFlag.PropertyChanged += _RescanFlag_PropertyChanged;
                Core.RescanFlag = true;
            }, null);
            // Expects the command parameter to be the UserControl being resized; scale fits a
            // 580×450 design size.
            SizeChangedCommand = new RelayCommand((o) =>
            {
                var p_uc = (o as UserControl);
                {
                    // Example: 1160×900 gives xscale 2 and yscale 2, so scale 2 and scale2 1.4;
                    // LineThickness becomes 2.8 and the Y font 16.8.
                    double xscale = (p_uc.ActualWidth) / 580.0;
                    double yscale = (p_uc.ActualHeight) / 450.0;

                    double scale = Math.Min(xscale, yscale);
                    double scale2 = scale * 0.7;
                    // Both factors are clamped to at least 1, so the layout only grows: 800×450
                    // gives scale 1 and scale2 0.7, raised to 1.
                    if (scale < 1.0)
                        scale = 1.0;
                    if (scale2 < 1.0)
                        scale2 = 1.0;
                    ScaleX = scale2;
                    ScaleY = scale2;
                    ScaleX2 = scale;
                    ScaleY2 = scale;
                    LineThickness = 2 * scale2;

                    // Axis is checked for null so a resize before InitialSeries does not touch
                    // axis fonts.
                    if(Plot.Axis!=null)
                    {
                        Plot.Axis.Y.FontSize.Object = 12 * scale2;
                    }
                    
                }
            }, null);

            PodcastControlPanel.ReScan.Click += ReScan_Click;

            // Toggles recording: when stopping it unsubscribes the tick and resets the label to
            // "REC" before turning recording off; when starting, the tick handler replaces the
            // label with elapsed time.
            RecordCommmand = new RelayCommand((o) =>
            {
                if (Core.EnRecord)
                {
                    Core.RecordTimerTick -= Core_RecordTimerTick;
                    RecordButtonText = "REC";
                    Core.EnRecord = false;
                    return;
                }
                Core.RecordTimerTick += Core_RecordTimerTick;
                Core.EnRecord = true;
            }, null);

            // UnitPanel is still empty here, so every address from AddrCombo goes into the free
            // list.
            ControlPanelAddressText = TerminalCore.language.I2C.Podcast;
            addresslist.Clear();
            foreach (byte b in Core.AddrCombo)
            {
                string str = "";
                // Pads to two hex digits: 10 gives "0AH", 83 gives "53H".
                if (b > 15)
                {
                    str = string.Format("{0:X}H", b);
                }
                else
                {
                    str = string.Format("0{0:X}H", b);
                }

                bool isexist = false;
                foreach (SenserUnit s in UnitPanel)
                {
                    if (s.SlaveAddress == b)
                    {
                        isexist = true;
                        break;
                    }
                }
                if (!isexist)
                    addresslist.Add(new KeyValuePair<string, byte>(str, b));
            }
        }

        /// <summary>
        /// Wires the panels to the core, configures the plot axes and starts the first rescan;
        /// LoadedCommmand calls it once because each call would add another set of handlers.
        /// </summary>
        public void InitialSeries()
        {
            // Factory reset: after OK it rebuilds the free address list, waits for the core's
            // FlagEmptyed event and queues an address change for address 0 to 83 (0x53, the 53H in
            // the prompt).
            PodcastControlPanel.FactoryReset.Click +=(sender,e)=> 
            {
                if(System.Windows.MessageBox.Show("Are You Sure Want to Set All the Sensor on bus to Factory Initial(53H)?","Caution", System.Windows.MessageBoxButton.OKCancel,System.Windows.MessageBoxImage.Question,System.Windows.MessageBoxResult.Cancel)!= System.Windows.MessageBoxResult.OK)
                {
                    return;
                }
                // Rebuilt from AddrCombo, skipping addresses still held by a tile, so the list is
                // consistent before the bus is reset.
                addresslist.Clear();
                foreach (byte b in Core.AddrCombo)
                {
                    string str="";
                    if(b>15)
                    {
                        str = string.Format("{0:X}H", b);
                    }
                    else
                    {
                        str = string.Format("0{0:X}H", b);
                    }

                    bool isexist = false;
                    foreach(SenserUnit s in UnitPanel)
                    {
                        if(s.SlaveAddress==b)
                        {
                            isexist = true;
                            break;
                        }
                    }
                    if(!isexist)
                        addresslist.Add(new KeyValuePair<string, byte>(str, b));
                }


                // Subscribed before queuing the mission so the end of the reset is not missed; the
                // handler unsubscribes itself.
                Core.FlagEmptyed += Core_FactoryResetEndEvent;
                Core.cmdFlags.AddMisson(0,TerminalCore.CommandMode_t.ChangeAddress,(byte)83,5);
                MaskVisibility = Visibility.Visible;
            };

            // The combo shows each pair's "XXH" key and yields its byte value; index −1 starts
            // with nothing selected.
            SingleAddressControlPanel.addrChange.ItemsSource = addresslist;
            SingleAddressControlPanel.addrChange.SelectedValuePath = "Value";
            SingleAddressControlPanel.addrChange.DisplayMemberPath = "Key";
            SingleAddressControlPanel.addrChange.SelectedIndex = -1;
            
            // A null SelectedValue, as when the selection is cleared, sends nothing; otherwise the
            // selected unit is told to move to the chosen address.
            SingleAddressControlPanel.addrChange.SelectionChanged += (sender, e) =>
            {
                CustomComboBox cmb = sender as CustomComboBox;
                if (cmb.SelectedValue == null)
                {
                    return;
                }
                Core.cmdFlags.AddMisson(SelectedUnit.SlaveAddress,TerminalCore.CommandMode_t.ChangeAddress, (byte)((ComboBox)sender).SelectedValue);
            };

            // The core passes the old and new address as a two-byte array in sender: pair[0] is
            // freed back into the list and pair[1] is taken out.
            Core.I2CSlaveAddressChanged += (sender, e) =>
            {
                var pair = (byte[])sender;
                // Invoke runs the list update on the UI thread and blocks the raising thread until
                // it is done.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    string str = "";
                    if (pair[0] > 15)
                    {
                        str = string.Format("{0:X}H", pair[0]);
                    }
                    else
                    {
                        str = string.Format("0{0:X}H", pair[0]);
                    }
                    bool isadded = false;
                    // Sorted insert before the first larger value: with 10, 20, 30 and a freed 25,
                    // i stops at 2 and 25 goes after 20; a value larger than all is appended.
                    for (int i = 0; i < addresslist.Count(); i++)
                    {
                        if (addresslist[i].Value > pair[0])
                        {
                            if (i > 0)
                                addresslist.AddAfter(addresslist[i - 1], new KeyValuePair<string, byte>(str, pair[0]));
                            else
                                addresslist.AddFirst(new KeyValuePair<string, byte>(str, pair[0]));
                            isadded = true;
                            break;
                        }
                    }
                    if (!isadded)
                        addresslist.Add(new KeyValuePair<string, byte>(str, pair[0]));
                    // The last entry whose value equals the new address is removed; if none
                    // matches, removeitem stays the default pair.
                    KeyValuePair<string, byte> removeitem = new KeyValuePair<string, byte>();
                    foreach ( KeyValuePair<string, byte> p_item in addresslist)
                    {
                        if(p_item.Value==pair[1])
                        {
                            removeitem = p_item;
                        }
                    }
                    addresslist.Remove(removeitem);
                }));
            };

            // Axis setup is grouped between BeginInit and EndInit so the plot applies it as one
            // change.
            Plot.BeginInit();
            Plot.Axis.X.DockMode = AxisPlot.DockMode_t.Inner;
            Plot.Axis.X.TextVisibility = Visibility.Collapsed;
            Plot.Axis.X.Color = Brushes.DarkGray;
            // X runs from 0 to −30 in steps of 3, matching the 31-point window B_PropertyChanged
            // keeps, newest at 0.
            Plot.Axis.X.SetAxis(0, -30, 3);
            Plot.Axis.Y.DockMode = AxisPlot.DockMode_t.Outter;
            Plot.Axis.Y.MajorUnitLineLength = 3;
            Plot.Axis.Y.MajorUnitMode = AxisPlot.MajorUnitMode_t.Outter;
            Plot.Axis.Y.Color = Brushes.DarkGray;
            Plot.Axis.Y.HorizontalTextAlignment = HorizontalAlignment.Left;
            // Y labels use three decimals, fitting the ±0.1 minimum range.
            Plot.Axis.Y.TextFormat = "F3";
            Plot.EndInit();

            // First scan: clears any state, shows the mask and raises the rescan flag; the
            // one-shot flag handler hides the mask when the core lowers it.
            MaskVisibility = Visibility.Visible;
            Plot.Series.Clear();
            UnitPanel.Clear();
            Core.I2CClearUnit();
            Core._I2CRescanFlag.PropertyChanged += _RescanFlag_PropertyChanged;
            Core.RescanFlag = true;
        }

        /// <summary>
        /// Shows the demo mask while the demo board flag is false and hides it once it turns true.
        /// </summary>
        private void _DemoBoardDetectionFlag_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var bind = sender as BindingObject<bool>;
            if(bind!=null)
            {
                if(bind.Object)
                {
                    DemoMaskVisibility = Visibility.Collapsed;
                }
                else
                {
                    DemoMaskVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Set by LoadedCommmand after the first InitialSeries call so reloads do not repeat it.
        /// </summary>
        private bool p_isInit =false;

        private Visibility _SenserPanelTitleBarVisibility = Visibility.Visible;

        public Visibility SenserPanelTitleBarVisibility
        {
            get
            {
                return _SenserPanelTitleBarVisibility;
            }

            set
            {
                _SenserPanelTitleBarVisibility = value;
                OnPropertyChanged(nameof(SenserPanelTitleBarVisibility));
            }
        }

        private Orientation _SenserPanalEndBarOrientation = Orientation.Horizontal;
        public Orientation SenserPanalEndBarOrientation
        {
            get
            {
                return _SenserPanalEndBarOrientation;
            }

            set
            {
                _SenserPanalEndBarOrientation = value;
                OnPropertyChanged(nameof(SenserPanalEndBarOrientation));
            }
        }

        public RelayCommand RecordCommmand { get; set; }
        private string _RecordButtonText = "REC";

        public string RecordButtonText
        {
            get
            {
                return _RecordButtonText ;
            }

            set
            {
                _RecordButtonText = value;
                OnPropertyChanged(nameof(RecordButtonText) );
            }
        }

        /// <summary>
        /// The core passes elapsed time as sender; a day or more adds a day field, so 1 day 2 h 3
        /// min 4 s shows "01.02:03:04" and 90 s shows "00:01:30".
        /// </summary>
        private void Core_RecordTimerTick(object sender, EventArgs e)
        {
            TimeSpan p_timespan = (TimeSpan)sender;
            if(p_timespan.Days>0)
            {
                RecordButtonText = (p_timespan.ToString("dd\\.hh\\:mm\\:ss"));
            }
            else
            {
                RecordButtonText = (p_timespan.ToString("hh\\:mm\\:ss"));
            }
        }

        /// <summary>
        /// Runs RecordCommmand only when it exists and can execute; a null command counts as
        /// cannot.
        /// </summary>
        private void RecordButton_Click(object sender, RoutedEventArgs e)
        {
            if ( RecordCommmand?.CanExecute(null) ?? false)
            {
                RecordCommmand?.Execute(null);
            }
        }

        private string _ControlPanelAddressText = "Podcast";
        public string ControlPanelAddressText
        {
            get
            {
                return _ControlPanelAddressText;
            }
            set
            {
                if(_ControlPanelAddressText!=value)
                {
                    _ControlPanelAddressText = value;
                    OnPropertyChanged(nameof(ControlPanelAddressText));
                }
                
            }

        }

        /// <summary>
        /// 18 in podcast mode, 28 for "Multi" and 36 for a single address, set by the podcastmode
        /// setter.
        /// </summary>
        private int _ControlPanelAddressFontSize = 18;
        public int ControlPanelAddressFontSize
        {
            get
            {
                return _ControlPanelAddressFontSize;
            }
            set
            {
                if (_ControlPanelAddressFontSize != value)
                {
                    _ControlPanelAddressFontSize = value;
                    OnPropertyChanged(nameof(ControlPanelAddressFontSize));
                }

            }

        }

        /// <summary>
        /// Holds one of the two panel instances; the bound view shows whichever the podcastmode
        /// setter assigns.
        /// </summary>
        public object ControlPanel
        {
            get
            {
                return _controlPanel;
            }
            set
            {
                _controlPanel = value;
                OnPropertyChanged(nameof(ControlPanel));
            }
        }


        #endregion


        /// <summary>
        /// Covers the view during rescan and factory reset; the rescan flag handler and the factory
        /// reset end handler collapse it.
        /// </summary>
        private Visibility _MaskVisibility = Visibility.Collapsed;
        public Visibility MaskVisibility
        {
            get
            {
                return _MaskVisibility;
            }
            set
            {
                _MaskVisibility = value;
                OnPropertyChanged(nameof(MaskVisibility));
            }
        }
        /// <summary>
        /// Set true once a factory reset finishes, after all units are cleared.
        /// </summary>
        public bool PlugInMaskEnable
        {
            get
            {
                return _PlugInMaskEnable;
            }
            set
            {
                _PlugInMaskEnable = value;
                OnPropertyChanged(nameof(PlugInMaskEnable));
            }
        }

        private void ReScan_Click(object sender, RoutedEventArgs e)
        {
        }
       
        /// <summary>
        /// One-shot end of factory reset: on the UI thread it hides the mask, unsubscribes itself,
        /// stops the core, removes every series, tile and core unit and leaves edit mode.
        /// </summary>
        private void Core_FactoryResetEndEvent(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                MaskVisibility = Visibility.Collapsed;
                Core.FlagEmptyed -= Core_FactoryResetEndEvent;
                Core.IsStart = false;
                Plot.Series.Clear();
                UnitPanel.Clear();
                Core.I2CClearUnit();
                SetEditMode(false);
                PlugInMaskEnable = true;
            }));
        }

        /// <summary>
        /// Reacts to any change notification from the rescan flag but acts only when its value is
        /// false, then hides the mask and unsubscribes, so each rescan needs a fresh subscription.
        /// </summary>
        private void _RescanFlag_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BindingObject<bool> bind = (BindingObject<bool>)sender;
            if (bind != null)
            {                
                if (!bind.Object)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MaskVisibility = Visibility.Collapsed;
                        Core._I2CRescanFlag.PropertyChanged -= _RescanFlag_PropertyChanged;
                    }));
                }
            }

        }

        /// <summary>
        /// One static generator shared by all instances for the fallback colours.
        /// </summary>
        private static readonly Random R = new Random();
        /// <summary>
        /// MAC addresses 1 to 9 get fixed, distinct brushes; any other value gets a random one, so
        /// its colour differs per run.
        /// </summary>
        public SolidColorBrush getColor(MAC_Address_t MAC)
        {
            switch(MAC.Address)
            {
                case 1:
                    return Brushes.Red;
                case 2:
                    return Brushes.Blue;
                case 3:
                    return Brushes.Green;
                case 4:
                    return Brushes.Magenta;
                case 5:
                    return Brushes.Yellow;
                case 6:
                    return Brushes.Orange;
                case 7:
                    return Brushes.Orchid;
                case 8:
                    return Brushes.Purple;
                case 9:
                    return Brushes.Gray;
                default:
                    // Next(255) yields 0 to 254, so no channel reaches 255.
                    return new SolidColorBrush(Color.FromRgb((byte)R.Next(255), (byte)R.Next(255), (byte)R.Next(255)));
            }
        }

        /// <summary>
        /// The setter picks the control panel, label, mode and Y range from the current selection,
        /// so it must run after tile IsSelected flags are updated; setting false with nothing
        /// selected needs SelectedUnit already set.
        /// </summary>
        public bool podcastmode
        {
            get
            {
                return _podcastmode;
            }
            set
            {
                
                // Podcast branch deselects every tile and ranges the Y axis over all connected
                // units' series.
                if(value)
                {
                    ControlPanelAddressFontSize = 18;
                    ControlPanelAddressText = TerminalCore.language.I2C.Podcast;
                    ControlPanel = PodcastControlPanel;
                    UnitSelectedMode = SelectedMode_t.Podcast;
                    
                    // Peak of |Y|; with a peak of 0.5 the axis becomes ±0.5 with a step of 0.1,
                    // with no extra margin in this branch.
                    double max = 0;

                    foreach(SenserUnit u in UnitPanel)
                    {
                        if(u.IsSelected)
                        {
                            u.IsSelected = false;
                        }
                        if(u.IsConnected== SenserUnit.Status_t.Connected)
                        {
                            foreach (PointF p in Plot.Series[u.MAC].Data)
                            {
                                double v = Math.Abs(p.Y);
                                if (v > max)
                                    max = v;
                            }
                        }
                        
                    }
                    
                    // Peaks under 0.1 keep a fixed ±0.1 range with 0.02 steps so small signals are
                    // not zoomed into noise.
                    if (max < 0.1)
                    {
                        Plot.Axis.Y.SetAxis(0.1, -0.1, 0.02);
                    }
                    else
                    {
                        Plot.Axis.Y.SetAxis(max, -max, max / 5);
                    }
                    SelectedUnit = null;
                }
                else
                {
                    // Counts selected tiles, stopping at two, since only "one" versus "more than
                    // one" matters.
                    int count = 0;

                    foreach (SenserUnit u in UnitPanel)
                    {
                        if(u.IsSelected)
                        {
                            count++;
                            if(count>1)
                            {
                                break;
                            }
                        }
                    }
                    // Two or more selected tiles share the podcast panel but show "Multi" and the
                    // Muitl mode.
                    if(count>1)
                    {
                        ControlPanelAddressFontSize = 28;
                        ControlPanelAddressText = "Multi";
                        ControlPanel = PodcastControlPanel;
                        UnitSelectedMode = SelectedMode_t.Muitl;
                    }
                    else
                    {
                        // The single-unit branch shows the one selected unit; a Shift range of
                        // one unit leaves SelectedUnit unset, so it is taken from the panel.
                        SelectedUnit = UnitPanel.FirstOrDefault(u => u.IsSelected) ?? SelectedUnit;
                        ControlPanelAddressFontSize = 36;
                        // Needs SelectedUnit non-null here: the panel colour, label and series
                        // lookup all read it.
                        SingleAddressControlPanel.Color.Background = SelectedUnit.SensorBrush;
                        SingleAddressControlPanel.Color.BorderOpacity = 0.7;
                        ControlPanelAddressText = SelectedUnit.AddressText;
                        ControlPanel = SingleAddressControlPanel;
                        UnitSelectedMode = SelectedMode_t.Single;


                        // Ranges the axis over this unit's series only; a peak of 2.0 becomes 2.2
                        // after the 10% margin, with steps of 0.44.
                        double max = 0;
                        foreach (PointF p in Plot.Series[SelectedUnit.MAC].Data)
                        {
                            double v = Math.Abs(p.Y);
                            if (v > max)
                                max = v;
                        }
                        if (max < 0.1)
                        {
                            Plot.Axis.Y.SetAxis(0.1, -0.1, 0.02);
                        }
                        else
                        {
                            max = max * 1.1;
                            Plot.Axis.Y.SetAxis(max, -max, max / 5);
                        }
                        
                    }                 
                }
                // The backing field changes only after the mode events above fire, so
                // UnitSelectedModeChanged handlers still read the previous podcastmode.
                _podcastmode = value;
                OnPropertyChanged(nameof(podcastmode));
            }
        }

        /// <summary>
        /// Builds a tile for a new ModbusUnit, binds it to the unit's values, creates its plot
        /// series and wires selection and removal; called on the UI thread from
        /// Core_ModbusUnitListPropertyChanged.
        /// </summary>
        public void AddSensor(ModbusUnit b)
        {
            SenserUnit a = new SenserUnit();
            // Every unit property change goes to B_PropertyChanged, which plots the value picked
            // by PlotMode.
            b.PropertyChanged += B_PropertyChanged;
            {
                a.SetBinding(SenserUnit.SlaveAddressProperty, b._Addr.Binding);
                a.SetBinding(SenserUnit.BaudRateModeProperty, b._baudrate_t.Binding);
                a.SetBinding(SenserUnit.Value1Property, b.Value1.Binding);
                a.SetBinding(SenserUnit.Value2Property, b.Value2.Binding);
                a.SetBinding(SenserUnit.Value3Property, b.Value3.Binding);
                a.SetBinding(SenserUnit.MACProperty, b.MAC.Binding);
                a.SetBinding(SenserUnit.IsConnectedProperty, b.IsConnected.Binding);
                

                // Reads the address and baud rate through the bindings just set, then queues a
                // Mode mission for this unit.
                Core.cmdFlags.AddMisson(a.SlaveAddress,a.BaudRateMode,TerminalCore.CommandMode_t.Mode, DWCS_S5762.CurrentMode_t.NaN);
                
                // Takes the tile's address out of the free list; the pair must equal the one
                // listed, key text included.
                addresslist.Remove(new KeyValuePair<string, byte>(a.AddressText, a.SlaveAddress));

                // Tiles show the second value and hide the baud rate field.
                a.Visibility_Value2 = Visibility.Visible;
                a.Visibility_BaudRate = Visibility.Collapsed;
                var bind1 = new Binding(nameof(EnEdit))
                {
                    Source = this,
                };
                a.SetBinding(SenserUnit.EnEditModeProperty, bind1);
                
                a.SetBinding(SenserUnit.MinimizeModeProperty, EnMinimize.Binding);

                // Set before the series exists; the visibility converter below treats Connecting
                // as visible.
                b.IsConnected.Object = SenserUnit.Status_t.Connecting;
                a.Margin = new Thickness(0, 0, 0, 2);
                // The new series key is written into the unit's MAC, which flows through the MAC
                // binding into a.MAC; every Plot.Series[a.MAC] call below depends on this order.
                b.MAC.Object=(Plot.Series.Add());


                // Series visibility from tile selection, connection status and podcastmode: shown
                // when the tile is selected or podcast mode is on, and the status is not Unknow;
                // malformed inputs collapse it.
                MultiBinding p_mb = new MultiBinding();
                p_mb.Converter = new CustomMultiConverter<Visibility>()
                {
                    converterFunc = (objs) =>
                    {
                        if(objs.Length>2)
                        {
                            if( objs[0] is bool && objs[1] is SenserUnit.Status_t && objs[2] is bool)
                            {
                                var isselected = (bool)objs[0];
                                var isconnected = (SenserUnit.Status_t)objs[1];
                                var isallenable = (bool)objs[2];
                                if (isselected || isallenable)
                                {
                                    if (isconnected != SenserUnit.Status_t.Unknow)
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
                        
                    }
                };
                Binding p_b = new Binding();
                p_b.Source = a;
                p_b.Path = new PropertyPath(SenserUnit.IsSelectedProperty);
                p_mb.Bindings.Add(p_b);
                p_b = new Binding();
                p_b.Source = a;
                p_b.Path = new PropertyPath(SenserUnit.IsConnectedProperty);
                p_mb.Bindings.Add(p_b);
                p_b = new Binding();
                p_b.Source = this;
                p_b.Path = new PropertyPath(nameof(podcastmode));
                p_mb.Bindings.Add(p_b);
                Plot.Series[a.MAC].SetBinding(Series.VisibilityProperty, p_mb);

                // Colour comes from the MAC value, so sensors 1 to 9 keep fixed colours.
                a.SensorBrush = getColor(a.MAC);
                Binding bind2 = new Binding(nameof(ScaleX2))
                {
                    Source=this
                };
                a.SetBinding(SenserUnit.ScaleXProperty, bind2);

                bind2 = new Binding(nameof(ScaleY2))
                {
                    Source = this
                };
                a.SetBinding(SenserUnit.ScaleYProperty, bind2);
                
                // Tile click logic; in edit mode clicks do nothing.
                a.PreviewMouseDown += (ss, ee) =>
                 {
                     if (EnEdit)
                         return;
                     SenserUnit u = ss as SenserUnit;
                     if (u == null)
                         return;
                     if( SelectedUnit!=null)
                        PreviusSelectedUnit = SelectedUnit;
                    // Clicking a tile with unknown status only requests a reconnect by setting
                    // Connecting, leaving selection unchanged.
                    if (u.IsConnected == SenserUnit.Status_t.Unknow)
                     {
                         u.IsConnected = SenserUnit.Status_t.Connecting;
                         return;
                     }

                     // Shift selects every tile between the clicked one and the previous
                     // selection, inclusive, and clears the rest.
                     if (Keyboard.IsKeyDown(Key.LeftShift)||Keyboard.IsKeyDown(Key.RightShift))
                     {
                         //get index

                         int index = UnitPanel.IndexOf(u);
                         // With no previous unit IndexOf gives −1, so the range runs from the
                         // first tile to the clicked one.
                         int index2 = UnitPanel.IndexOf(PreviusSelectedUnit);
                         int min = Math.Min(index, index2);
                         int max = Math.Max(index, index2);

                         foreach (SenserUnit s in UnitPanel)
                         {
                             int idx = UnitPanel.IndexOf(s);
                             if(idx>=min&&idx<=max)
                             {
                                 s.IsSelected = true;
                             }
                             else
                             {
                                 s.IsSelected = false;
                             }
                         }
                        
                         podcastmode = false;
                         return;
                     }
                     else if(Keyboard.IsKeyDown(Key.LeftCtrl)|| Keyboard.IsKeyDown(Key.RightCtrl))
                     {
                        
                     }
                     else
                     {
                         // A plain click clears all selections first, so only the clicked tile can
                         // end up selected.
                         foreach (SenserUnit s in UnitPanel)
                         {
                             if (s.IsSelected)
                             {
                                 s.IsSelected = false;
                             }
                         }
                     }
                     

                     // Clicking the already single-selected unit toggles it off and returns to
                     // podcast mode.
                     if (u == SelectedUnit)
                     {
                         u.IsSelected = false;
                         SelectedUnit = null;
                         podcastmode = true;
                         return;
                     }



                     SelectedUnit = u;

                     u.IsSelected = true;

                     podcastmode = false;

                 };
                // The tile's Clicked event removes the sensor: its series goes, its address
                // returns to the free list in sorted order, and the tile and core unit are
                // removed.
                a.Clicked += (sender, e) =>
                {
                    SenserUnit radio_unit = (SenserUnit)sender;
                    Plot.Series.Remove(radio_unit.MAC);
                    bool isadded = false;
                    for (int i = 0; i < addresslist.Count();i++ )
                    {
                        if(addresslist[i].Value> radio_unit.SlaveAddress)
                        {
                            if (i > 0)
                                addresslist.AddAfter(addresslist[i - 1], new KeyValuePair<string, byte>(radio_unit.AddressText, radio_unit.SlaveAddress));
                            else
                                addresslist.AddFirst(new KeyValuePair<string, byte>(radio_unit.AddressText, radio_unit.SlaveAddress));
                            isadded = true;
                            break;
                        }
                    }
                    if(!isadded)
                        addresslist.Add(new KeyValuePair<string, byte>(radio_unit.AddressText, radio_unit.SlaveAddress));

                    UnitPanel.Remove(radio_unit);
                    Core.I2CRemoveUnit(radio_unit.SlaveAddress);
                    // Removing the last tile also leaves edit mode.
                    if (UnitPanel.Count < 1)
                    {
                        SetEditMode(false);
                    }

                };
                // TwoWay keeps the series line brush and the tile's SensorBrush in step from
                // either side.
                Binding bind3 = new Binding("SensorBrush")
                {
                    Source = a,
                    Mode = BindingMode.TwoWay
                };
                Plot.Series[a.MAC].SetBinding(Series.LinegroundProperty, bind3);

                Binding bind4 = new Binding("LineThickness")
                {
                    Source = this,
                };
                Plot.Series[a.MAC].SetBinding(Series.LineThicknessProperty, bind4);
                Plot.Series[a.MAC].FillVisibility = Visibility.Collapsed;
                Plot.Series[a.MAC].FontVisibility = Visibility.Collapsed;
                // Added last, so a new sensor is at the end of the Shift range order.
                UnitPanel.Add(a);
                // Raised with null event args after the tile is fully wired.
                SensorAdded?.Invoke(this, null);
            }


        }

        /// <summary>
        /// Runs on the unit's thread, so it filters and reads the value first and then does all
        /// plot work on the UI thread.
        /// </summary>
        private void B_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var b = (ModbusUnit)sender;
            double data = Double.NaN;
            MAC_Address_t MAC = b.MAC.Object;
            // PlotMode 0, 1 or 2 plots Value1, Value2 or Value3; changes to other properties and
            // any other PlotMode are ignored.
            switch (PlotMode)
            {
                case 0:
                    if (e.PropertyName != nameof(ModbusUnit.Value1))
                        return;
                    data = b.Value1.Object.Current;
                   
                    break;
                case 1:
                    if (e.PropertyName != nameof(ModbusUnit.Value2))
                        return;
                    data = b.Value2.Object.Current;
                    break;
                case 2:
                    if (e.PropertyName != nameof(ModbusUnit.Value3))
                        return;
                    data = b.Value3.Object.Current;
                    break;
                default:
                    return;
            }


            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Any exception during the update is caught and dropped, so that sample is simply
                // not plotted.
                try
                {
                    // Drop the oldest point above 30, so after adding the series holds at most 31
                    // points.
                    if (Plot.Series[MAC].Data.Count() > 30)
                        Plot.Series[MAC].Data.RemoveFirst();
                    // Every point shifts one unit left and the new one lands at X = 0; a point
                    // added 30 samples ago sits at −30.
                    foreach (PointF p in Plot.Series[MAC].Data)

                        p.X--;

                    Plot.Series[MAC].Add(0, data);
                    double max = 0;
                    // Y range covers only series currently visible, with a 10% margin: a peak of
                    // 1.0 gives ±1.1.
                    foreach (SenserUnit u in UnitPanel)
                    {
                        if (Plot.Series[u.MAC].Visibility == Visibility.Visible)
                        {
                            foreach (PointF p in Plot.Series[u.MAC].Data)
                            {
                                double v = Math.Abs(p.Y);
                                if (v > max)
                                    max = v;
                            }
                        }

                    }
                    if (max < 0.1)
                    {
                        Plot.Axis.Y.SetAxis(0.1, -0.1, 0.02);
                    }
                    else
                    {
                        max = max * 1.1;
                        Plot.Axis.Y.SetAxis(max, -max, max / 5);
                    }
                }
                catch (Exception)
                {
                }


            }));
            
        }

        private Visibility _DemoMaskVisibility;
        public Visibility DemoMaskVisibility
        {
            get
            {
                return _DemoMaskVisibility;
            }
            set
            {
                _DemoMaskVisibility = value;
                OnPropertyChanged(nameof(DemoMaskVisibility));
            }
        }

        /// <summary>
        /// Entering edit mode drops the single selection and forces podcast mode, which deselects
        /// every tile; leaving it changes nothing else.
        /// </summary>
        public void SetEditMode(bool Enable)
        {
            EnEdit = Enable;
            if (EnEdit)
            {
                SelectedUnit = null;
                podcastmode = true;
            }
        }

        /// <summary>
        /// Each unit list notification is treated as a new unit and becomes a tile through
        /// AddSensor on the UI thread.
        /// </summary>
        private void Core_ModbusUnitListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var b = (ModbusUnit)sender;
                AddSensor(b);
            }));
        }

        private int _PlotMode = 0;


        /// <summary>
        /// Switching the plotted quantity clears every series' data so values from the old quantity
        /// are not mixed with the new.
        /// </summary>
        public int PlotMode
        {
            get { return _PlotMode; }
            set
            {
                if(_PlotMode!=value)
                {
                    _PlotMode = value;
                    OnPropertyChanged(nameof(PlotMode));
                    foreach(SenserUnit u in UnitPanel)
                    {
                        Plot.Series[u.MAC].Data.Clear();
                    }
                }
            }
        }
    }
}
