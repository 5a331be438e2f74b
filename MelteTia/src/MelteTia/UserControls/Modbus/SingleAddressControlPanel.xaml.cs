/*
 * A WPF user control that holds five string dependency properties, so XAML can set them or bind
 * them to data. Each CLR property wraps GetValue and SetValue on its registered field. Until a
 * value is assigned, each property returns the default given in its metadata.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelteTia.UserControls.Modbus
{
    /// <summary>
    /// Interaction logic for SingleAddressControlPanel.xaml
    /// </summary>
    public partial class SingleAddressControlPanel : UserControl
    {
        public SingleAddressControlPanel()
        {
            // Loads the companion XAML markup, so the control's visual tree exists before it is
            // used.
            InitializeComponent();
        }

        public SingleAddressControlPanel(MelteTia.Views.I2CView b)
        {
            InitializeComponent();
        }

        public string Address
        {
            // GetValue returns the effective value, which may come from a local value, a binding,
            // a style or the registered default. The cast matches the string type used at
            // registration.
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        /// <summary>
        /// The registered name must match the wrapper property's name for XAML and bindings to
        /// resolve it. The default "Address" is what the property reads before anything is
        /// assigned.
        /// </summary>
        public static readonly
                DependencyProperty AddressProperty = DependencyProperty.Register(
                "Address",
                typeof(string),
                typeof(SingleAddressControlPanel),
                new PropertyMetadata("Address"));


        public string Display
        {
            get { return (string)GetValue(DisplayProperty); }
            set { SetValue(DisplayProperty, value); }
        }

        public static readonly
                DependencyProperty DisplayProperty = DependencyProperty.Register(
                "Display",
                typeof(string),
                typeof(SingleAddressControlPanel),
                new PropertyMetadata("Display"));

        public string DisplayPopUp
        {
            get { return (string)GetValue(DisplayPopUpProperty); }
            set { SetValue(DisplayPopUpProperty, value); }
        }

        public static readonly
                DependencyProperty DisplayPopUpProperty = DependencyProperty.Register(
                "DisplayPopUp",
                typeof(string),
                typeof(SingleAddressControlPanel),
                new PropertyMetadata("DisplayPopUp"));


        public string ChangeTo
        {
            get { return (string)GetValue(ChangeToProperty); }
            set { SetValue(ChangeToProperty, value); }
        }

        /// <summary>
        /// ChangeTo and ChangeToPopUp both default to "Change To:". The other three properties
        /// default to their own names.
        /// </summary>
        public static readonly
                DependencyProperty ChangeToProperty = DependencyProperty.Register(
                "ChangeTo",
                typeof(string),
                typeof(SingleAddressControlPanel),
                new PropertyMetadata("Change To:"));

        public string ChangeToPopUp
        {
            get { return (string)GetValue(ChangeToPopUpProperty); }
            set { SetValue(ChangeToPopUpProperty, value); }
        }

        public static readonly
                DependencyProperty ChangeToPopUpProperty = DependencyProperty.Register(
                "ChangeToPopUp",
                typeof(string),
                typeof(SingleAddressControlPanel),
                new PropertyMetadata("Change To:"));

    }

}
