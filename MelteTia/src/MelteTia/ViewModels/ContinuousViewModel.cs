/*
 * Drives a live chart and numeric readout of signed current readings for a WPF view, fed by the
 * shared TerminalCore instance. The Loaded command sets up the plot axes and a red series,
 * subscribes to the core's current-value notifications and sets Core.IsStart. Unloaded removes
 * that subscription and clears IsStart. Each notification is marshalled to the UI dispatcher,
 * where the reading becomes the newest point of a rolling window, the Y axis is rescaled to fit,
 * and the mode, sign and magnitude strings are updated. Other commands scale the view with its
 * size, raise the core's reset flag and toggle recording, whose elapsed time replaces the record
 * button's text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MVVM.Core;
using System.Windows.Threading;
using System.Windows.Shell;
using DalroZo.Graphic;

using MelteTia.Models;
using DalroZo.Libraries.ObservableClass;

namespace MelteTia.ViewModels
{
    public class ContinuousViewModel : INotifyPropertyChanged
    {
        private double index;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public Plot Plot
        {
            get => _plot;
            set
            {
                _plot = value;
                OnPropertyChanged("Plot");
            }
        }


        /// <summary>
        /// Transparent background with a white foreground, so the chart draws over whatever the
        /// view places behind it.
        /// </summary>
        private Plot _plot = new Plot()
        {
            Background = Brushes.Transparent,
            Foreground = Brushes.White
        };

        /// <summary>
        /// Shared singleton; every data, reset, start and recording action of this view model goes
        /// through it.
        /// </summary>
        public TerminalCore Core { get; set; } = TerminalCore.Instance;

        /// <summary>
        /// ScaleX and ScaleY are only set together by SizeChangedCommmand, so they stay equal and
        /// never drop below 1.
        /// </summary>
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

        public RelayCommand SizeChangedCommmand { get; set; }


        /// <summary>
        /// The core passes the elapsed recording time as the sender. The hh format shows only the
        /// 0–23 hour part, so a days prefix is added once a day has passed: 1 day 2 h 3 min 4 s
        /// gives 01.02:03:04, while 2 h 3 min 4 s gives 02:03:04.
        /// </summary>
        void Core_RecordTimerTick(object sender, EventArgs e)
        {
            TimeSpan timeSum = (TimeSpan)sender;

            if (timeSum.Days > 0)
                RecordButtonText = timeSum.ToString(@"dd\.hh\:mm\:ss");
            else
                RecordButtonText = timeSum.ToString(@"hh\:mm\:ss");
        }

        /// <summary>
        /// Key of the chart series inside Plot.Series. InitialMeasurement replaces it with the key
        /// returned by Plot.Series.Add(), and every later series lookup uses it.
        /// </summary>
        private DalroZo.Graphic.MAC_Address_t MAC = new DalroZo.Graphic.MAC_Address_t(-1);
        /// <summary>
        /// ModeText, SignText and ValueText raise PropertyChanged only when the text actually
        /// changes.
        /// </summary>
        public string ModeText
        {
            get => _ModeText;
            set
            {
                if (_ModeText != value)
                {
                    _ModeText = value;
                    OnPropertyChanged("ModeText");
                }
            }
        }
        private string _ModeText = "DC";

        public string SignText
        {
            get => _SignText;
            set
            {
                if (_SignText != value)
                {
                    _SignText = value;
                    OnPropertyChanged("SignText");
                }
            }
        }
        private string _SignText = "+";

        public string ValueText
        {
            get => _ValueText;
            set
            {
                if (_ValueText != value)
                {
                    _ValueText = value;
                    OnPropertyChanged("ValueText");
                }
            }
        }
        private string _ValueText = "1.234";


        /// <summary>
        /// Fixes the X axis to the window −30..0, which matches the X ages given to points on each
        /// reading. It then adds a new series and stores its key in MAC.
        /// </summary>
        public void InitialMeasurement()
        {
            Plot.Axis.X.DockMode = AxisPlot.DockMode_t.Inner;
            Plot.Axis.X.Max = 0;
            Plot.Axis.X.Min = -30;
            Plot.Axis.X.Index = 3;
            Plot.Axis.X.TextVisibility = Visibility.Collapsed;
            Plot.Axis.X.Color = Brushes.DarkGray;


            Plot.Axis.Y.DockMode = AxisPlot.DockMode_t.Inner;
            Plot.Axis.Y.MajorUnitLineLength = 3;
            Plot.Axis.Y.MajorUnitMode = AxisPlot.MajorUnitMode_t.Outter;
            Plot.Axis.Y.Color = Brushes.DarkGray;
            Plot.Axis.Y.HorizontalTextAlignment = HorizontalAlignment.Left;
            Plot.Axis.Y.TextFormat = "F3";

            MAC = Plot.Series.Add();
            Plot.Series[MAC].Lineground = Brushes.Red;
            Plot.Series[MAC].FillVisibility = Visibility.Collapsed;
        }

        private void CurrentValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var currentValue = sender as BindingObject<SignedCurrent>;
            // The core may raise this off the UI thread. BeginInvoke queues the update on the
            // application dispatcher without blocking the caller.
            Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal, new Action(() =>
                    {
                        try
                        {
                            SignedCurrent signedCurrent = currentValue.Object;
                            double peak = Math.Abs(signedCurrent.Current);
                            // Readings of magnitude 200 or more are dropped entirely, leaving the
                            // chart, axis and text unchanged.
                            if (Math.Abs(signedCurrent.Current) < 200 && signedCurrent != null)
                            {
                                // X is the age of a point in readings: the new one goes in at 0
                                // and older ones shift by −1. Trimming at more than 30 before
                                // adding keeps 31 points spanning X −30..0, so the 32nd reading
                                // pushes out the point that would reach −31.
                                if (Plot.Series[MAC].Data.Count() > 30)
                                {
                                    index--;
                                    Plot.Series[MAC].Data.RemoveFirst();
                                }

                                foreach (var item in Plot.Series[MAC].Data)
                                {
                                    item.X -= 1;
                                }
                                Plot.Series[MAC].Add(0, signedCurrent.Current);
                                if (peak > Plot.Axis.Y.Max)
                                {
                                    // Grows the range to 110% of the new peak, rounded to one
                                    // decimal, with major units at a fifth of it. A peak of 12.34
                                    // gives ±13.6 with a unit of 2.72. The peak itself stays
                                    // the reading shown below.
                                    double range = Math.Round(peak * 1.1, 1);
                                    Plot.Axis.Y.SetAxis(range, -range, Math.Round(range * 0.2, 2));
                                }
                                else
                                {
                                    // Below the current maximum, the range is rebuilt from the
                                    // largest magnitude still in the window, including the new
                                    // point. This lets the axis shrink once a spike has scrolled
                                    // out.
                                    double storedPeak = double.MinValue;
                                    foreach (var item in Plot.Series[MAC].Data)
                                    {
                                        if (Math.Abs(item.Y) > storedPeak)
                                            storedPeak = Math.Abs(item.Y);
                                    }
                                    // The smallest preset above the stored peak is chosen, with
                                    // major units at a fifth of the range: a peak of 0.3 gives
                                    // ±0.5 with a unit of 0.1. At 10 or more, no branch matches
                                    // and the axis keeps its current range.
                                    if (storedPeak < 0.1)
                                        Plot.Axis.Y.SetAxis(0.100, -0.100, 0.020);
                                    else if (storedPeak < 0.5)
                                        Plot.Axis.Y.SetAxis(0.500, -0.500, 0.100);
                                    else if (storedPeak < 1.0)
                                        Plot.Axis.Y.SetAxis(1.000, -1.000, 0.200);
                                    else if (storedPeak < 2.0)
                                        Plot.Axis.Y.SetAxis(2.000, -2.000, 0.400);
                                    else if (storedPeak < 5.0)
                                        Plot.Axis.Y.SetAxis(5.000, -5.000, 1.000);
                                    else if (storedPeak < 10.0)
                                        Plot.Axis.Y.SetAxis(10.000, -10.000, 2.000);
                                }

                                // Fewer decimals for wider ranges: a range of ±13.6 gets F2, and
                                // one of ±110 gets F1.
                                if (Plot.Axis.Y.Max >= 100)
                                    Plot.Axis.Y.TextFormat = "F1";
                                else if (Plot.Axis.Y.Max >= 10)
                                    Plot.Axis.Y.TextFormat = "F2";
                                else
                                    Plot.Axis.Y.TextFormat = "F3";

                                // The readout shows only the magnitude, with the sign carried
                                // separately by SignText. For example, 0.5 shows as 0.500 and 25.5
                                // as 25.50.
                                string str = "f3";
                                if (signedCurrent.Sign == SignedCurrent.Sign_t.ACA)
                                {
                                    ModeText = "AC";
                                    SignText = "~";
                                }
                                else if (signedCurrent.Sign == SignedCurrent.Sign_t.DCA)
                                {
                                    ModeText = "DC";
                                    if (signedCurrent.Current >= 0)
                                        SignText = "+";
                                    else
                                        SignText = "-";
                                }
                                else
                                {
                                    // An unrecognised sign leaves SignText as it was.
                                    ModeText = "NaN";
                                }
                                if (peak >= 10) str = "F2";
                                ValueText = peak.ToString(str);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while handling a reading is logged through the core
                            // instead of escaping into the dispatcher.
                            Core.WriteError(
                                $"Continuous CurrentValueChanged => {ex.ToString()}");
                        }
                    }));
        }


        public RelayCommand UnloadedCommmand { get; set; }
        public RelayCommand LoadedCommmand { get; set; }
        public RelayCommand ResetCommmand { get; set; }
        public RelayCommand RecordCommmand { get; set; }

        public string RecordButtonText
        {
            get => _RecordButtonText;
            set
            {
                _RecordButtonText = value;
                OnPropertyChanged("RecordButtonText");
            }
        }
        private string _RecordButtonText = "REC";
        /// <summary>
        /// All commands are built here. The view is expected to bind them to its size, load,
        /// unload, reset and record events.
        /// </summary>
        public ContinuousViewModel()
        {
            SizeChangedCommmand = new RelayCommand((o) =>
            {
                if (o is UserControl view)
                {
                    // The scale is measured against a 580×450 base size and then reduced to 70%. A
                    // 1160×900 view gives 2 × 0.7 = 1.4, so lines become 2.8 thick with 16.8-point
                    // axis text, while an 800×450 view gives 0.7 and is clamped to 1.
                    double ScaleX2 = view.ActualWidth / 580;
                    double ScaleY2 = view.ActualHeight / 450;
                    double ScaleMin = Math.Min(ScaleX2, ScaleY2) * 0.7;
                    if (ScaleMin < 1) ScaleMin = 1;
                    ScaleX = ScaleMin;
                    ScaleY = ScaleMin;
                    if(Plot.Series[MAC] != null)
                    {
                        Plot.Series[MAC].LineThickness = 2 * ScaleMin;
                    }
                    Plot.Axis.Y.FontSize.Object = 12 * ScaleMin;
                }
            }, null);

            ResetCommmand = new RelayCommand((o) =>
            {
                // Only raises the flag; the core decides what is reset.
                Core.ResetFlag.Object = true;
            }, null);

            RecordCommmand = new RelayCommand((o) =>
            {
                if(Core.EnRecord)
                {
                    // Unsubscribing before restoring "REC" keeps later ticks from overwriting the
                    // label with a time.
                    Core.RecordTimerTick -= Core_RecordTimerTick;
                    RecordButtonText = "REC";
                    Core.EnRecord = false;
                }
                else
                {
                    Core.RecordTimerTick += Core_RecordTimerTick;
                    Core.EnRecord = true;
                }
            }, null);


            LoadedCommmand = new RelayCommand((o) =>
            {
                // Each run of InitialMeasurement adds another series and repoints MAC, so this
                // test decides whether a reload adds a series.
                if(MAC.Address != 0) InitialMeasurement();

                // Paired with the removal in UnloadedCommmand. Without it, every reload would add
                // one more handler, and each reading would then be plotted more than once.
                Core.CurrentValue.PropertyChanged += CurrentValue_PropertyChanged;
                Core.IsStart = true;

            }, null);

            UnloadedCommmand = new RelayCommand((o) =>
            {
                Core.CurrentValue.PropertyChanged -= CurrentValue_PropertyChanged;
                Core.IsStart = false;

            }, null);
        }
    }
}
