/*
 * A WPF user control that holds one sensor's MAC, slave address, three SignedCurrent readings and
 * a baud-rate mode for display, and animates its colours and opacity as its connection status
 * changes. Its state lives in dependency properties set by the owner, and their change callbacks
 * drive the visuals. IsConnected cross-fades the lb_addr and back backgrounds and the control's
 * opacity between three brushes, and raises Connected or DisConnected. EnEditMode, MinimizeMode
 * and IsSelected animate, resize or show named child elements. AddressText and BaudRate are
 * computed getters that reach bindings only through PropertyChanged, which the SlaveAddress and
 * BaudRateMode callbacks raise, while cb_Click re-raises a click as the bubbling Clicked routed
 * event.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DalroZo;
using DalroZo.Graphic;
using DalroZo.Libraries;
using MelteTia.Models;
using TC = MelteTia.Models.TerminalCore;


namespace MelteTia.UserControls
{
    public partial class SenserUnit : UserControl, INotifyPropertyChanged
    {
        #region Property changed
        /// <summary>
        /// Used only for AddressText and BaudRate, the two computed properties that have no
        /// dependency property of their own; every dependency property here notifies its bindings
        /// through WPF without this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region - Animation -
         /// <summary>
         /// Scale factors that default to 1, meaning no scaling; as dependency properties they can
         /// be bound or animated from outside.
         /// </summary>
         public double ScaleX
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }
        public double ScaleY
        {
            get { return (double)GetValue(ScaleYProperty); }
            set { SetValue(ScaleYProperty, value); }
        }
        public static readonly DependencyProperty ScaleXProperty =
                               DependencyProperty.Register("ScaleX", typeof(double), typeof(SenserUnit),
                               new PropertyMetadata((double)1));
        public static readonly DependencyProperty ScaleYProperty =
                               DependencyProperty.Register("ScaleY", typeof(double), typeof(SenserUnit),
                               new PropertyMetadata((double)1));


        #endregion

        #region - Public field -
        public SenserUnit()
        {
            // Set before InitializeComponent so that bindings in the control's markup that name no
            // source resolve against this control's own properties from the start.
            DataContext = this;
            this.InitializeComponent();
        }
        public MAC_Address_t MAC
        {
            get { return (MAC_Address_t)GetValue(MACProperty); }
            set { SetValue(MACProperty, value); }
        }
        public byte SlaveAddress
        {
            get { return (byte)GetValue(SlaveAddressProperty); }
            set { SetValue(SlaveAddressProperty, value); }
        }
        /// <summary>
        /// Formats SlaveAddress as uppercase hex with an H suffix, padding one-digit values with a
        /// leading zero: 0x1A gives "1AH" and 5 gives "05H". A byte never exceeds 0xFF, so the
        /// result is always two hex digits plus H. The text is rebuilt on each read, and bindings
        /// hear of a change only through the SlaveAddress callback.
        /// </summary>
        public string AddressText
        {
            get
            {
                if (SlaveAddress > 0x0F)
                {
                    return SlaveAddress.ToString("X") + "H";
                }
                else
                {
                    return "0" + SlaveAddress.ToString("X") + "H";
                }
            }
        }
        public SignedCurrent Value1
        {
            get { return (SignedCurrent)GetValue(Value1Property); }
            set { SetValue(Value1Property, value); }
        }
        public SignedCurrent Value2
        {
            get { return (SignedCurrent)GetValue(Value2Property); }
            set { SetValue(Value2Property, value); }
        }
        public SignedCurrent Value3
        {
            get { return (SignedCurrent)GetValue(Value3Property); }
            set { SetValue(Value3Property, value); }
        }
        public TC.BaudRate_t BaudRateMode
        {
            get { return (TC.BaudRate_t)GetValue(BaudRateModeProperty); }
            set { SetValue(BaudRateModeProperty, value); }
        }
        /// <summary>
        /// Translates BaudRateMode into its numeric rate on every read; any value not matched by a
        /// case falls back to 9600. Bindings refresh only because the BaudRateMode callback raises
        /// PropertyChanged for BaudRate.
        /// </summary>
        public int BaudRate
        {
            get
            {
                switch (BaudRateMode)
                {
                    case TC.BaudRate_t.BR9600: return 9600;
                    case TC.BaudRate_t.BR19200: return 19200;
                    case TC.BaudRate_t.BR38400: return 38400;
                    case TC.BaudRate_t.BR57600: return 57600;
                    case TC.BaudRate_t.BR125000: return 125000;
                    default: return 9600;
                }
            }
        }
        /// <summary>
        /// These flags all default to Visible. The MinimizeMode callback also writes
        /// Visibility_DataPanel, so a later MinimizeMode change overwrites a value the owner set
        /// directly.
        /// </summary>
        public Visibility Visibility_Value1
        {
            get { return (Visibility)GetValue(Visibility_Value1Property); }
            set { SetValue(Visibility_Value1Property, value); }
        }
        public Visibility Visibility_Value2
        {
            get { return (Visibility)GetValue(Visibility_Value2Property); }
            set { SetValue(Visibility_Value2Property, value); }
        }
        public Visibility Visibility_Value3
        {
            get { return (Visibility)GetValue(Visibility_Value3Property); }
            set { SetValue(Visibility_Value3Property, value); }
        }
        public Visibility Visibility_BaudRate
        {
            get { return (Visibility)GetValue(Visibility_BaudRateProperty); }
            set { SetValue(Visibility_BaudRateProperty, value); }
        }
        public Visibility Visibility_DataPanel
        {
            get { return (Visibility)GetValue(Visibility_DataPanelProperty); }
            set { SetValue(Visibility_DataPanelProperty, value); }
        }
        /// <summary>
        /// CLR wrapper over ClickedEvent so that handlers can be attached with += or in markup;
        /// AddHandler and RemoveHandler store them in the routed-event system rather than in a
        /// delegate field.
        /// </summary>
        public event RoutedEventHandler Clicked
        {
            add
            {
                this.AddHandler(ClickedEvent, value);
            }
            remove
            {
                this.RemoveHandler(ClickedEvent, value);
            }
        }
        #endregion

        #region - instance field -


        public static readonly DependencyProperty MACProperty =
            DependencyProperty.Register("MAC", typeof(MAC_Address_t), typeof(SenserUnit),
                new PropertyMetadata(default(MAC_Address_t)));
        /// <summary>
        /// The default slave address is 1, which shows as "01H". The callback notifies AddressText
        /// because that getter is derived from this value.
        /// </summary>
        public static readonly DependencyProperty SlaveAddressProperty =
            DependencyProperty.Register("SlaveAddress", typeof(byte), typeof(SenserUnit),
                new PropertyMetadata((byte)1, (d, e) => ((SenserUnit)d).OnPropertyChanged("AddressText")));
        /// <summary>
        /// The defaults are 1.234 with Sign_t.DCA, 1.234 with ACA and 27 with TEMP. Each default
        /// object is created once, at registration, and serves every control that never sets the
        /// property.
        /// </summary>
        public static readonly DependencyProperty Value1Property =
            DependencyProperty.Register("Value1", typeof(SignedCurrent), typeof(SenserUnit),
                new PropertyMetadata(new SignedCurrent(SignedCurrent.Sign_t.DCA,1.234)));
        public static readonly DependencyProperty Value2Property =
            DependencyProperty.Register("Value2", typeof(SignedCurrent), typeof(SenserUnit),
                new PropertyMetadata(new SignedCurrent(SignedCurrent.Sign_t.ACA, 1.234)));
        public static readonly DependencyProperty Value3Property =
            DependencyProperty.Register("Value3", typeof(SignedCurrent), typeof(SenserUnit),
                new PropertyMetadata(new SignedCurrent(SignedCurrent.Sign_t.TEMP, 27)));
        /// <summary>
        /// Starts at TC.BaudRate_t.Default. The callback raises PropertyChanged for BaudRate
        /// because that getter is derived from this value.
        /// </summary>
        public static readonly DependencyProperty BaudRateModeProperty =
            DependencyProperty.Register("BaudRateMode", typeof(TC.BaudRate_t), typeof(SenserUnit),
                new PropertyMetadata(TC.BaudRate_t.Default, (d, e) => ((SenserUnit)d).OnPropertyChanged("BaudRate")));
        public static readonly DependencyProperty Visibility_Value1Property =
            DependencyProperty.Register("Visibility_Value1", typeof(Visibility), typeof(SenserUnit),
                new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty Visibility_Value2Property =
            DependencyProperty.Register("Visibility_Value2", typeof(Visibility), typeof(SenserUnit),
                new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty Visibility_Value3Property =
            DependencyProperty.Register("Visibility_Value3", typeof(Visibility), typeof(SenserUnit),
                new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty Visibility_BaudRateProperty =
            DependencyProperty.Register("Visibility_BaudRate", typeof(Visibility), typeof(SenserUnit),
                new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty Visibility_DataPanelProperty =
            DependencyProperty.Register("Visibility_DataPanel", typeof(Visibility), typeof(SenserUnit),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Registered with the bubbling strategy, so a Clicked raised here travels from this
        /// control up through its ancestors, which can handle it by ClickedEvent.
        /// </summary>
        public static RoutedEvent ClickedEvent = EventManager.RegisterRoutedEvent("Clicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SenserUnit));

        /// <summary>
        /// Raises a new event whose source is this control, so handlers above it see which
        /// SenserUnit was clicked rather than an inner element.
        /// </summary>
        private void cb_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ClickedEvent, this));
        }
        #endregion

        #region - Appreance -
        public static readonly DependencyProperty SensorBrushProperty =
            DependencyProperty.Register("SensorBrush", typeof(Brush), typeof(SenserUnit),
                new PropertyMetadata(Brushes.White, (d, e) =>
                    {
                        SenserUnit s = (SenserUnit)d;
                        Brush b = (Brush)e.NewValue;
                        // Recolours only while IsConnected is Connected. In any other state the
                        // new brush is simply stored and becomes the target the next time the
                        // status changes to Connected. The value must be a SolidColorBrush,
                        // because its Color is copied into two fresh brushes for lb_addr and back
                        // instead of the assigned brush being shared.
                        if (e.OldValue != e.NewValue)
                        {
                            if(s!=null)
                            {
                                if (s.IsConnected == Status_t.Connected)
                                {
                                    s.lb_addr.Background = new SolidColorBrush(((SolidColorBrush)b).Color);
                                    s.back.Background = new SolidColorBrush(((SolidColorBrush)b).Color);
                                }
                            }
                        }
                }));
        public Brush SensorBrush
        {
            get { return (Brush)GetValue(SensorBrushProperty); }
            set { SetValue(SensorBrushProperty, value); }
        }
        /// <summary>
        /// Target colour for the DisConnected state. Because the IsConnected callback starts from
        /// this colour by default, it is also the start colour when the old status is TimeOut or
        /// Unknow.
        /// </summary>
        public static readonly DependencyProperty LostConnectBrushProperty =
            DependencyProperty.Register("LostConnectBrush", typeof(Brush), typeof(SenserUnit),
                new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255,67,19,19))));
        public Brush LostConnectBrush
        {
            get { return (Brush)GetValue(LostConnectBrushProperty); }
            set { SetValue(LostConnectBrushProperty, value); }
        }
        /// <summary>
        /// Target colour while Connecting, and the start colour when leaving that state.
        /// </summary>
        public static readonly DependencyProperty ConnectingBrushProperty =
            DependencyProperty.Register("ConnectingBrush", typeof(Brush), typeof(SenserUnit),
                new PropertyMetadata(Brushes.Orange));
        public Brush ConnectingBrush
        {
            get { return (Brush)GetValue(ConnectingBrushProperty); }
            set { SetValue(ConnectingBrushProperty, value); }
        }
        public static readonly DependencyProperty LostConnectOpacityProperty =
            DependencyProperty.Register("LostConnectOpacity", typeof(double), typeof(SenserUnit),
                new PropertyMetadata(0.5));
        public double LostConnectOpacity
        {
            get { return (double)GetValue(LostConnectOpacityProperty); }
            set { SetValue(LostConnectOpacityProperty, value); }
        }

        /// <summary>
        /// Both events are raised from the IsConnected callback right after the animations toward
        /// DisConnected or Connected are started; Connecting raises no event.
        /// </summary>
        public event EventHandler DisConnected;
        public event EventHandler Connected;
        /// <summary>
        /// The visual states in connection order. The IsConnected callback maps the first three to a
        /// brush and an opacity.
        /// </summary>
        public enum Status_t
        {
            DisConnected,
            Connecting,
            Connected,
            /// <summary>
            /// TimeOut and Unknow match no case in the IsConnected callback. Switching to either
            /// leaves the visuals unchanged and raises no event; switching away from either starts
            /// from LostConnectBrush's colour at opacity 0.
            /// </summary>
            TimeOut,
            Unknow
        }
        public Status_t IsConnected
        {
            get { return (Status_t)GetValue(IsConnectedProperty); }
            set { SetValue(IsConnectedProperty, value); }
        }
        /// <summary>
        /// The default is DisConnected. WPF does not run the callback for a default value, or when
        /// the new value equals the old, so a new control gets no animation and no DisConnected
        /// event until the status actually changes.
        /// </summary>
        public static readonly DependencyProperty IsConnectedProperty =
            DependencyProperty.Register("IsConnected", typeof(Status_t), typeof(SenserUnit),
                new PropertyMetadata(Status_t.DisConnected, (d, e) =>
                    {
                        SenserUnit s = (SenserUnit)d;
                        if(s!=null)
                        {
                            // The start colour defaults to LostConnectBrush and the start opacity
                            // to 0, and the first switch overwrites both from the old status. It
                            // uses fixed opacities (0.2, 0.5 or 1) rather than the control's
                            // current Opacity, so a status change made mid-animation jumps to that
                            // value first.
                            Color from = ((SolidColorBrush)s.LostConnectBrush).Color;
                            Color to;
                            double fromOpa = 0;
                            switch ((Status_t)e.OldValue)
                            {
                                case Status_t.DisConnected:
                                    from = ((SolidColorBrush)s.LostConnectBrush).Color;
                                    fromOpa = 0.2;
                                    break;
                                case Status_t.Connecting:
                                    from = ((SolidColorBrush)s.ConnectingBrush).Color;
                                    fromOpa = 0.5;
                                    break;
                                case Status_t.Connected:
                                    from = ((SolidColorBrush)s.SensorBrush).Color;
                                    fromOpa = 1;
                                    break;
                                default: break;
                            }
                            // Picks the target from the new status. Each handled case sets the
                            // spinner, fades both backgrounds and the control's opacity over 500
                            // ms, then raises its event, if it has one. Example: going from
                            // Connecting to Connected fades from ConnectingBrush's colour at
                            // opacity 0.5 to SensorBrush's colour at 1, collapses loadSpinner and
                            // raises Connected.
                            switch ((Status_t)e.NewValue)
                            {
                                default: break;
                                case Status_t.DisConnected:
                                    s.loadSpinner.Visibility = Visibility.Collapsed;
                                    // Copying A, R, G and B gives the same Color the brush holds.
                                    // All three state brushes must be SolidColorBrush, or these
                                    // casts throw InvalidCastException.
                                    to = Color.FromArgb(((SolidColorBrush)s.LostConnectBrush).Color.A
                                    , ((SolidColorBrush)s.LostConnectBrush).Color.R
                                    , ((SolidColorBrush)s.LostConnectBrush).Color.G
                                    , ((SolidColorBrush)s.LostConnectBrush).Color.B);
                                    UIAnimation.ColorAnimation(s.lb_addr.Background, from, to, TimeSpan.FromMilliseconds(500));
                                    UIAnimation.ColorAnimation(s.back.Background, from, to, TimeSpan.FromMilliseconds(500));
                                    UIAnimation.DoubleAnimation(s, UserControl.OpacityProperty, fromOpa, 0.2, TimeSpan.FromMilliseconds(500));
                                    // The callback runs inside SetValue, so handlers run
                                    // synchronously within the assignment to IsConnected, after
                                    // the animations have been started.
                                    s.DisConnected?.Invoke(s, EventArgs.Empty);
                                    break;
                                case Status_t.Connecting:
                                    // The spinner is visible only in Connecting; the DisConnected
                                    // and Connected cases both collapse it.
                                    s.loadSpinner.Visibility = Visibility.Visible;
                                    to = Color.FromArgb(((SolidColorBrush)s.ConnectingBrush).Color.A
                                    , ((SolidColorBrush)s.ConnectingBrush).Color.R
                                    , ((SolidColorBrush)s.ConnectingBrush).Color.G
                                    , ((SolidColorBrush)s.ConnectingBrush).Color.B);
                                    UIAnimation.ColorAnimation(s.lb_addr.Background, from, to, TimeSpan.FromMilliseconds(500));
                                    UIAnimation.ColorAnimation(s.back.Background, from, to, TimeSpan.FromMilliseconds(500));
                                    // Connecting ends at half opacity and, unlike the other two
                                    // cases, raises no event.
                                    UIAnimation.DoubleAnimation(s, UserControl.OpacityProperty, fromOpa, 0.5, TimeSpan.FromMilliseconds(500));

                                    break;
                                case Status_t.Connected:
                                    s.loadSpinner.Visibility = Visibility.Collapsed;
                                    to = Color.FromArgb(((SolidColorBrush)s.SensorBrush).Color.A
                                    , ((SolidColorBrush)s.SensorBrush).Color.R
                                    , ((SolidColorBrush)s.SensorBrush).Color.G
                                    , ((SolidColorBrush)s.SensorBrush).Color.B);
                                    UIAnimation.ColorAnimation(s.lb_addr.Background, from, to, TimeSpan.FromMilliseconds(500));
                                    UIAnimation.ColorAnimation(s.back.Background, from, to, TimeSpan.FromMilliseconds(500));
                                    // Connected is the only state that ends fully opaque.
                                    UIAnimation.DoubleAnimation(s, UserControl.OpacityProperty, fromOpa, 1, TimeSpan.FromMilliseconds(500));


                                    s.Connected?.Invoke(s, EventArgs.Empty);
                                    break;
                            }
                        }
                    }));

        public bool EnEditMode
        {
            get { return (bool)GetValue(EnEditModeProperty); }
            set { SetValue(EnEditModeProperty, value); }
        }
        public static readonly DependencyProperty EnEditModeProperty =
                               DependencyProperty.Register("EnEditMode", typeof(bool), typeof(SenserUnit),
                               new PropertyMetadata(false, (d, e) =>
                               {
                                   SenserUnit s = (SenserUnit)d;
                                   bool val = (bool)e.NewValue;
                                   if (e.OldValue != e.NewValue)
                                   {
                                       if (s!=null)
                                       {
                                           // Entering edit mode makes cb transparent at once,
                                           // widens cancel from 0 to 30 over 150 ms, and fades cb
                                           // from 0 to 1 over 150 ms with an extra 50 ms TimeSpan.
                                           // Leaving edit mode reverses both animations, passing 0
                                           // ms to the fade and 100 ms to the width animation as
                                           // that extra TimeSpan.
                                           if (val)
                                           {
                                               s.cb.Opacity = 0;
                                               UIAnimation.DoubleAnimation(s.cancel, WidthProperty, 0, 30, new TimeSpan(0, 0, 0, 0, 150));
                                               UIAnimation.DoubleAnimation(s.cb, OpacityProperty, 0, 1, new TimeSpan(0, 0, 0, 0, 150), new TimeSpan(0, 0, 0, 0, 50));
                                           }
                                           else
                                           {
                                               UIAnimation.DoubleAnimation(s.cb, OpacityProperty, 1, 0, new TimeSpan(0, 0, 0, 0, 150), new TimeSpan(0, 0, 0, 0, 0));
                                               UIAnimation.DoubleAnimation(s.cancel, WidthProperty, 30, 0, new TimeSpan(0, 0, 0, 0, 150), new TimeSpan(0, 0, 0, 0, 100));
                                           }
                                       }
                                   }
                               }));
        public bool MinimizeMode
        {
            get { return (bool)GetValue(MinimizeModeProperty); }
            set { SetValue(MinimizeModeProperty, value); }
        }
        public static readonly DependencyProperty MinimizeModeProperty =
            DependencyProperty.Register("MinimizeMode", typeof(bool), typeof(SenserUnit),
                new PropertyMetadata(false, (d, e) =>
                    {
                        SenserUnit s = (SenserUnit)d;
                        bool val = (bool)e.NewValue;
                        if (e.OldValue != e.NewValue)
                        {
                            if(s!=null)
                            {
                                // Minimising hides the data panel through Visibility_DataPanel and
                                // sets lb_addr to a width of 30 with a 0.5 border, so the address
                                // label stands alone. Restoring sets the width to 60 and removes
                                // the border. These fixed widths replace any width lb_addr had
                                // before.
                                if (val)
                                {
                                    s.Visibility_DataPanel = Visibility.Collapsed;
                                    s.lb_addr.Width = 30;
                                    s.lb_addr.BorderThickness = new Thickness(0.5);
                                }
                                else
                                {
                                    s.Visibility_DataPanel = Visibility.Visible;
                                    s.lb_addr.Width = 60;
                                    s.lb_addr.BorderThickness = new Thickness(0);
                                }
                            }
                        }
                    }));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(SenserUnit),
                new PropertyMetadata(false, (d, e) =>
                    {
                        SenserUnit s = (SenserUnit)d;
                        bool b = (bool)e.NewValue;
                        if(e.OldValue != e.NewValue)
                        {
                            if(s!=null)
                            {
                                // Selection shows through border1's opacity: 0.2 when selected and
                                // 0 otherwise. Each call is passed a zero TimeSpan, unlike the 150
                                // ms used for edit mode.
                                if(b)
                                {
                                    UIAnimation.DoubleAnimation(s.border1, OpacityProperty,0, 0.2,new TimeSpan(0,0,0,0,0));
                                }
                                else
                                {
                                    UIAnimation.DoubleAnimation(s.border1, OpacityProperty, 0.2, 0, new TimeSpan(0, 0, 0, 0, 0));
                                }
                            }
                        }
                    }));
        #endregion
    }
}
