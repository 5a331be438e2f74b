/*
 * Code-behind for a settings control that opens or picks the record folder, shows a hover popup
 * with localized guide text, and passes control events to the view model's commands. The
 * constructor builds the popup before it reads the DataContext, and the popup's scale follows
 * ScaleX and ScaleY on that DataContext. One shared BindingObject holds the popup text.
 * Mouse-enter sets that text from the sender's type and name, then anchors and opens the popup,
 * and mouse-leave closes it. Folder changes go to the shared TerminalCore instance and are saved
 * through its SaveFile.
 */
namespace MelteTia.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Controls.Primitives;
    using System.IO;
    using System.Diagnostics;
    using MelteTia.Models;
    using MelteTia.ViewModels;
    using DalroZo.Libraries.ObservableClass;
    using System.Reflection;

    /// <summary>
    /// SettingView.xaml 的互動邏輯
    /// </summary>
    public partial class SettingView : UserControl
    {
        /// <summary>
        /// Defaults to the TerminalCore singleton, so RecordLocation changes made here land on that
        /// shared object.
        /// </summary>
        public TerminalCore core { get; set; } = TerminalCore.Instance;
        SettingViewModel vm;
        Popup GuidePopup;
        /// <summary>
        /// The popup label's content is bound to this object's Binding, so assigning Object changes
        /// the popup text; it reads "Text!!" until a hover sets it.
        /// </summary>
        BindingObject<string> PopupText = new BindingObject<string>("Text!!");
        public SettingView()
        {
            InitializeComponent();
            Init_PopUp();
            // Read once here: the XAML creates the SettingViewModel DataContext, so it exists
            // after InitializeComponent (Init_PopUp above binds to it too).
            vm = this.DataContext as SettingViewModel;
        }

        private void OpenFileLocationButton_Click(object sender, RoutedEventArgs e)
        {
            // The folder path itself becomes the FileName of the started process.
            Process fileLocation = new Process();
            try
            {
                string recordLocation = RecordLocationTextBox.Text;

                // Only an existing folder is started; a missing folder and any exception from
                // Start show the same message.
                if (Directory.Exists(recordLocation))
                {
                    fileLocation.StartInfo.FileName = recordLocation;
                    fileLocation.Start();
                }
                
                else
                {
                    MessageBox.Show("the Location you selected is not Existed!!");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("the Location you selected is not Existed!!");
            }
        }

        /// <summary>
        /// 設定儲存資料夾位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Edit_Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog setRecord = new System.Windows.Forms.FolderBrowserDialog();
            // A cancelled dialog changes and saves nothing.
            if (setRecord.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Stores the chosen folder relative to the working folder, where the recorder
                // looks it up: with C:\App current and C:\App\Rec picked, this gives "Rec".
                // Folders outside it stay absolute.
                string myRuningLocation = Directory.GetCurrentDirectory() + @"\";
                string targetFolder = setRecord.SelectedPath.Replace(myRuningLocation, "");
                core.RecordLocation = targetFolder;
                // A relative result such as "Rec" is checked against the current directory, so
                // C:\App\Rec is the folder tested in the example above.
                if (Directory.Exists(targetFolder))
                {
                    core.SaveFile();
                }
                else
                {
                    // For a missing folder, RecordLocation is reset to "Record" before saving, so
                    // this branch never saves the missing path.
                    MessageBox.Show("Record Location didn't Existed, File Will default Save at Local Record Folder.");
                    core.RecordLocation = "Record";
                    core.SaveFile();
                    return;
                }
            }
        }

        /// <summary>
        /// 符件資訊顯示
        /// </summary>
        private void Init_PopUp()
        {
            // The border and label share the grid's single cell, so the label is drawn on top of
            // the dark rounded frame.
            Grid grid = new Grid();
            Border frame = new Border()
            {
                Background = Brushes.Black,
                BorderBrush = Brushes.White,
                Opacity = 0.9,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(5),
                Margin = new Thickness(2)
            };
            grid.Children.Add(frame);
            var label = new DalroZo.CustomLabel
            {
                Content = "Hello, Popup!",
                Foreground = Brushes.White,
                BorderOpacity = 0.5,
                Margin = new Thickness(5),
            };
            grid.Children.Add(label);
            // This binding replaces the "Hello, Popup!" content set above, so the label shows
            // whatever PopupText holds.
            label.SetBinding(DalroZo.CustomLabel.ContentProperty, PopupText.Binding);

            GuidePopup = new Popup();
            GuidePopup.AllowsTransparency = true;
            GuidePopup.Placement = PlacementMode.Bottom; // or other desired placement mode
            // The popup starts closed and opens only in PopUp_MouseEnter.
            GuidePopup.IsOpen = false;
            GuidePopup.Child = grid;

            var scaleTransform = new ScaleTransform();

            var scaleXBinding = new Binding("ScaleX"); 
            // The source is the DataContext at the moment Init_PopUp runs, which is after
            // InitializeComponent. If the DataContext is replaced later, these bindings still read
            // the old object.
            scaleXBinding.Source = this.DataContext; 
            scaleXBinding.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(scaleTransform, ScaleTransform.ScaleXProperty, scaleXBinding);

            var scaleYBinding = new Binding("ScaleY"); 
            scaleYBinding.Source = this.DataContext; 
            scaleYBinding.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(scaleTransform, ScaleTransform.ScaleYProperty, scaleYBinding);

            // The popup is scaled to match the view model's ScaleX and ScaleY.
            GuidePopup.RenderTransform = scaleTransform;
        }

        /// <summary>
        /// PopUp預覽資訊回饋
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PopUp_MouseEnter(object sender, MouseEventArgs e)
        {
            // Matches on the runtime type's simple name, so a subclass of StackPanel or Button
            // falls to the default case.
            switch (sender.GetType().Name)
            {
                case nameof(StackPanel):
                    switch ((sender as StackPanel).Name)
                    {
                        // Each case compares the panel's Name with a XAML element name.
                        case nameof(lebel_DetectBaudRate):
                            PopupText.Object = TerminalCore.language.Setting.Modbus.PopUp.DetectBaudRate;
                            break;
                        case nameof(lebel_AutoPlugIn):
                            PopupText.Object = TerminalCore.language.Setting.Modbus.PopUp.EnAutoPlugIn;
                            break;
                        case nameof(lebel_EnTemp):
                            PopupText.Object = TerminalCore.language.Setting.Modbus.PopUp.EnTemp;
                            break;
                        case nameof(lebel_MaxAddress):
                            PopupText.Object = TerminalCore.language.Setting.Modbus.PopUp.MaxAddress;
                            break;
                        default:
                            break;
                    }
                    break;
                case nameof(DalroZo.CustomButton):
                    // Only a CustomButton named "default" sets text.
                    if ((sender as DalroZo.CustomButton).Name == "default")
                        PopupText.Object = TerminalCore.language.Setting.Button.DefaultPopUp;
                    break;
                case nameof(Button):
                    if ((sender as Button).Name == nameof(OpenFileLocationButton)) 
                        PopupText.Object = TerminalCore.language.Setting.DataRecord.OpenFilePopup;
                    break;
                // Unmatched senders still open the popup, which then shows whatever text was set
                // last.
                default:
                    break;
            }


            // With Bottom placement the popup appears under the hovered element; a sender that is
            // not a UIElement leaves the target null.
            GuidePopup.PlacementTarget = sender as UIElement;
            GuidePopup.IsOpen = true;
        }

        public void PopUp_MouseLeave(object sender, MouseEventArgs e)
        {
            // Closes the popup whichever element the mouse left.
            GuidePopup.IsOpen = false;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each forwarding handler checks that vm is present and that CanExecute(null) is true,
            // then passes the sender as the Execute parameter.
            if (vm != null && vm.SizeChangedCommand.CanExecute(null))
                vm.SizeChangedCommand?.Execute(sender);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the view model's load logic with this control as the parameter.
            if (vm != null && vm.LoadedCommand.CanExecute(null))
                vm.LoadedCommand?.Execute(sender);
        }

        private void comboCOM_DropDownOpened(object sender, EventArgs e)
        {
            // Runs when the COM port list opens, handing the combo box to the view model.
            if (vm != null && vm.COMDropDownOpenedCommand.CanExecute(null))
                vm.COMDropDownOpenedCommand?.Execute(sender);
        }

        private void comboCOM_DropDownClosed(object sender, EventArgs e)
        {
            // Runs when the COM port list closes.
            if (vm != null && vm.COMDropDownClosedCommand.CanExecute(null))
                vm.COMDropDownClosedCommand?.Execute(sender);
        }

        private void LanguageBox_DropDownClosed(object sender, EventArgs e)
        {
            // Runs after a language choice, with the language box as the parameter.
            if (vm != null && vm.LanguageBox_DropDownClosedCommand.CanExecute(null))
                vm.LanguageBox_DropDownClosedCommand?.Execute(sender);
        }
    }


}
