/*
 * Drives a WPF measurement view from TerminalCore readings. While IsStart is true it listens to
 * Core.CurrentValue for single readings and to Core.BuffDataChanged for 120-point buffers. Both
 * handlers redraw one red series in Plot and refresh the bound text on the application dispatcher.
 * Single readings scroll into a rolling window whose newest point sits at X = 0, while buffers
 * replace the series and fill the mean, RMS and peak-to-peak text. The constructor builds the
 * commands for measurement mode, baud rate, reset, recording and CSV export, several of which
 * queue work through Core.cmdFlags.AddMisson. LoadedCommmand creates the series that MAC keys
 * into, and the handlers and commands index Plot.Series by MAC.
 */
using IO.Evnevio.DWCS;
using Microsoft.Win32;
using MVVM.Core;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using DalroZo.Graphic;
using DalroZo.Libraries.ObservableClass;
using MelteTia.Models;

namespace MelteTia.ViewModels
{
  class ATViewModel : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// Shown only by mode index 4 of ComboModeCommand; every mode selection collapses it first.
    /// </summary>
    private Visibility _TriggerVisibility = Visibility.Collapsed;
    public Visibility TriggerVisibility
    {
      get
      {
        return _TriggerVisibility;
      }
      set
      {
        if (_TriggerVisibility != value)
        {
          _TriggerVisibility = value;
          OnPropertyChanged("TriggerVisibility");
        }
      }
    }
    /// <summary>
    /// Panel for the buffer statistics, shown only in mode index 4 together with the trigger
    /// controls.
    /// </summary>
    private Visibility _DisplayGridbUFFVisibility = Visibility.Collapsed;
    public Visibility DisplayGridbUFFVisibility
    {
      get
      {
        return _DisplayGridbUFFVisibility;
      }
      set
      {
        if (_DisplayGridbUFFVisibility != value)
        {
          _DisplayGridbUFFVisibility = value;
          OnPropertyChanged("DisplayGridbUFFVisibility");
        }
      }
    }
    /// <summary>
    /// Left at the enum default, Visibility.Visible, so the live-reading panel shows before any
    /// mode is chosen, unlike the two collapsed panels above.
    /// </summary>
    private Visibility _DisplayGridVisibility;
    public Visibility DisplayGridVisibility
    {
      get
      {
        return _DisplayGridVisibility;
      }
      set
      {
        if (_DisplayGridVisibility != value)
        {
          _DisplayGridVisibility = value;
          OnPropertyChanged("DisplayGridVisibility");
        }
      }
    }
    public RelayCommand UnloadedCommmand { get; set; }
    public RelayCommand LoadedCommmand { get; set; }
    public RelayCommand SizeChangedCommnad { get; set; }
    private string _RecordButtonText = "REC";
    public string RecordButtonText { get { return _RecordButtonText; } set { _RecordButtonText = value; OnPropertyChanged("RecordButtonText"); } }

    private Plot _Plot = new Plot() { Background = Brushes.Transparent, Foreground = Brushes.White };
    public Plot Plot { get { return _Plot; } set { _Plot = value; OnPropertyChanged("Plot"); } }

    /// <summary>
    /// Key of the single plot series. It starts from MAC_Address_t(-1) so LoadedCommmand can tell
    /// that InitialSeries has not run yet, and InitialSeries replaces it with the key returned by
    /// Plot.Series.Add().
    /// </summary>
    private MAC_Address_t MAC = new MAC_Address_t(-1);
    /// <summary>
    /// Left at the enum default, Visible; the setter notifies even when the value does not change.
    /// </summary>
    private Visibility _MaskVisibility;
    public Visibility MaskVisibility
    {
      get { return _MaskVisibility; }
      set { _MaskVisibility = value;OnPropertyChanged("MaskVisibility"); }
    }
    private bool _IsStart = false;
    public bool IsStart {
      get
      {
        return _IsStart;
      }
      set
      {
        // Subscribing only on a real change keeps each handler attached at most once, so repeated
        // true assignments do not double every update.
        if (_IsStart != value)
        {
          if (value==true)
          {
            Core.CurrentValue.PropertyChanged += CurrentValue_PropertyChanged;
            Core.BuffDataChanged += Core_BuffDataChanged;
          }
          else
          {
            Core.CurrentValue.PropertyChanged -= CurrentValue_PropertyChanged;
            Core.BuffDataChanged -= Core_BuffDataChanged;
          }
          _IsStart = value;
          OnPropertyChanged("IsStart");
        }
      }
    }

