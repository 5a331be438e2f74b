/*
 * Drives a two-step overlay that first asks the user to remove all sensors and then to plug them
 * in one at a time. Setting Enable to true runs Start, which shows the remove step and raises
 * Started. The first Next click switches to the plug-in step, relabels the button, raises Nexted
 * and sets IsStart on the shared TerminalCore instance. A second click hides the guide and sets
 * Enable to false, whose change callback runs End, collapsing the control and raising Ended. The
 * guide texts are copied into the named elements when each step opens rather than bound.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelteTia.Models;

namespace MelteTia.UserControls.Modbus
{
    /// <summary>
    /// PlugInMask.xaml 的互動邏輯
    /// </summary>
    public partial class PlugInMask : UserControl
    {
        
        /// <summary>
        /// Enable's registered default is true, so this assignment is a real change: the callback
        /// runs End, the mask starts collapsed and Ended is raised.
        /// </summary>
        public PlugInMask()
        {
            InitializeComponent();
            Enable = false;
        }
        #region 視窗縮放屬性
        /// <summary>
        /// X的屬性
        /// </summary>
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register(
        "ScaleX", typeof(double), typeof(PlugInMask), new PropertyMetadata(1.0));

        public double ScaleX
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }

        /// <summary>
        /// Y的屬性
        /// </summary>
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register(
        "ScaleY", typeof(double), typeof(PlugInMask), new PropertyMetadata(1.0));

        public double ScaleY
        {
            get { return (double)GetValue(ScaleYProperty); }
            set { SetValue(ScaleYProperty, value); }
        }
        #endregion

        #region 遮罩屬性
        /// <summary>
        /// The callback fires only when the value actually changes: true runs Start, false runs
        /// End. Assigning the value Enable already has does nothing, and the default of true never
        /// triggers Start by itself.
        /// </summary>
        public static readonly DependencyProperty EnableProperty = DependencyProperty.Register(
        "Enable", typeof(bool), typeof(PlugInMask), new PropertyMetadata(true,(sender,e)=> {
            PlugInMask x = sender as PlugInMask;
            if (x!=null)
            {
                if ((bool)e.NewValue)
                {
                    x.Start();
                }
                else
                {
                    x.End();
                }
            }
        }));

        public bool Enable
        {
            get { return (bool)GetValue(EnableProperty); }
            set { SetValue(EnableProperty, value); }
        }
        /// <summary>
        /// These text properties are read only when a step opens, so changing one while that step
        /// is showing has no visible effect until the step is entered again.
        /// </summary>
        public static readonly DependencyProperty PlugIn_MainTitleProperty = DependencyProperty.Register(
        "PlugIn_MainTitle", typeof(string), typeof(PlugInMask), new PropertyMetadata("Plug In Sensor One by One"));

        public string PlugIn_MainTitle
        {
            get { return (string)GetValue(PlugIn_MainTitleProperty); }
            set { SetValue(PlugIn_MainTitleProperty, value); }
        }

        public static readonly DependencyProperty PlugIn_SubTitleProperty = DependencyProperty.Register(
        "PlugIn_SubTitle", typeof(string), typeof(PlugInMask), new PropertyMetadata("wait until program finished detection before plug in a new Sensor"));

        public string PlugIn_SubTitle
        {
            get { return (string)GetValue(PlugIn_SubTitleProperty); }
            set { SetValue(PlugIn_SubTitleProperty, value); }
        }
        public static readonly DependencyProperty PlugIn_CautionProperty = DependencyProperty.Register(
        "PlugIn_Caution", typeof(string), typeof(PlugInMask), new PropertyMetadata("Caution!! Plug In Sensor's Address need to be 01H"));

        public string PlugIn_Caution
        {
            get { return (string)GetValue(PlugIn_CautionProperty); }
            set { SetValue(PlugIn_CautionProperty, value); }
        }
        public static readonly DependencyProperty Remove_MainTitleProperty = DependencyProperty.Register(
        "Remove_MainTitle", typeof(string), typeof(PlugInMask), new PropertyMetadata("Please Remove All the Sensor"));

        public string Remove_MainTitle
        {
            get { return (string)GetValue(Remove_MainTitleProperty); }
            set { SetValue(Remove_MainTitleProperty, value); }
        }
        public static readonly DependencyProperty Remove_SubTitleProperty = DependencyProperty.Register(
        "Remove_SubTitle", typeof(string), typeof(PlugInMask), new PropertyMetadata("To prevent Errors of Communication Conflict"));

        public string Remove_SubTitle
        {
            get { return (string)GetValue(Remove_SubTitleProperty); }
            set { SetValue(Remove_SubTitleProperty, value); }
        }

        /// <summary>
        /// 下一步
        /// </summary>
        public static readonly DependencyProperty NextProperty = DependencyProperty.Register(
        "Next", typeof(string), typeof(PlugInMask), new PropertyMetadata("Next"));

        public string Next
        {
            get { return (string)GetValue(NextProperty); }
            set { SetValue(NextProperty, value); }
        }
        public static readonly DependencyProperty NextedCommandProperty = DependencyProperty.Register(
        "NextedCommand", typeof(ICommand), typeof(PlugInMask), new PropertyMetadata(null));

        public ICommand NextedCommand
        {
            get
            {
                return (ICommand)GetValue(NextedCommandProperty);
            }
            set
            {
                SetValue(NextedCommandProperty, value);
            }
        }
        /// <summary>
        /// 完成掃描後的按鈕
        /// </summary>
        public static readonly DependencyProperty FinishedProperty = DependencyProperty.Register(
        "Finished", typeof(string), typeof(PlugInMask), new PropertyMetadata("Finished"));

        public string Finished
        {
            get { return (string)GetValue(FinishedProperty); }
            set { SetValue(FinishedProperty, value); }
        }

        /// <summary>
        /// 開始執行PlugInMask
        /// </summary>
        public void Start()
        {
            this.Visibility = Visibility.Visible;
            RemoveGuide_MainTitle.Text = Remove_MainTitle;
            RemoveGuide_SubTitle.Text = Remove_SubTitle;
            NextButton.Content = Next;
            GuideGrid.Visibility = Visibility.Visible;
            RemoveGuideGrid.Visibility = Visibility.Visible;
            // Collapsing the plug-in grid puts the control in the remove step, which makes the
            // next click take the first branch of NextButton_Click.
            PlugInGuideGrid.Visibility = Visibility.Collapsed;
            Started?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// 掃描結束
        /// </summary>
        public void End()
        {
            // End is public and can be called directly, but that leaves Enable at true, so a later
            // Enable = true is not a change and will not run Start.
            this.Visibility = Visibility.Collapsed;
            GuideGrid.Visibility = Visibility.Collapsed;
            PlugInGuideGrid.Visibility = Visibility.Collapsed;
            RemoveGuideGrid.Visibility = Visibility.Collapsed;
            Ended?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised by Start, the first Next click and End, each after the view has been updated.
        /// </summary>
        public event EventHandler Started;
        public event EventHandler Nexted;
        public event EventHandler Ended;
        #endregion


        #region Next按鈕
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            
            // Collapsed in both branches; on the second click it is already hidden.
            RemoveGuideGrid.Visibility = Visibility.Collapsed;
            
            // The plug-in grid's visibility is the only step marker: collapsed means the remove
            // step is on screen, visible means the plug-in step is.
            if (PlugInGuideGrid.Visibility == Visibility.Collapsed)
            {
                PlugInGuide_MainTitle.Text = PlugIn_MainTitle;
                PlugInGuide_SubTitle.Text = PlugIn_SubTitle;
                PlugInGuide_Caution.Text = PlugIn_Caution;
                PlugInGuideGrid.Visibility = Visibility.Visible;


                NextButton.Content = Finished;
                // Nexted handlers run before IsStart is set on TerminalCore.
                Nexted?.Invoke(this, EventArgs.Empty);
                TerminalCore.Instance.IsStart = true;
            }
            else
            {
                PlugInGuideGrid.Visibility = Visibility.Collapsed;
                GuideGrid.Visibility = Visibility.Collapsed;
                NextButton.Content = Next;
                // Leaving through Enable rather than End keeps the property and the view in step;
                // the change callback then runs End, which collapses the control and raises Ended.
                Enable = false;
            }
            
        }
        #endregion
    }
}
