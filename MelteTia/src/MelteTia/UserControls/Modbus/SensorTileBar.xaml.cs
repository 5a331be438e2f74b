/*
 * A WPF user control that exposes a set of dependency properties for its XAML to bind to: text
 * values, per-field visibilities, two scale factors, a command and an edit-mode flag. Most
 * properties only store values in the dependency property system; the control's code reacts to
 * none of them. Edit mode is the exception: each change runs a callback that animates the named
 * elements cb and cancel. Those fields are assigned by InitializeComponent, so edit-mode changes
 * made before it has run produce no animation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DalroZo.Libraries;

namespace MelteTia.UserControls.Modbus
{
    /// <summary>
    /// SensorTileBar.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SensorTileBar : UserControl
    {
        /// <summary>
        /// Both scale factors default to 1 and have no validation or coercion, so any double value,
        /// including zero or a negative number, is stored as given.
        /// </summary>
        public static readonly DependencyProperty ScaleXProperty =
           DependencyProperty.Register("ScaleX", typeof(double), typeof(SensorTileBar), new PropertyMetadata(1d));
        public static readonly DependencyProperty ScaleYProperty =
           DependencyProperty.Register("ScaleY", typeof(double), typeof(SensorTileBar), new PropertyMetadata(1d));

        /// <summary>
        /// Each string property's default is its own property name, so an unbound tile shows
        /// placeholder text such as "Address" or "Value1" rather than an empty string.
        /// </summary>
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(string), typeof(SensorTileBar), new PropertyMetadata("Address"));

        public static readonly DependencyProperty Value1Property =
            DependencyProperty.Register("Value1", typeof(string), typeof(SensorTileBar), new PropertyMetadata("Value1"));

        public static readonly DependencyProperty Value2Property =
            DependencyProperty.Register("Value2", typeof(string), typeof(SensorTileBar), new PropertyMetadata("Value2"));

        public static readonly DependencyProperty Value3Property =
            DependencyProperty.Register("Value3", typeof(string), typeof(SensorTileBar), new PropertyMetadata("Value3"));

        public static readonly DependencyProperty Visibility_Value1Property =
            DependencyProperty.Register("Visibility_Value1", typeof(Visibility), typeof(SensorTileBar), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Value2 is the only field collapsed by default; Value1, Value3 and the baud rate start
        /// visible.
        /// </summary>
        public static readonly DependencyProperty Visibility_Value2Property =
            DependencyProperty.Register("Visibility_Value2", typeof(Visibility), typeof(SensorTileBar), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty Visibility_Value3Property =
            DependencyProperty.Register("Visibility_Value3", typeof(Visibility), typeof(SensorTileBar), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty Visibility_BaudRateProperty =
            DependencyProperty.Register("Visibility_BaudRate", typeof(Visibility), typeof(SensorTileBar), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Temp and BaudRate are plain strings: no parsing or formatting is done here, so the
        /// caller supplies the final display text.
        /// </summary>
        public static readonly DependencyProperty TempProperty =
           DependencyProperty.Register("Temp", typeof(string), typeof(SensorTileBar), new PropertyMetadata("Temp"));

        public static readonly DependencyProperty BaudRateProperty =
           DependencyProperty.Register("BaudRate", typeof(string), typeof(SensorTileBar), new PropertyMetadata("BaudRate"));

        //삭제 버튼 동작하게 하기 위해 추가
        public static readonly DependencyProperty SensorClearClickCommandProperty =
           DependencyProperty.Register("SensorClearClickCommand", typeof(ICommand), typeof(SensorTileBar));

        //Edit 모드시 뒤에 숫자 감추고 삭제 버튼 나오게 하기 위해 추가 
        public static readonly DependencyProperty IsEditModeProperty =
            DependencyProperty.Register("IsEditMode", typeof(bool), typeof(SensorTileBar),
                new PropertyMetadata(false, (d, e) =>
                {
                    // A failed cast yields null, and the guard on the next line then skips the
                    // whole change.
                    SensorTileBar s = d as SensorTileBar;
                    // cb and cancel come from the XAML and are assigned in InitializeComponent. If
                    // either is still null, the new value is stored but nothing here ever applies
                    // the matching visual state.
                    if (s != null && s.cb != null && s.cancel != null)
                    {
                        // On entry the cancel element widens from 0 to 30 over 150 ms and cb's
                        // opacity runs from 0 to 1. On exit the two are reversed, with different
                        // trailing TimeSpan arguments passed to UIAnimation.
                        if ((bool)e.NewValue)
                        {
                            // Zeroes cb's local opacity before its animation is started, so its
                            // base value matches the animation's starting value of 0.
                            s.cb.Opacity = 0;
                            UIAnimation.DoubleAnimation(s.cancel, Grid.WidthProperty, 0, 30, TimeSpan.FromMilliseconds(150));
                            UIAnimation.DoubleAnimation(s.cb, Grid.OpacityProperty, 0, 1, TimeSpan.FromMilliseconds(150), TimeSpan.FromMilliseconds(50));
                        }
                        else
                        {
                            // Leaving edit mode undoes the entry steps: cb's opacity goes from 1
                            // to 0 and cancel's width from 30 to 0, each over 150 ms.
                            UIAnimation.DoubleAnimation(s.cb, Grid.OpacityProperty, 1, 0, TimeSpan.FromMilliseconds(150), TimeSpan.FromMilliseconds(0));
                            UIAnimation.DoubleAnimation(s.cancel, Grid.WidthProperty, 30, 0, TimeSpan.FromMilliseconds(150), TimeSpan.FromMilliseconds(100));
                        }
                    }

                }
            ));

        /// <summary>
        /// These CLR wrappers only forward to GetValue/SetValue; XAML bindings and animations go to
        /// the dependency property directly and never run these accessors.
        /// </summary>
        public double ScaleX
        {
            get { return (double)this.GetValue(ScaleXProperty); }
            set { this.SetValue(ScaleXProperty, value); }
        }
        public double ScaleY
        {
            get { return (double)this.GetValue(ScaleYProperty); }
            set { this.SetValue(ScaleYProperty, value); }
        }

        public string Address
        {
            get { return (string)this.GetValue(AddressProperty); }
            set { this.SetValue(AddressProperty, value); }
        }

        public string Value1
        {
            get { return (string)this.GetValue(Value1Property); }
            set { this.SetValue(Value1Property, value); }
        }

        public string Value2
        {
            get { return (string)this.GetValue(Value2Property); }
            set { this.SetValue(Value2Property, value); }
        }

        public string Value3
        {
            get { return (string)this.GetValue(Value3Property); }
            set { this.SetValue(Value3Property, value); }
        }

        public Visibility Visibility_Value1
        {
            get { return (Visibility)this.GetValue(Visibility_Value1Property); }
            set { this.SetValue(Visibility_Value1Property, value); }
        }

        public Visibility Visibility_Value2
        {
            get { return (Visibility)this.GetValue(Visibility_Value2Property); }
            set { this.SetValue(Visibility_Value2Property, value); }
        }

        public Visibility Visibility_Value3
        {
            get { return (Visibility)this.GetValue(Visibility_Value3Property); }
            set { this.SetValue(Visibility_Value3Property, value); }
        }


        public Visibility Visibility_BaudRate
        {
            get { return (Visibility)this.GetValue(Visibility_BaudRateProperty); }
            set { this.SetValue(Visibility_BaudRateProperty, value); }
        }

        public string Temp
        {
            get { return (string)this.GetValue(TempProperty); }
            set { this.SetValue(TempProperty, value); }
        }
        public string BaudRate
        {
            get { return (string)this.GetValue(BaudRateProperty); }
            set { this.SetValue(BaudRateProperty, value); }
        }

        /// <summary>
        /// The command is registered without metadata, so it is null until a binding or caller sets
        /// it.
        /// </summary>
        public ICommand SensorClearClickCommand
        {
            get { return (ICommand)this.GetValue(SensorClearClickCommandProperty); }
            set { this.SetValue(SensorClearClickCommandProperty, value); }
        }

        /// <summary>
        /// Only changes to the value run the registered callback; setting the value it already
        /// holds runs no animation.
        /// </summary>
        public bool IsEditMode
        {
            get { return (bool)this.GetValue(IsEditModeProperty); }
            set { this.SetValue(IsEditModeProperty, value); }
        }

        /// <summary>
        /// InitializeComponent builds the XAML tree and assigns cb and cancel, which the edit-mode
        /// callback requires.
        /// </summary>
        public SensorTileBar()
        {
            InitializeComponent();
        }
    }
}