    /// <summary>
    /// Every command and handler here reads and drives the object from TerminalCore.Instance.
    /// </summary>
    public TerminalCore Core { get; set; } = TerminalCore.Instance;

    /// <summary>
    /// Chooses between the trigger axis, which fits Min to Max, and the symmetric axis in
    /// Core_BuffDataChanged.
    /// </summary>
    private bool _IsTrigger = false;
    public bool IsTrigger {
      get
      {
        return _IsTrigger;
      }
      set
      {
        _IsTrigger = value;
        OnPropertyChanged("IsTrigger");
      }
    }

    /// <summary>
    /// Runs on each buffer snapshot, where the sender is the TerminalCore.BuffDataClass itself. The
    /// work is queued on the dispatcher so the plot and bound text change on the UI thread.
    /// </summary>
    private void Core_BuffDataChanged(object sender, EventArgs e)
    {
      Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
      {
        TerminalCore.BuffDataClass dataClass = (TerminalCore.BuffDataClass)sender;
        if (dataClass==null)
        {
          return;
        }
        // The buffer replaces the series outright, and the loop reads exactly 120 entries, so
        // Buffer must hold at least that many.
        Plot.Series[MAC].Data.Clear();

        for (int i = 0; i < 120; i++)
        {
          Plot.Series[MAC].Add(dataClass.Buffer[i].X, dataClass.Buffer[i].Y);
        }
        BuffVmean = dataClass.Mean.ToString("f3");
        BuffVrms = dataClass.RMS.ToString("f3");
        BuffVptp = dataClass.PtoP.ToString("f3");
        // The trigger view fits the axis to the actual Min and Max, with ticks at a fifth of
        // peak-to-peak. Spans under 0.001 switch the labels to scientific notation so neighbouring
        // ticks stay distinct.
        if (IsTrigger)
        {
          if (dataClass.PtoP < 0.001)
          {
            Plot.Axis.Y.TextFormat = "0.###E+0";
          }
          else
          {
            Plot.Axis.Y.TextFormat = "f3";
          }
          Plot.Axis.Y.SetAxis(dataClass.Max, dataClass.Min, dataClass.PtoP * 0.2);
        }
        else
        {
          // Otherwise the axis is symmetric about zero with 10% headroom over the larger
          // magnitude. For example, Max 0.8 and Min -1.2 give ±1.32 with a step of 0.264, and any
          // result under 0.1 uses the fixed ±0.1 floor.
          double axis = Math.Max(Math.Abs(dataClass.Max), Math.Abs(dataClass.Min)) * 1.1;
          if (axis < 0.1)
          {
            Plot.Axis.Y.SetAxis(0.1, -0.1, 0.02);
          }
          else
          {
            Plot.Axis.Y.SetAxis(axis, -axis, axis / 5);
          }
        }
      }));
    }

    /// <summary>
    /// Handles each new single reading from Core.CurrentValue. The sender is cast with as, and any
    /// exception inside the dispatched block, including one from a null sender, is swallowed, so
    /// that reading is simply dropped.
    /// </summary>
    private void CurrentValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      BindingObject<SignedCurrent> dataClass = sender as BindingObject<SignedCurrent>;
      Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
      {
        try
        {
          SignedCurrent current = dataClass.Object;
          double current_abs = Math.Abs(current.Current);
          // Readings of magnitude 200 or more are ignored entirely: no point is added, the axis
          // does not change and the text is not updated.
          if (Math.Abs(current.Current) < 200 && current != null)
          {
            // Rolling window: at 121 points the oldest is removed before the add, so the series
            // settles at 121 points. Each existing X is then decremented and the new point goes in
            // at X = 0, which puts the oldest at -120, matching the X axis set in InitialSeries.
            if (Plot.Series[MAC].Data.Count() > 120)
            {
              index--;
              Plot.Series[MAC].Data.RemoveFirst();
            }

            foreach (var item in Plot.Series[MAC].Data)
            {
              item.X--;
            }
            Plot.Series[MAC].Add(0, current.Current);
            // A point above the current range widens the axis at once with 10% headroom, rounded
            // to 0.1. For example, 3.47 gives ±3.8 with a step of 0.76. current_abs stays the
            // reading shown below.
            if (current_abs > Plot.Axis.Y.Max)
            {
              double range = Math.Round(current_abs * 1.1, 1);
              Plot.Axis.Y.SetAxis(range, -range, Math.Round(range * 0.2, 2));
            }
            else
            {
              // Otherwise the axis snaps to the smallest fixed range that covers the largest |Y|
              // still in the window; for example, 0.7 gives ±1.0 with a step of 0.2. At 10 or more
              // no step matches and the axis keeps its previous range, so it only shrinks back
              // once every point is below 10.
              double axis_max = double.MinValue;
              foreach (var item in Plot.Series[MAC].Data)
              {
                if (Math.Abs(item.Y) > axis_max)
                  axis_max = Math.Abs(item.Y);
              }
              if (axis_max < 0.1)
              {
                Plot.Axis.Y.SetAxis(0.1, -0.1, 0.02);
              }
              else if (axis_max < 0.5)
              {
                Plot.Axis.Y.SetAxis(0.5, -0.5, 0.1);
              }
              else if (axis_max < 1.0)
              {
                Plot.Axis.Y.SetAxis(1.0, -1.0, 0.2);
              }
              else if (axis_max < 2.0)
              {
                Plot.Axis.Y.SetAxis(2, -2, 0.4);
              }
              else if (axis_max < 5.0)
              {
                Plot.Axis.Y.SetAxis(5, -5, 1.0);
              }
              else if (axis_max < 10.0)
              {
                Plot.Axis.Y.SetAxis(10.0, -10.0, 2.0);
              }
            }
            // Label precision follows the axis size: ±100 or more uses one decimal, ±10 or more
            // uses two, and anything smaller uses three.
            if (Plot.Axis.Y.Max >= 100)
            {
              Plot.Axis.Y.TextFormat = "F1";
            }
            else if (Plot.Axis.Y.Max >= 10)
            {
              Plot.Axis.Y.TextFormat = "F2";
            }
            else
            {
              Plot.Axis.Y.TextFormat = "F3";
            }
            string _ValueTextFormat = "f3";
            // ValueText always shows the magnitude, and the sign goes to SignText, with ~ for AC.
            // ACA and DCA drop to two decimals from 10 upward, TEMP always uses one and VDD three.
            // An unknown Sign leaves sign and unit unchanged and still prints the value with three
            // decimals.
            switch (current.Sign)
            {
              case SignedCurrent.Sign_t.ACA:
                SignText = "~";
                UnitText = "A";
                if (current_abs >= 10)
                  _ValueTextFormat = "F2";
                break;
              case SignedCurrent.Sign_t.DCA:
                if (current.Current >= 0)
                {
                  SignText = "+";
                }
                else
                {
                  SignText = "-";
                }
                if (current_abs >= 10)
                  _ValueTextFormat = "F2";
                UnitText = "A";
                break;
              case SignedCurrent.Sign_t.TEMP:
                if (current.Current >= 0)
                {
                  SignText = "+";
                }
                else
                {
                  SignText = "-";
                }
                _ValueTextFormat = "F1";
                UnitText = "°C";
                break;
              case SignedCurrent.Sign_t.VDD:
                if (current.Current >= 0)
                {
                  SignText = "+";
                }
                else
                {
                  SignText = "-";
                }
                _ValueTextFormat = "F3";
                UnitText = "V";
                break;
              default:
                break;
            }
            ValueText = current_abs.ToString(_ValueTextFormat);
          }
        }
        catch (Exception)
        {
        }
      }));
    }

    private string _SignText = "+";
    public string SignText
    {
      get
      {
        return _SignText;
      }
      set
      {
        if (_SignText != value)
        {
          _SignText = value;
          OnPropertyChanged("SignText");
        }
      }
    }

    private string _ValueText = "1.234";
    public string ValueText
    {
      get
      {
        return _ValueText;
      }
      set
      {
        if (_ValueText != value)
        {
          _ValueText = value;
          OnPropertyChanged("ValueText");
        }
      }
    }
    private string _UnitText = "A";
    public string UnitText
    {
      get
      {
        return _UnitText;
      }
      set
      {
        if (_UnitText != value)
        {
          _UnitText = value;
          OnPropertyChanged("UnitText");
        }
      }
    }
    private string _BuffVrms = "1.234";
    public string BuffVrms
    {
      get
      {
        return _BuffVrms;
      }
      set
      {
        _BuffVrms = value;
        OnPropertyChanged("BuffVrms");
      }
    }
    private string _BuffVmean = "1.234";
    public string BuffVmean
    {
      get
      {
        return _BuffVmean;
      }
      set
      {
        _BuffVmean = value;
        OnPropertyChanged("BuffVmean");
      }
    }
    private string _BuffVptp = "1.234";
    public string BuffVptp
    {
      get
      {
        return _BuffVptp;
      }
      set
      {
        _BuffVptp = value;
        OnPropertyChanged("BuffVptp");
      }
    }
    /// <summary>
    /// Builds every command. ModeSelectedIndex depends on this, since its setter runs
    /// ComboModeCommand only once the command exists.
    /// </summary>
    public ATViewModel()
    {
      #region Save File
      SaveBufferCommand = new RelayCommand(o =>
      {
        // Acquisition stops before the dialog opens, so the series cannot change while it is being
        // written.
        Core.IsStart = false;
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.FileName = "Wave120pts_" + DateTime.Now.ToString("yyyyMMdd-HHmmss");
        saveFileDialog.Filter = "Comma-Separated Values File(*.csv)|*.csv|All files (*.*)|*.*";
        if (saveFileDialog.ShowDialog() == true)
        {
          // Fewer than 120 points means the window is not full yet; acquisition restarts and
          // nothing is written.
          if (Plot.Series[MAC].Data.Count < 120)
          {
            MessageBox.Show("No Data To Save!!");
            Core.IsStart = true;
            return;
          } 
          FileStream fs = new FileStream(saveFileDialog.FileName, System.IO.FileMode.Create);
          
          StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
          sw.WriteLine("Data Time," + DateTime.Now.ToString());
          sw.WriteLine("Time(Second),Current(A)");
           // Writes the first 120 points in the order Data enumerates them. The time is i ×
           // 0.000833 s; for i = 119 that is 0.099127, printed as 9.913E-2.
           for (int i = 0; i < 120; i++)
          {
            var s = Plot.Series[MAC].Data.ElementAt(i);
            sw.WriteLine((i*0.000833).ToString("0.###E+0") + "," + s.Y.ToString("f3"));
          }
          sw.Close();
          fs.Close();
          
  
        }
        // Acquisition restarts after a save, after too few points and after a cancelled dialog.
        Core.IsStart = true;
      });
      #endregion
      #region Combo Mode
      ComboModeCommand = new RelayCommand(o =>
      {
        TriggerVisibility = Visibility.Collapsed;
        DisplayGridbUFFVisibility = Visibility.Collapsed;
        DisplayGridVisibility = Visibility.Collapsed;
        // Each mode first collapses all three panels and then shows its own. Indices 0 and 1 also
        // queue a mode command with CurrentMode NaN or AC, while 2 and 3 only change
        // Core.DefaultMode.
        switch (_ModeSelectedIndex)
        {
          case 0:
            Core.DefaultMode = TerminalCore.CommandMode_t.Current;
            Core.cmdFlags.AddMisson(1, Core.BaudRateMode, TerminalCore.CommandMode_t.Mode, DWCS_S5762.CurrentMode_t.NaN);
            DisplayGridVisibility = Visibility.Visible;
            Plot.Series[MAC].Data.Clear();
            break;
          case 1:
            Core.DefaultMode = TerminalCore.CommandMode_t.Current;
            Core.cmdFlags.AddMisson(1, Core.BaudRateMode, TerminalCore.CommandMode_t.Mode, DWCS_S5762.CurrentMode_t.AC);
            DisplayGridVisibility = Visibility.Visible;
            Plot.Series[MAC].Data.Clear();
            break;
          case 2:
            Core.DefaultMode = TerminalCore.CommandMode_t.Temp;
            DisplayGridVisibility = Visibility.Visible;
            Plot.Series[MAC].Data.Clear();
            break;
          case 3://Voltage,
            Core.DefaultMode = TerminalCore.CommandMode_t.VDD;
            DisplayGridVisibility = Visibility.Visible;
            Plot.Series[MAC].Data.Clear();
            break;
          // Buffer mode returns early so that its CommandTimeOff of 2000 is not overwritten by the
          // 300 applied after the switch.
          case 4:
            Core.DefaultMode = TerminalCore.CommandMode_t.Buff;
            DisplayGridbUFFVisibility = Visibility.Visible;
            TriggerVisibility = Visibility.Visible;
            Core.CommandTimeOff = 2000;
            Plot.Series[MAC].Data.Clear();
            return;
          // An out-of-range index leaves all panels collapsed and still gets the 300 timeout.
          default:
            break;

        }

        Core.CommandTimeOff = 300;
        // Clearing the series drops points recorded under the previous mode and unit.
        Plot.Series[MAC].Data.Clear();
      });
      #endregion
      #region Load Data
      LoadedCommmand = new RelayCommand(o =>
      {
        // InitialSeries runs only while MAC still holds the negative address it started with.
        if (MAC.Address < 0)
        {
          InitialSeries();
        }
        Core.OnBaudRateChanged += Core_OnBaudRateChanged;
        // Asks the core to check the device baud rate; rate reports reach Core_OnBaudRateChanged,
        // which is subscribed just above.
        Core.TransmitCommandMode = TerminalCore.CommandMode_t.CheckBaudRate;
        // PreStart forces acquisition and handler subscription on this load. Otherwise Core
        // restarts only if the view model was already started, such as on a reload after
        // UnloadedCommmand.
        if (PreStart==true)
        {
          Core.IsStart = true;
          IsStart = true;
        }
        else
        {
          if (IsStart == true)
          {
            Core.IsStart = true;
          }
        }
      });
      UnloadedCommmand = new RelayCommand(o =>
      {
        // Unloading stops Core but leaves IsStart and its subscriptions as they are, so the next
        // LoadedCommmand can resume. PreStart is cleared so it forces a start only once.
        Core.OnBaudRateChanged -= Core_OnBaudRateChanged;
        Core.IsStart = false;
        PreStart = false;
      });
      StartCommmand = new RelayCommand(o =>
      {
        Core.IsStart = IsStart;
      });
      // Scales against a 580 × 450 reference at 70%, never below 1. A 1160 × 900 control gives
      // min(2, 2) × 0.7 = 1.4, so lines of 2.8 and a font size of 16.8, and both sides must exceed
      // about 829 × 643 before the scale rises above 1.
      SizeChangedCommnad = new RelayCommand(p =>
      {
        var uc = p as System.Windows.Controls.UserControl;
        double scale_x = uc.ActualWidth / 580;
        double scale_y = uc.ActualHeight / 450;
        double scale = Math.Min(scale_x, scale_y)* 0.7;
        if (scale <1)
          scale = 1;
        ScaleX = scale;
        ScaleY = scale;
        if (Plot.Series[MAC] != null)
        {
          Plot.Series[MAC].LineThickness = 2 * scale;
        }
        Plot.Axis.Y.FontSize.Object = 12 * scale;
      });
      #endregion
      #region Baud Rate
      BaudRateCommmand = new RelayCommand(p =>
      {
        // A selected index is cast straight to TerminalCore.BaudRate_t and queued. With no
        // selection the field is reset to 0 without a change notification.
        if (_BaudRateSelectedIndex > -1)
        {
          Core.cmdFlags.AddMisson(1, Core.BaudRateMode, TerminalCore.CommandMode_t.BaudRate, (TerminalCore.BaudRate_t)_BaudRateSelectedIndex);
          MessageBox.Show("Re Power the sensor to enabled the changed");
        }
        else
        {
          _BaudRateSelectedIndex = 0;
        }
      });
      ResetCommmand = new RelayCommand(p =>
      {
        Core.cmdFlags.AddMisson(1, Core.BaudRateMode, TerminalCore.CommandMode_t.Reset, null);
      });
      #endregion
      #region Record
      // Toggles recording. Stopping unsubscribes from RecordTimerTick, restores the REC label and
      // clears EnRecord, while starting subscribes and then sets EnRecord.
      RecordCommmand = new RelayCommand(p =>
      {
        if (Core.EnRecord)
        {
          Core.RecordTimerTick -= Core_RecordTimerTick;
          RecordButtonText = "REC";
          Core.EnRecord = false;
        }
        else
        {
          Core.RecordTimerTick += Core_RecordTimerTick;
          Core.EnRecord = true;
        }
      });


      #endregion
    }

    #region Plot
    /// <summary>
    /// Sets up both axes and adds the single red series between BeginInit and EndInit. X runs from
    /// 0 back to -120 with hidden labels, matching the rolling window in
    /// CurrentValue_PropertyChanged.
    /// </summary>
    public void InitialSeries()
    {
      Plot.BeginInit();
      Plot.Axis.X.DockMode = AxisPlot.DockMode_t.Inner;
      Plot.Axis.X.TextVisibility = Visibility.Collapsed;
      Plot.Axis.X.Color = Brushes.DarkGray;
      Plot.Axis.X.SetAxis(0, -120, 12);

      Plot.Axis.Y.DockMode = AxisPlot.DockMode_t.Inner;
      Plot.Axis.Y.MajorUnitLineLength = 3;
      Plot.Axis.Y.MajorUnitMode = AxisPlot.MajorUnitMode_t.Outter;
      Plot.Axis.Y.Color = Brushes.DarkGray;
      Plot.Axis.Y.HorizontalTextAlignment = HorizontalAlignment.Left;
      Plot.Axis.Y.TextFormat = "F3";
      MAC = Plot.Series.Add();
      Plot.Series[MAC].Lineground = Brushes.Red;
      Plot.Series[MAC].FillVisibility = Visibility.Collapsed;
      Plot.EndInit();
    }
    #endregion
    #region Combo Mode

    public RelayCommand ComboModeCommand { get; set; }
    private int _ModeSelectedIndex = 0;
    /// <summary>
    /// Setting the index runs ComboModeCommand at once, so a bound selection switches the mode. The
    /// null check skips this before the constructor has built the command.
    /// </summary>
    public int ModeSelectedIndex
    {
      get { return _ModeSelectedIndex; }
      set 
      { 
        _ModeSelectedIndex = value;
        OnPropertyChanged("ModeSelectedIndex");
        if (ComboModeCommand!=null)
        {
          if (ComboModeCommand.CanExecute(null))
          {
            ComboModeCommand.Execute(null);
          }
        }       
      }
    }
    #endregion
    /// <summary>
    /// The sender carries the reported baud rate as a boxed int. It maps to combo indices 1 to 5,
    /// and any other rate leaves the selection unchanged.
    /// </summary>
    private void Core_OnBaudRateChanged(object sender, EventArgs e)
    {
      switch ((int)sender)
      {
        case 9600:
          BaudRateSelectedIndex = 1;
          break;
        case 19200:
          BaudRateSelectedIndex = 2;
          break;
        case 38400:
          BaudRateSelectedIndex = 3;
          break;
        case 57600:
          BaudRateSelectedIndex = 4;
          break;
        case 125000:
          BaudRateSelectedIndex = 5;
          break;
        default:
          break;
      }
    }
    public RelayCommand ResetCommmand { get; set; }
    public RelayCommand StartCommmand { get; set; }
    int _BaudRateSelectedIndex;
    public int BaudRateSelectedIndex {
      get
      {
        return _BaudRateSelectedIndex;
      }
      set
      {
        if (_BaudRateSelectedIndex != value)
        {
          _BaudRateSelectedIndex = value;
          OnPropertyChanged("BaudRateSelectedIndex");
        }
      }
    }
    public RelayCommand BaudRateCommmand { get; set; }
    /// <summary>
    /// Forwards the drop-down close to BaudRateCommmand, so closing the list applies the chosen
    /// rate.
    /// </summary>
    private void ComboBaudRate_DropDownClosed(object sender, EventArgs e)
    {
      if (BaudRateCommmand != null && BaudRateCommmand.CanExecute(null))
      {
        BaudRateCommmand?.Execute(null);
      }
    }

    /// <summary>
    /// ScaleX and ScaleY always receive the same value from SizeChangedCommnad.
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
    #region Record
    public RelayCommand RecordCommmand { get; set; }
    private void RecordButton_Click(object sender, RoutedEventArgs e)
    {
      if (RecordCommmand != null && RecordCommmand.CanExecute(null))
      {
        RecordCommmand?.Execute(null);
      }
    }
    /// <summary>
    /// The sender is the elapsed recording time, and days appear only from one day up: 1 day 2 h 3
    /// m 4 s shows 01.02:03:04, while a shorter run shows 02:03:04. The hh part holds only the
    /// hours within the day, so without dd longer runs would appear to wrap.
    /// </summary>
    private void Core_RecordTimerTick(object sender, EventArgs e)
    {
      TimeSpan ts = (TimeSpan)sender;
      if (ts.Days > 0)
      {
        RecordButtonText = ts.ToString(@"dd\.hh\:mm\:ss");
      }
      else
      {
        RecordButtonText = ts.ToString(@"hh\:mm\:ss");
      }
    }
    public RelayCommand SaveBufferCommand { get; set; }
    #endregion
    /// <summary>
    /// Set from outside to make the next LoadedCommmand start acquisition; UnloadedCommmand clears
    /// it.
    /// </summary>
    public bool PreStart = false;
    double index = 0;
  }
}
