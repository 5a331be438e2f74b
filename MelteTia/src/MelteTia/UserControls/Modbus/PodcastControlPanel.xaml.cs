/*
 * Holds the captions and the baud-rate row visibility of a control panel as dependency properties,
 * each with an English default, so they can be set or bound per instance. The constructor may
 * collapse the baud-rate row, and Core exposes the shared TerminalCore instance captured when the
 * panel is created.
 */
using System.Windows;
using System.Windows.Controls;
using MelteTia.Models;
using MelteTia.Tools;

namespace MelteTia.UserControls.Modbus
{
    /// <summary>
    /// PodcastControlPanel.xaml 的互動邏輯
    /// </summary>
    public partial class PodcastControlPanel:UserControl
    {
        /// <summary>
        /// There is no parameterless constructor, so this control can only be created in code, not
        /// from XAML markup. When hideBaudRate is true Visibility_BaudRate starts Collapsed; otherwise it
        /// keeps its default, Visible.
        /// </summary>
        public PodcastControlPanel(bool hideBaudRate)
        {
            InitializeComponent();
            if (hideBaudRate)
            {
                // Set after InitializeComponent as a local value, so it overrides the registered
                // default and can still be changed later.
                Visibility_BaudRate = Visibility.Collapsed;
            }
        }




        #region 屬性設定 
        /// <summary>
        /// Typed as Visibility rather than bool, so it can be bound straight to an element's
        /// Visibility without a converter.
        /// </summary>
        public static readonly DependencyProperty Visibility_BaudRateProperty = DependencyProperty.Register(
        "Visibility_BaudRate", typeof(Visibility), typeof(PodcastControlPanel), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 傳輸速度 顯示狀態
        /// </summary>
        public Visibility Visibility_BaudRate
        {
            get { return (Visibility)GetValue(Visibility_BaudRateProperty); }
            set { SetValue(Visibility_BaudRateProperty, value); }
        }

        /// <summary>
        /// 掃描 
        /// </summary>
        public static readonly DependencyProperty ScanProperty = DependencyProperty.Register(
        "Scan", typeof(string), typeof(PodcastControlPanel), new PropertyMetadata("Scan"));

        /// <summary>
        /// The string properties from here on each hold one caption; a value set on an instance
        /// replaces the registered default for that instance only.
        /// </summary>
        public string Scan
        {
            get { return (string)GetValue(ScanProperty); }
            set { SetValue(ScanProperty, value); }
        }

        /// <summary>
        /// 重新掃描
        /// </summary>
        public static readonly DependencyProperty ReScanTextProperty = DependencyProperty.Register(
        "ReScanText", typeof(string), typeof(PodcastControlPanel), new PropertyMetadata("ReScan"));

        public string ReScanText
        {
            get { return (string)GetValue(ReScanTextProperty); }
            set { SetValue(ReScanTextProperty, value); }
        }

        /// <summary>
        /// 重新掃描 按鈕彈出文字
        /// </summary>
        public static readonly DependencyProperty ReScanPopUpProperty = DependencyProperty.Register(
        "ReScanPopUp", typeof(string), typeof(PodcastControlPanel), new PropertyMetadata("ReScan"));

        /// <summary>
        /// ReScanPopUp starts with the same text as ReScanText but is a separate property, so
        /// setting one leaves the other at its default.
        /// </summary>
        public string ReScanPopUp
        {
            get { return (string)GetValue(ReScanPopUpProperty); }
            set { SetValue(ReScanPopUpProperty, value); }
        }

        /// <summary>
        /// 重設裝置
        /// </summary>
        public static readonly DependencyProperty FactoryResetTextProperty = DependencyProperty.Register(
        "FactoryResetText", typeof(string), typeof(PodcastControlPanel), new PropertyMetadata("FactoryReset"));

        public string FactoryResetText
        {
            get { return (string)GetValue(FactoryResetTextProperty); }
            set { SetValue(FactoryResetTextProperty, value); }
        }

        /// <summary>
        /// 重設裝置 按鈕彈出文字
        /// </summary>
        public static readonly DependencyProperty FactoryResetPopUpProperty = DependencyProperty.Register(
        "FactoryResetPopUp", typeof(string), typeof(PodcastControlPanel), new PropertyMetadata("FactoryReset"));

        /// <summary>
        /// Likewise independent of FactoryResetText despite the matching default.
        /// </summary>
        public string FactoryResetPopUp
        {
            get { return (string)GetValue(FactoryResetPopUpProperty); }
            set { SetValue(FactoryResetPopUpProperty, value); }
        }


        /// <summary>
        /// 裝置編號 
        /// </summary>
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
        "Address", typeof(string), typeof(PodcastControlPanel), new PropertyMetadata("Address"));

        /// <summary>
        /// Its default is the literal text Address.
        /// </summary>
        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }


        /// <summary>
        /// 傳輸速度 
        /// </summary>
        public static readonly DependencyProperty BaudRateTextProperty = DependencyProperty.Register(
        "BaudRateText", typeof(string), typeof(PodcastControlPanel), new PropertyMetadata("BaudRate"));

        public string BaudRateText
        {
            get { return (string)GetValue(BaudRateTextProperty); }
            set { SetValue(BaudRateTextProperty, value); }
        }

        /// <summary>
        /// 傳輸速度 按鈕彈出文字
        /// </summary>
        public static readonly DependencyProperty BaudRatePopUpProperty = DependencyProperty.Register(
        "BaudRatePopUp", typeof(string), typeof(PodcastControlPanel), new PropertyMetadata("BaudRate"));

        /// <summary>
        /// Independent of BaudRateText, like the other PopUp texts.
        /// </summary>
        public string BaudRatePopUp
        {
            get { return (string)GetValue(BaudRatePopUpProperty); }
            set { SetValue(BaudRatePopUpProperty, value); }
        }
        #endregion
        /// <summary>
        /// Assigned from TerminalCore.Instance before the constructor body runs. It is a plain
        /// property with no change notification, so bindings will not see a later reassignment, and
        /// reassigning it changes only this panel's reference, not the shared instance.
        /// </summary>
        public TerminalCore Core { get; set; } = TerminalCore.Instance;
    }
}
