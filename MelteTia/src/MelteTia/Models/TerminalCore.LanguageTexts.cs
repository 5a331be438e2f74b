/*
 * Holds the application's default English interface texts as a tree of nested objects, grouped by
 * screen: main window, continuous mode, AT command, settings, Modbus and I2C. Each group class
 * implements INotifyPropertyChanged with its own event and an OnPropertyChanged helper. Every
 * string property setter first stores the value in its backing field and then raises the event
 * with the property's name, so a control bound to a path such as Setting.Modbus.PopUp.MaxAddress
 * re-reads the text once something assigns it. Group constructors create their child groups up
 * front, so the whole tree exists as soon as a top-level group is constructed. The field
 * initialisers supply the English texts, which stay in place until a setter replaces them.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MelteTia.Models
{
    public partial class TerminalCore : INotifyPropertyChanged
    {
        public partial class LanguageClass
        {
            /// <summary>
            /// Texts for the main window: its title, the navigation button captions, the COM error
            /// message box and the COM detection dialog. The constructor builds the three child
            /// groups, so a binding path such as MainWindow.Button.Setting finds a non-null object
            /// straight after construction.
            /// </summary>
            public class MainWindow_t : INotifyPropertyChanged
            {
                #region 物件基礎
                    /// <summary>
                    /// Stays null until something subscribes, typically the WPF binding engine once
                    /// a control binds to a property of this instance. Each group has its own
                    /// event, so subscribers here are not told about changes inside Button,
                    /// MessageBox or COMDectection.
                    /// </summary>
                    public event PropertyChangedEventHandler PropertyChanged;
                    /// <summary>
                    /// The name passed in must match the property's name exactly, including case
                    /// and underscores, because WPF compares it with the binding path. A misspelled
                    /// name raises an event that no binding matches, and the control keeps showing
                    /// the old text. Passing an empty string or null makes WPF re-read every bound
                    /// property of this instance, which is a way to refresh all of them after many
                    /// assignments.
                    /// </summary>
                    protected virtual void OnPropertyChanged(string propertyName)
                    {
                        // The null-conditional call does nothing while there are no subscribers,
                        // so texts can be assigned before any window is bound without error. The
                        // event delegate is read only once, so a handler removed between the check
                        // and the call cannot cause a null reference here.
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                    }
                #endregion 物件基礎
                #region 變數宣告
                #endregion 變數宣告

                #region 屬性
                #region Format
                    #region  Payload:"string"
                        /// <summary>
                        /// The default title until a setter replaces it. A field initialiser runs
                        /// before the constructor body, so the value is already in place when the
                        /// constructor creates the child groups.
                        /// </summary>
                        private string _MainTitle = "Terminal";
                        public string MainTitle
                        {
                            get { return _MainTitle; }
                            // The setter stores the value and notifies every time, with no check
                            // for equality or null. For example, assigning "Terminal" while the
                            // field already holds "Terminal" still raises one PropertyChanged, and
                            // assigning null stores null, which a bound TextBlock shows as empty.
                            set { _MainTitle = value; OnPropertyChanged("MainTitle"); } 
                        }
                    #endregion
                #endregion
                #endregion

                #region 巢狀類別
                    /// <summary>
                    /// These three are plain auto-properties and raise no PropertyChanged.
                    /// Replacing Button with a new Button_t after binding leaves bound controls
                    /// attached to the old instance, so texts should be changed through the string
                    /// properties of the existing children.
                    /// </summary>
                    public Button_t Button { get; set; }
                    public MessageBox_t MessageBox { get; set; }
                    public COMDectection_t COMDectection { get; set; }
                #endregion
                #region 建構子
                    /// <summary>
                    /// The three children do not depend on each other, so their creation order has
                    /// no effect. When the constructor returns, all three are non-null and hold
                    /// their English defaults.
                    /// </summary>
                    public MainWindow_t()
                    {
                        Button = new Button_t();
                        MessageBox = new MessageBox_t();
                        COMDectection = new COMDectection_t();
                    }
                #endregion 建構子
                #region 巢狀類別
                    /// <summary>
                    /// Captions for the main window's navigation buttons. This is a different type
                    /// from Setting_t.Button_t despite the same simple name, and inside
                    /// MainWindow_t the name Button_t resolves to this nested class.
                    /// </summary>
                    public class Button_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            /// <summary>
                            /// This event belongs only to this Button_t instance. A binding on
                            /// MainWindow.Button.AT subscribes here, not to the event of the
                            /// enclosing MainWindow_t.
                            /// </summary>
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            /// <summary>
                            /// Holds the caption text "Continuous", which matches the default of
                            /// Continuous_t.MainTitle. The two are separate fields, so changing one
                            /// leaves the other unchanged.
                            /// </summary>
                            private string _Continuous = "Continuous";
                            public string Continuous
                            {
                                get { return _Continuous; }
                                // Notifies with the literal "Continuous", which must be renamed
                                // together with the property, because a name that no longer
                                // matches refreshes no binding.
                                set { _Continuous = value; OnPropertyChanged("Continuous"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// The default "AT Command" is the same as AT_t.MainTitle, but each
                            /// lives in its own instance. A translation has to set both if both
                            /// should change.
                            /// </summary>
                            private string _AT = "AT Command";
                            public string AT
                            {
                                get { return _AT; }
                                set { _AT = value; OnPropertyChanged("AT"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// The default "Modbus RTU" is also used by
                            /// Setting_t.Modbus_t.MainTitle, but it is stored separately. Assigning
                            /// this property leaves the settings heading as it was.
                            /// </summary>
                            private string _Modbus = "Modbus RTU";
                            public string Modbus
                            {
                                get { return _Modbus; }
                                set { _Modbus = value; OnPropertyChanged("Modbus"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// Shown as-is in the navigation. Unlike the other button groups there
                            /// is no matching tooltip property for it in this class.
                            /// </summary>
                            private string _I2C = "I2C";
                            public string I2C
                            {
                                get { return _I2C; }
                                set { _I2C = value; OnPropertyChanged("I2C"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Setting = "Setting";
                            public string Setting
                            {
                                get { return _Setting; }
                                set { _Setting = value; OnPropertyChanged("Setting"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Web = "Web";
                            public string Web
                            {
                                get { return _Web; }
                                set { _Web = value; OnPropertyChanged("Web"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// The property is named Guide while its default text reads "Manual". A
                            /// binding refers to Guide, so code that looks for the shown text will
                            /// not find the property by that word.
                            /// </summary>
                            private string _Guide = "Manual";
                            public string Guide
                            {
                                get { return _Guide; }
                                // Raises "Guide", the property name, not the displayed text, which
                                // is what WPF matches against the binding path.
                                set { _Guide = value; OnPropertyChanged("Guide"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                    /// <summary>
                    /// Texts for the message box shown on a COM connection error. This is a
                    /// different type from Modbus_t.MessageBox_t, and inside MainWindow_t the
                    /// simple name MessageBox_t resolves to this one.
                    /// </summary>
                    public class MessageBox_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            private string _COMErr_Discription = "Error";
                            public string COMErr_Discription
                            {
                                get { return _COMErr_Discription; }
                                // The notification name keeps the property's spelling
                                // "COMErr_Discription", so a binding path must use that exact
                                // spelling to be refreshed.
                                set { _COMErr_Discription = value; OnPropertyChanged("COMErr_Discription"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _COMErr_Title = "COM Port connection Faliure, Press OK to ReScan.";
                            public string COMErr_Title
                            {
                                get { return _COMErr_Title; }
                                // Assigning a new text refreshes only bindings on COMErr_Title.
                                // Bindings on COMErr_Discription in the same instance are not
                                // re-read, because WPF matches the single name carried by the
                                // event.
                                set { _COMErr_Title = value; OnPropertyChanged("COMErr_Title"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                    /// <summary>
                    /// Texts for the dialog shown while COM ports are scanned: a title, a failure
                    /// line and the captions of the Retry and Skip buttons. It is reached as
                    /// MainWindow.COMDectection, with the spelling of the property and type as they
                    /// stand.
                    /// </summary>
                    public class COMDectection_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            /// <summary>
                            /// Independent of MainWindow_t.MainTitle even though the property name
                            /// is the same. An event from this instance carries this instance as
                            /// sender, so it does not refresh bindings on the outer title.
                            /// </summary>
                            private string _MainTitle = "COM Detecting";
                            public string MainTitle
                            {
                                get { return _MainTitle; }
                                set { _MainTitle = value; OnPropertyChanged("MainTitle"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _FailDiscription = "can't detected any Sensor.";
                            public string FailDiscription
                            {
                                get { return _FailDiscription; }
                                set { _FailDiscription = value; OnPropertyChanged("FailDiscription"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _button_Retry = "Retry";
                            /// <summary>
                            /// The lower-case prefix is part of the property name, so the literal
                            /// passed to OnPropertyChanged must stay exactly "button_Retry" for
                            /// bound button content to refresh.
                            /// </summary>
                            public string button_Retry
                            {
                                get { return _button_Retry; }
                                set { _button_Retry = value; OnPropertyChanged("button_Retry"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// Caption for the second dialog button. Like the other texts here it
                            /// can be replaced at any time, and every assignment raises one event
                            /// named "button_Skip".
                            /// </summary>
                            private string _button_Skip = "Skip";
                            public string button_Skip
                            {
                                get { return _button_Skip; }
                                set { _button_Skip = value; OnPropertyChanged("button_Skip"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                #endregion
            }
            /// <summary>
            /// Texts for the continuous screen: its title, the Reset button caption and, in PopUp,
            /// the longer explanatory texts. The constructor creates PopUp, so PopUp is non-null as
            /// soon as a Continuous_t exists.
            /// </summary>
            public class Continuous_t : INotifyPropertyChanged
            {
                #region 物件基礎
                    public event PropertyChangedEventHandler PropertyChanged;
                    protected virtual void OnPropertyChanged(string propertyName)
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                    }
                #endregion 物件基礎
                #region 變數宣告
                #endregion 變數宣告

                #region 屬性
                #region Format
                    #region  Payload:"string"
                        private string _MainTitle = "Continuous";
                        public string MainTitle
                        {
                            get { return _MainTitle; }
                            set { _MainTitle = value; OnPropertyChanged("MainTitle"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        /// <summary>
                        /// The short caption for the Reset control. Its longer companion text is
                        /// PopUp.Reset, so the caption and the popup text are paired by property
                        /// name across the two objects.
                        /// </summary>
                        private string _Reset = "Reset";
                        public string Reset
                        {
                            get { return _Reset; }
                            set { _Reset = value; OnPropertyChanged("Reset"); } 
                        }
                    #endregion
                #endregion
                #endregion

                #region 巢狀類別
                    /// <summary>
                    /// PopUp is an auto-property without notification. Assigning a new Popup_t
                    /// after binding does not move existing bindings to it, so its strings are
                    /// meant to be changed in place.
                    /// </summary>
                    public Popup_t PopUp { get; set; }
                #endregion
                #region 建構子
                    /// <summary>
                    /// Only PopUp is created here. The title and Reset strings are already set by
                    /// their field initialisers, which run before this body.
                    /// </summary>
                    public Continuous_t()
                    {
                        PopUp = new Popup_t();
                    }
                #endregion 建構子
                #region 巢狀類別
                    /// <summary>
                    /// The Popup_t nested in Continuous_t is a different type from AT_t.Popup_t,
                    /// even though both have Reset and Record with the same default texts. Changing
                    /// one instance leaves the other unchanged.
                    /// </summary>
                    public class Popup_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            /// <summary>
                            /// This longer text belongs to the control whose caption is
                            /// Continuous_t.Reset. The same default appears in AT_t.Popup_t.Reset
                            /// and Modbus_t.PopUp_t.Zeroing, each stored in its own field.
                            /// </summary>
                            private string _Reset = "Reset Sensor Current.";
                            public string Reset
                            {
                                get { return _Reset; }
                                set { _Reset = value; OnPropertyChanged("Reset"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// This default has no matching caption property in Continuous_t. It is
                            /// bound on its own through PopUp.Record.
                            /// </summary>
                            private string _Record = "Record Data.";
                            public string Record
                            {
                                get { return _Record; }
                                set { _Record = value; OnPropertyChanged("Record"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                #endregion
            }
            /// <summary>
            /// Texts for the AT command screen: title and captions for Reset, BaudRate, SaveData
            /// and Trigger, plus a Repower notice and a PopUp of longer texts. The constructor
            /// creates PopUp.
            /// </summary>
            public class AT_t : INotifyPropertyChanged
            {
                #region 物件基礎
                    public event PropertyChangedEventHandler PropertyChanged;
                    protected virtual void OnPropertyChanged(string propertyName)
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                    }
                #endregion 物件基礎
                #region 變數宣告
                #endregion 變數宣告

                #region 屬性
                #region Format
                    #region  Payload:"string"
                        private string _MainTitle = "AT Command";
                        public string MainTitle
                        {
                            get { return _MainTitle; }
                            set { _MainTitle = value; OnPropertyChanged("MainTitle"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _Reset = "Reset";
                        public string Reset
                        {
                            get { return _Reset; }
                            set { _Reset = value; OnPropertyChanged("Reset"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        /// <summary>
                        /// The caption "BaudRate". Its matching longer text is PopUp.BaudRate, and
                        /// Setting_t.Modbus_t has a separate DetectBaudRate pair that this one does
                        /// not affect.
                        /// </summary>
                        private string _BaudRate = "BaudRate";
                        public string BaudRate
                        {
                            get { return _BaudRate; }
                            set { _BaudRate = value; OnPropertyChanged("BaudRate"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _SaveData = "Save Data";
                        public string SaveData
                        {
                            get { return _SaveData; }
                            set { _SaveData = value; OnPropertyChanged("SaveData"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        /// <summary>
                        /// The short caption. Its popup counterpart, PopUp.Trigger, holds a longer
                        /// text about the plot, so the same property name carries different text in
                        /// the two objects.
                        /// </summary>
                        private string _Trigger = "Trigger";
                        public string Trigger
                        {
                            get { return _Trigger; }
                            set { _Trigger = value; OnPropertyChanged("Trigger"); } 
                        }
                    #endregion
                #endregion
                #endregion

                #region 巢狀類別
                    /// <summary>
                    /// Inside AT_t the name Popup_t resolves to AT_t's own nested class, which has
                    /// six texts, not to the two-text class in Continuous_t.
                    /// </summary>
                    public Popup_t PopUp { get; set; }
                #endregion
                #region 建構子
                    /// <summary>
                    /// The body only creates PopUp. Repower, although it is declared below, already
                    /// has its default because every field initialiser runs before the constructor
                    /// body.
                    /// </summary>
                    public AT_t()
                    {
                        PopUp = new Popup_t();
                    }
                #endregion 建構子
                #region Format
                    #region  Payload:"string"
                        /// <summary>
                        /// This is declared after the constructor in its own region but is an
                        /// ordinary instance property like the others. Its default text is the same
                        /// as Modbus_t.Repower, stored separately.
                        /// </summary>
                        private string _Repower = "Repower the Sensor to enable the change";
                        public string Repower
                        {
                            get { return _Repower; }
                            // Like every setter here it notifies with no equality check, so
                            // assigning the same notice again still produces one PropertyChanged
                            // named "Repower".
                            set { _Repower = value; OnPropertyChanged("Repower"); } 
                        }
                    #endregion
                #endregion
                #region 巢狀類別
                    /// <summary>
                    /// The longer texts for the AT screen, one per control name plus Mode. A view
                    /// binds to them as AT.PopUp.Reset, AT.PopUp.Mode and so on.
                    /// </summary>
                    public class Popup_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            private string _Reset = "Reset Sensor Current.";
                            public string Reset
                            {
                                get { return _Reset; }
                                set { _Reset = value; OnPropertyChanged("Reset"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Record = "Record Data.";
                            public string Record
                            {
                                get { return _Record; }
                                set { _Record = value; OnPropertyChanged("Record"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// The property shares its name with the caption AT_t.Trigger but holds
                            /// a different, longer text, so the binding path decides which of the
                            /// two a control shows.
                            /// </summary>
                            private string _Trigger = "Auto adjust plot to focus on the Wave.";
                            public string Trigger
                            {
                                get { return _Trigger; }
                                set { _Trigger = value; OnPropertyChanged("Trigger"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _SaveData = "Save Buffer Data.";
                            public string SaveData
                            {
                                get { return _SaveData; }
                                set { _SaveData = value; OnPropertyChanged("SaveData"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// Mode has no caption property in AT_t. Its text is reached only
                            /// through PopUp.Mode.
                            /// </summary>
                            private string _Mode = "Change Sensor Measure Mode.";
                            public string Mode
                            {
                                get { return _Mode; }
                                set { _Mode = value; OnPropertyChanged("Mode"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _BaudRate = "Change Sensor BaudRate Mode.";
                            public string BaudRate
                            {
                                get { return _BaudRate; }
                                set { _BaudRate = value; OnPropertyChanged("BaudRate"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                #endregion
            }
            /// <summary>
            /// Texts for the settings screen: the title plus six child groups for connection, data
            /// recording, display, Modbus options, buttons and COM verification texts. The
            /// constructor creates all six before returning.
            /// </summary>
            public class Setting_t : INotifyPropertyChanged
            {
                #region 物件基礎
                    public event PropertyChangedEventHandler PropertyChanged;
                    protected virtual void OnPropertyChanged(string propertyName)
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                    }
                #endregion 物件基礎
                #region 變數宣告
                #endregion 變數宣告

                #region 屬性
                #region Format
                    #region  Payload:"string"
                        private string _MainTitle = "Setting";
                        public string MainTitle
                        {
                            get { return _MainTitle; }
                            set { _MainTitle = value; OnPropertyChanged("MainTitle"); } 
                        }
                    #endregion
                #endregion
                #endregion

                #region 巢狀類別
                    /// <summary>
                    /// Like the other child references these are auto-properties, so replacing one
                    /// raises no notification. Existing bindings keep reading the instance that was
                    /// current when they were set up.
                    /// </summary>
                    public Connection_t Connection { get; set; }
                    public DataRecord_t DataRecord { get; set; }
                    public Display_t Display { get; set; }
                    /// <summary>
                    /// Inside Setting_t the simple name Modbus_t resolves to the nested
                    /// Setting_t.Modbus_t, which hides LanguageClass.Modbus_t. So this property
                    /// holds the settings group, not the Modbus screen texts.
                    /// </summary>
                    public Modbus_t Modbus { get; set; }
                    public Button_t Button { get; set; }
                    public COMVerifyText_t COMVerifyText { get; set; }
                #endregion
                #region 建構子
                    /// <summary>
                    /// COMVerifyText is created before Button. None of the six children depends on
                    /// another, so the order has no effect, and all are non-null once the body
                    /// ends.
                    /// </summary>
                    public Setting_t()
                    {
                        Connection = new Connection_t();
                        DataRecord = new DataRecord_t();
                        Display = new Display_t();
                        Modbus = new Modbus_t();
                        COMVerifyText = new COMVerifyText_t();
                        Button = new Button_t();
                    }
                #endregion 建構子
                #region 巢狀類別
                    /// <summary>
                    /// The connection section contains only a heading. Its single event fires with
                    /// "MainTitle" when the heading is assigned.
                    /// </summary>
                    public class Connection_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            private string _MainTitle = "Connection";
                            public string MainTitle
                            {
                                get { return _MainTitle; }
                                set { _MainTitle = value; OnPropertyChanged("MainTitle"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                    /// <summary>
                    /// Texts for the data-recording section: heading, period label, file-location
                    /// label, Edit caption and a text for opening the file location.
                    /// </summary>
                    public class DataRecord_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            private string _MainTitle = "Data Record";
                            public string MainTitle
                            {
                                get { return _MainTitle; }
                                set { _MainTitle = value; OnPropertyChanged("MainTitle"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Period = "Period";
                            public string Period
                            {
                                get { return _Period; }
                                set { _Period = value; OnPropertyChanged("Period"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Location = "File Location";
                            public string Location
                            {
                                get { return _Location; }
                                set { _Location = value; OnPropertyChanged("Location"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Edit = "Edit";
                            public string Edit
                            {
                                get { return _Edit; }
                                set { _Edit = value; OnPropertyChanged("Edit"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// Unlike the groups that have a PopUp child, this section keeps its
                            /// longer text as a sibling property, so it is bound as
                            /// Setting.DataRecord.OpenFilePopup.
                            /// </summary>
                            private string _OpenFilePopup = "Open File Location.";
                            public string OpenFilePopup
                            {
                                get { return _OpenFilePopup; }
                                set { _OpenFilePopup = value; OnPropertyChanged("OpenFilePopup"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                    /// <summary>
                    /// The display section contains a heading and a label for the language
                    /// selector.
                    /// </summary>
                    public class Display_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            private string _MainTitle = "Display";
                            public string MainTitle
                            {
                                get { return _MainTitle; }
                                set { _MainTitle = value; OnPropertyChanged("MainTitle"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Language = "Language";
                            public string Language
                            {
                                get { return _Language; }
                                set { _Language = value; OnPropertyChanged("Language"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                    /// <summary>
                    /// The Modbus section of the settings: a heading, three option labels and a
                    /// PopUp with the longer texts. It is distinct from LanguageClass.Modbus_t, and
                    /// code outside Setting_t must write Setting_t.Modbus_t to reach this type.
                    /// </summary>
                    public class Modbus_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告
                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            private string _MainTitle = "Modbus RTU";
                            public string MainTitle
                            {
                                get { return _MainTitle; }
                                set { _MainTitle = value; OnPropertyChanged("MainTitle"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// The label "Temperature Measurement". Its longer text, PopUp.EnTemp,
                            /// adds "Enable", so the pair is matched by the property name EnTemp.
                            /// </summary>
                            private string _EnTemp = "Temperature Measurement";
                            public string EnTemp
                            {
                                get { return _EnTemp; }
                                set { _EnTemp = value; OnPropertyChanged("EnTemp"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// The caption property is AutoPlugIn, but its popup counterpart is
                            /// named EnAutoPlugIn. A view pairing them has to use the two different
                            /// names.
                            /// </summary>
                            private string _AutoPlugIn = "Auto Plug In Detection";
                            public string AutoPlugIn
                            {
                                get { return _AutoPlugIn; }
                                set { _AutoPlugIn = value; OnPropertyChanged("AutoPlugIn"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _DetectBaudRate = "Detection BaudRate";
                            public string DetectBaudRate
                            {
                                get { return _DetectBaudRate; }
                                set { _DetectBaudRate = value; OnPropertyChanged("DetectBaudRate"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// The short label. The longer text, PopUp.MaxAddress, spans two lines
                            /// and warns about detection time.
                            /// </summary>
                            private string _MaxAddress = "MaxAddress";
                            public string MaxAddress
                            {
                                get { return _MaxAddress; }
                                set { _MaxAddress = value; OnPropertyChanged("MaxAddress"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                        #region 巢狀類別
                            public Popup_t PopUp { get; set; }
                        #endregion
                        #region 建構子
                            /// <summary>
                            /// Only PopUp is created here. The four label strings come from their
                            /// field initialisers, which run first.
                            /// </summary>
                            public Modbus_t()
                            {
                                PopUp = new Popup_t();
                            }
                        #endregion 建構子
                        #region 巢狀類別
                            /// <summary>
                            /// The longer texts for the Modbus settings. This Popup_t is nested two
                            /// levels deep and differs from AT_t.Popup_t and from Modbus_t.PopUp_t,
                            /// whose name differs in the case of one letter.
                            /// </summary>
                            public class Popup_t : INotifyPropertyChanged
                            {
                                #region 物件基礎
                                    public event PropertyChangedEventHandler PropertyChanged;
                                    protected virtual void OnPropertyChanged(string propertyName)
                                    {
                                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                                    }
                                #endregion 物件基礎
                                #region 變數宣告
                                #endregion 變數宣告

                                #region 屬性
                                #region Format
                                        #region  Payload:"string"
                                    private string _EnTemp = "Enable Temperature Measurement";
                                    public string EnTemp
                                    {
                                        get { return _EnTemp; }
                                        set { _EnTemp = value; OnPropertyChanged("EnTemp"); } 
                                    }
                                #endregion
                                        #region  Payload:"string"
                                    private string _EnAutoPlugIn = "Enable Auto Plug In Detection (01H)";
                                    public string EnAutoPlugIn
                                    {
                                        get { return _EnAutoPlugIn; }
                                        set { _EnAutoPlugIn = value; OnPropertyChanged("EnAutoPlugIn"); } 
                                    }
                                #endregion
                                        #region  Payload:"string"
                                    /// <summary>
                                    /// The text names two operations in parentheses. Only the
                                    /// string is held here, and it is bound as
                                    /// Setting.Modbus.PopUp.DetectBaudRate.
                                    /// </summary>
                                    private string _DetectBaudRate = "Detection BaudRate.(Rescan/Auto Plug In Detection)";
                                    public string DetectBaudRate
                                    {
                                        get { return _DetectBaudRate; }
                                        set { _DetectBaudRate = value; OnPropertyChanged("DetectBaudRate"); } 
                                    }
                                #endregion
                                        #region  Payload:"string"
                                    /// <summary>
                                    /// The C# escape \n becomes a real line break, so a bound
                                    /// TextBlock or ToolTip shows two lines, and the second line
                                    /// starts with the space that follows the escape. A replacement
                                    /// text needs its own \n to keep the split.
                                    /// </summary>
                                    private string _MaxAddress = "Max Detection SlaveAddress.\n Caution: Larger Max Address could cost longer detection time !";
                                    public string MaxAddress
                                    {
                                        get { return _MaxAddress; }
                                        set { _MaxAddress = value; OnPropertyChanged("MaxAddress"); } 
                                    }
                                #endregion
                                #endregion
                                #endregion
                            }
                        #endregion
                    }
                    /// <summary>
                    /// Captions for the settings buttons: the Default button and its longer text.
                    /// This is a different type from MainWindow_t.Button_t, and inside Setting_t
                    /// the name Button_t resolves to this one.
                    /// </summary>
                    public class Button_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            /// <summary>
                            /// The default is lower-case "default". The text is stored exactly as
                            /// written, with no case change anywhere in this code.
                            /// </summary>
                            private string _Default = "default";
                            public string Default
                            {
                                get { return _Default; }
                                set { _Default = value; OnPropertyChanged("Default"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _DefaultPopUp = "Reset to default setting";
                            public string DefaultPopUp
                            {
                                get { return _DefaultPopUp; }
                                set { _DefaultPopUp = value; OnPropertyChanged("DefaultPopUp"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                    /// <summary>
                    /// Status texts for COM verification: connected, failed and a prompt to select
                    /// a port. Each text is assigned and notified independently of the other two.
                    /// </summary>
                    public class COMVerifyText_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            private string _Connected = "Connected";
                            public string Connected
                            {
                                get { return _Connected; }
                                set { _Connected = value; OnPropertyChanged("Connected"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// The default text is the property name itself with no space. Only
                            /// assigning a translation changes what is shown.
                            /// </summary>
                            private string _ConnectFail = "ConnectFail";
                            public string ConnectFail
                            {
                                get { return _ConnectFail; }
                                set { _ConnectFail = value; OnPropertyChanged("ConnectFail"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _SelectCOM = "Please Select COM";
                            public string SelectCOM
                            {
                                get { return _SelectCOM; }
                                set { _SelectCOM = value; OnPropertyChanged("SelectCOM"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                #endregion
            }
            /// <summary>
            /// Texts for the Modbus screen at the top level: many captions plus four child groups
            /// for the Remove and PlugIn steps, the longer texts and a message box. It is a
            /// different type from Setting_t.Modbus_t, and the constructor creates all four
            /// children.
            /// </summary>
            public class Modbus_t : INotifyPropertyChanged
            {
                #region 物件基礎
                    public event PropertyChangedEventHandler PropertyChanged;
                    protected virtual void OnPropertyChanged(string propertyName)
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                    }
                #endregion 物件基礎
                #region 變數宣告
                #endregion 變數宣告

                #region 屬性
                #region Format
                    #region  Payload:"string"
                        /// <summary>
                        /// The short caption. Its longer text is PopUp.Podcast. I2C_t has its own
                        /// Podcast property, which is independent of this one.
                        /// </summary>
                        private string _Podcast = "Podcast";
                        public string Podcast
                        {
                            get { return _Podcast; }
                            set { _Podcast = value; OnPropertyChanged("Podcast"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _Address = "Address";
                        public string Address
                        {
                            get { return _Address; }
                            set { _Address = value; OnPropertyChanged("Address"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        /// <summary>
                        /// The same default as AT_t.Repower, but a separate field. A translation
                        /// must assign both for both screens to change.
                        /// </summary>
                        private string _Repower = "Repower the Sensor to enable the change";
                        public string Repower
                        {
                            get { return _Repower; }
                            set { _Repower = value; OnPropertyChanged("Repower"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _Current = "Current";
                        public string Current
                        {
                            get { return _Current; }
                            set { _Current = value; OnPropertyChanged("Current"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _Temp = "Temp";
                        public string Temp
                        {
                            get { return _Temp; }
                            set { _Temp = value; OnPropertyChanged("Temp"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _BaudRate = "BaudRate";
                        public string BaudRate
                        {
                            get { return _BaudRate; }
                            set { _BaudRate = value; OnPropertyChanged("BaudRate"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        /// <summary>
                        /// The caption "Zeroing". Its longer text, PopUp.Zeroing, has the same
                        /// default as AT_t.Popup_t.Reset, and the two are stored separately.
                        /// </summary>
                        private string _Zeroing = "Zeroing";
                        public string Zeroing
                        {
                            get { return _Zeroing; }
                            set { _Zeroing = value; OnPropertyChanged("Zeroing"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _AC = "AC";
                        public string AC
                        {
                            get { return _AC; }
                            set { _AC = value; OnPropertyChanged("AC"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _DC = "DC";
                        public string DC
                        {
                            get { return _DC; }
                            set { _DC = value; OnPropertyChanged("DC"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _Scan = "Scan";
                        public string Scan
                        {
                            get { return _Scan; }
                            set { _Scan = value; OnPropertyChanged("Scan"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        /// <summary>
                        /// The property is named Measurement while its default text is "Measure".
                        /// Bindings refer to Measurement.
                        /// </summary>
                        private string _Measurement = "Measure";
                        public string Measurement
                        {
                            get { return _Measurement; }
                            set { _Measurement = value; OnPropertyChanged("Measurement"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        /// <summary>
                        /// Scan and ReScan are separate captions with separate notifications. Only
                        /// ReScan has a longer counterpart, PopUp.ReScan.
                        /// </summary>
                        private string _ReScan = "ReScan";
                        public string ReScan
                        {
                            get { return _ReScan; }
                            set { _ReScan = value; OnPropertyChanged("ReScan"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _FactoryReset = "FactoryReset";
                        public string FactoryReset
                        {
                            get { return _FactoryReset; }
                            set { _FactoryReset = value; OnPropertyChanged("FactoryReset"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        /// <summary>
                        /// The default ends with a colon. The text is stored and shown exactly as
                        /// given, with nothing appended by this code.
                        /// </summary>
                        private string _ChangeTo = "Change To:";
                        public string ChangeTo
                        {
                            get { return _ChangeTo; }
                            set { _ChangeTo = value; OnPropertyChanged("ChangeTo"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _Display = "Display";
                        public string Display
                        {
                            get { return _Display; }
                            set { _Display = value; OnPropertyChanged("Display"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        /// <summary>
                        /// Next and Finished are independent captions. Whatever step logic picks
                        /// between them in the view is not in this group, which only stores the two
                        /// texts.
                        /// </summary>
                        private string _Next = "Next";
                        public string Next
                        {
                            get { return _Next; }
                            set { _Next = value; OnPropertyChanged("Next"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        private string _Finished = "Finished";
                        public string Finished
                        {
                            get { return _Finished; }
                            set { _Finished = value; OnPropertyChanged("Finished"); } 
                        }
                    #endregion
                #endregion
                #endregion

                #region 巢狀類別
                    /// <summary>
                    /// Four child groups without change notification. Each is created once in the
                    /// constructor and then edited through its string properties.
                    /// </summary>
                    public Remove_t Remove { get; set; }
                    public PlugIn_t PlugIn { get; set; }
                    public PopUp_t PopUp { get; set; }
                    public MessageBox_t MessageBox { get; set; }
                #endregion
                #region 建構子
                    /// <summary>
                    /// Creates the four children in the order Remove, PlugIn, PopUp, MessageBox.
                    /// They have no dependencies on each other, and all the captions above are
                    /// already set by their field initialisers.
                    /// </summary>
                    public Modbus_t()
                    {
                        Remove = new Remove_t();
                        PlugIn = new PlugIn_t();
                        PopUp = new PopUp_t();
                        MessageBox = new MessageBox_t();
                    }
                #endregion 建構子
                #region 巢狀類別
                    /// <summary>
                    /// The texts for the step that asks for all sensors to be removed: a main line
                    /// and a sub line that gives the reason.
                    /// </summary>
                    public class Remove_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            private string _MainTitle = "Please Remove All the Sensor";
                            public string MainTitle
                            {
                                get { return _MainTitle; }
                                set { _MainTitle = value; OnPropertyChanged("MainTitle"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _SubTitle = "To prevent Errors of Communication Conflict";
                            public string SubTitle
                            {
                                get { return _SubTitle; }
                                set { _SubTitle = value; OnPropertyChanged("SubTitle"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                    /// <summary>
                    /// The texts for the step of plugging sensors in one at a time: a main line, a
                    /// sub line about waiting, and a caution line about the sensor address.
                    /// </summary>
                    public class PlugIn_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            private string _MainTitle = "Plug In Sensor One by One";
                            public string MainTitle
                            {
                                get { return _MainTitle; }
                                set { _MainTitle = value; OnPropertyChanged("MainTitle"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _SubTitle = "wait until program finished detection before plug in a new Sensor";
                            public string SubTitle
                            {
                                get { return _SubTitle; }
                                set { _SubTitle = value; OnPropertyChanged("SubTitle"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Caution = "Caution!! Plug In Sensor's Address need to be 01H";
                            public string Caution
                            {
                                get { return _Caution; }
                                set { _Caution = value; OnPropertyChanged("Caution"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                    /// <summary>
                    /// The longer texts for the Modbus screen controls. The type name PopUp_t
                    /// differs from Popup_t elsewhere only in letter case, and C# treats the two
                    /// names as different identifiers.
                    /// </summary>
                    public class PopUp_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            /// <summary>
                            /// The longer text for the ReScan caption. It is paired with
                            /// Modbus_t.ReScan by the shared property name.
                            /// </summary>
                            private string _ReScan = "Find Valid Sensor From (02H) to Max Address";
                            public string ReScan
                            {
                                get { return _ReScan; }
                                set { _ReScan = value; OnPropertyChanged("ReScan"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// This shorter text goes with the FactoryReset caption. The separate
                            /// confirmation sentence for the same action is in
                            /// MessageBox.FactoryReset.
                            /// </summary>
                            private string _FactoryReset = "Reset All Sensor to Factory Address(01H,9600bps)";
                            public string FactoryReset
                            {
                                get { return _FactoryReset; }
                                set { _FactoryReset = value; OnPropertyChanged("FactoryReset"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Zeroing = "Reset Sensor Current.";
                            public string Zeroing
                            {
                                get { return _Zeroing; }
                                set { _Zeroing = value; OnPropertyChanged("Zeroing"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _AC = "Set Measure Mode To AC.";
                            public string AC
                            {
                                get { return _AC; }
                                set { _AC = value; OnPropertyChanged("AC"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _DC = "Set Measure Mode To DC.";
                            public string DC
                            {
                                get { return _DC; }
                                set { _DC = value; OnPropertyChanged("DC"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// The longer text for the caption ChangeTo. The caption ends with a
                            /// colon, while this text is a full sentence.
                            /// </summary>
                            private string _ChangeTo = "Change Sensor's Address.";
                            public string ChangeTo
                            {
                                get { return _ChangeTo; }
                                set { _ChangeTo = value; OnPropertyChanged("ChangeTo"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Podcast = "Set Control Panel To Podcast Mode.";
                            public string Podcast
                            {
                                get { return _Podcast; }
                                set { _Podcast = value; OnPropertyChanged("Podcast"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Address = "Sensor's Address.";
                            public string Address
                            {
                                get { return _Address; }
                                set { _Address = value; OnPropertyChanged("Address"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// Color has no caption property in Modbus_t. This text is reached only
                            /// as Modbus.PopUp.Color.
                            /// </summary>
                            private string _Color = "Set Sensor's Display Color.";
                            public string Color
                            {
                                get { return _Color; }
                                set { _Color = value; OnPropertyChanged("Color"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            private string _Setting = "Setting Sensor";
                            public string Setting
                            {
                                get { return _Setting; }
                                set { _Setting = value; OnPropertyChanged("Setting"); } 
                            }
                        #endregion
                                #region  Payload:"string"
                            /// <summary>
                            /// The property is named Expend, as spelled. Both the binding path and
                            /// the string passed to OnPropertyChanged use that exact spelling.
                            /// </summary>
                            private string _Expend = "Expend/Shrink the SensorPanel.";
                            public string Expend
                            {
                                get { return _Expend; }
                                set { _Expend = value; OnPropertyChanged("Expend"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                    /// <summary>
                    /// A message-box text for confirming the factory reset. This is a different
                    /// type from MainWindow_t.MessageBox_t, and inside Modbus_t the name
                    /// MessageBox_t resolves to this nested class.
                    /// </summary>
                    public class MessageBox_t : INotifyPropertyChanged
                    {
                        #region 物件基礎
                            public event PropertyChangedEventHandler PropertyChanged;
                            protected virtual void OnPropertyChanged(string propertyName)
                            {
                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                            }
                        #endregion 物件基礎
                        #region 變數宣告
                        #endregion 變數宣告

                        #region 屬性
                        #region Format
                                #region  Payload:"string"
                            private string _FactoryReset = "Factory Reset will Reset all the Sensor's to Address 01H, Please Confirm to do this.";
                            public string FactoryReset
                            {
                                get { return _FactoryReset; }
                                set { _FactoryReset = value; OnPropertyChanged("FactoryReset"); } 
                            }
                        #endregion
                        #endregion
                        #endregion
                    }
                #endregion
            }
            public partial class I2C_t : INotifyPropertyChanged
            {
                #region 物件基礎
                    /// <summary>
                    /// Because I2C_t is declared partial, every declaration of it shares this
                    /// single event and helper. Any property of I2C_t that calls OnPropertyChanged
                    /// notifies the same subscribers.
                    /// </summary>
                    public event PropertyChangedEventHandler PropertyChanged;
                    protected virtual void OnPropertyChanged(string propertyName)
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                    }
                #endregion 物件基礎
                #region 變數宣告
                #endregion 變數宣告

                #region 屬性
                #region Format
                    #region  Payload:"string"
                        /// <summary>
                        /// This is I2C_t's own Podcast, separate from Modbus_t.Podcast. The getter
                        /// and setter use the field _Podcast.
                        /// </summary>
                        public string Podcast
                        {
                            get { return _Podcast; }
                            set { _Podcast = value; OnPropertyChanged("Podcast"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        public string Address
                        {
                            get { return _Address; }
                            set { _Address = value; OnPropertyChanged("Address"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        /// <summary>
                        /// Notifies with "Current" only. Bindings on Current2 in the same instance
                        /// are not re-read when this is assigned.
                        /// </summary>
                        public string Current
                        {
                            get { return _Current; }
                            set { _Current = value; OnPropertyChanged("Current"); } 
                        }
                    #endregion
                    #region  Payload:"string"
                        /// <summary>
                        /// A second current text with its own field and event name "Current2". WPF
                        /// matches the name exactly, so "Current" and "Current2" refresh different
                        /// bindings.
                        /// </summary>
                        public string Current2
                        {
                            get { return _Current2; }
                            set { _Current2 = value; OnPropertyChanged("Current2"); } 
                        }
                    #endregion
                #endregion
                #endregion
            }
        }
    }
}
