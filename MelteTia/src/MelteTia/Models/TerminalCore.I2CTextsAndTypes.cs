/*
 * Holds the I2C screen's display texts and the shared data types that TerminalCore uses. The
 * nested text classes keep default English labels in backing fields. Each property setter stores
 * the new value and then raises PropertyChanged, so WPF controls bound to it refresh when the text
 * is replaced at run time, for example on a language change. The I2C_t constructor builds every
 * nested text group up front, so binding paths through them never meet null. The rest of the file
 * declares a statistics holder for sampled data, the enums for command, function, receive,
 * baud-rate, prototype and timeout modes, and a struct describing one I2C master frame.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using System;
using System.Timers;
using MelteTia.ViewModels;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Management;

namespace MelteTia.Models
{
    public partial class TerminalCore : INotifyPropertyChanged
    {
        public partial class LanguageClass
        {
            public partial class I2C_t : INotifyPropertyChanged
            {
                /// <summary>
                /// Default English labels. A setter replaces each one and also raises a change
                /// notification, so a language switch only needs to assign new strings through the
                /// properties.
                /// </summary>
                private string _Podcast = "Podcast";
                private string _Address = "Address";
                private string _Current = "DCA";
                private string _Current2 = "ACA";
                private string _Temp = "Temp";
                private string _Zeroing = "Zeroing";
                private string _Scan = "Scan";
                private string _Measurement = "Measure";
                private string _ReScan = "ReScan";
                private string _FactoryReset = "FactoryReset";
                private string _ChangeTo = "Change To:";
                private string _Display = "Display";
                private string _Next = "Next";
                private string _Finished = "Finished";

                /// <summary>
                /// The setter stores the value before notifying, so a bound control that reads the
                /// property on the event gets the new text. The literal "Temp" must match the
                /// property name exactly or the binding will not refresh; renaming the property
                /// means changing the literal too. The same applies to every property below.
                /// </summary>
                public string Temp
                {
                    set
                    {
                        _Temp = value;
                        OnPropertyChanged("Temp");
                    }
                    get { return _Temp; }

                }


                public string Zeroing
                {
                    set
                    {
                        _Zeroing = value;
                        OnPropertyChanged("Zeroing");
                    }
                    get
                    {
                        return _Zeroing;
                    }

                }

                public string Scan
                {
                    set
                    {
                        _Scan = value;
                        OnPropertyChanged("Scan");
                    }
                    get
                    {
                        return _Scan;
                    }
                }

                public string Measurement
                {
                    set
                    {
                        _Measurement = value;
                        OnPropertyChanged("Measurement");
                    }
                    get
                    {
                        return _Measurement;
                    }
                }

                /// <summary>
                /// Getter and setter appear in the other order here, which makes no difference to
                /// behaviour. The notification name still has to equal the property name.
                /// </summary>
                public string ReScan
                {
                    get
                    {
                        return _ReScan;
                    }
                    set
                    {
                        _ReScan = value;
                        OnPropertyChanged("ReScan");
                    }
                }
                public string FactoryReset
                {
                    get
                    {
                        return _FactoryReset;
                    }
                    set
                    {
                        _FactoryReset = value;
                        OnPropertyChanged("FactoryReset");
                    }
                }
                public string ChangeTo
                {
                    set
                    {
                        _ChangeTo = value;
                        OnPropertyChanged("ChangeTo");
                    }
                    get
                    {
                        return _ChangeTo;
                    }
                }
                public string Display
                {
                    set
                    {
                        _Display = value;
                        OnPropertyChanged("Display");
                    }
                    get
                    {
                        return _Display;
                    }
                }
                public string Next
                {
                    set
                    {
                        _Next = value;
                        OnPropertyChanged("Next");
                    }
                    get
                    {
                        return _Next;
                    }
                }
                public string Finished
                {
                    set
                    {
                        _Finished = value;
                        OnPropertyChanged("Finished");
                    }
                    get
                    {
                        return _Finished;
                    }
                }
                /// <summary>
                /// The nested groups are plain auto-properties that raise no notification.
                /// Replacing a whole group object therefore does not refresh bindings that go
                /// through it; only setting the group's own string properties does.
                /// </summary>
                public DemoBoardDetection_t DemoBoardDetection { set; get; }
                public Remove_t Remove { set; get; }
                public PlugIn_t PlugIn { set; get; }
                public PopUp_t PopUp { set; get; }
                public MessageBox_t MessageBox { set; get; }

                /// <summary>
                /// Every group is created here, so bindings such as PopUp.ReScan resolve at first
                /// load instead of failing on a null intermediate object.
                /// </summary>
                public I2C_t()
                {
                    Remove = new Remove_t();
                    PlugIn = new PlugIn_t();
                    PopUp = new PopUp_t();
                    MessageBox = new MessageBox_t();
                    DemoBoardDetection = new DemoBoardDetection_t();
                }
                /// <summary>
                /// Texts for the page that checks for the demo board before the I2C function is
                /// used. Both strings notify through this class's own PropertyChanged event,
                /// separate from the event on I2C_t.
                /// </summary>
                public class DemoBoardDetection_t : INotifyPropertyChanged
                {
                    private string _MainTitle = "Evnevio Demo Board Detection";
                    private string _SubTitle = "I2C Function need Evnevio Demo Board to Work Normally";
                    public event PropertyChangedEventHandler PropertyChanged;
                    /// <summary>
                    /// Raises the event only when a handler is attached. With no subscribers, the
                    /// setter just stores the value and nothing else happens.
                    /// </summary>
                    protected virtual void OnPropertyChanged(string propertyName)
                    {
                        if (PropertyChanged != null)
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                        }
                    }
                    public string MainTitle
                    {
                        set
                        {
                            _MainTitle = value;
                            OnPropertyChanged("MainTitle");
                        }
                        get { return _MainTitle; }
                    }
                    public string SubTitle
                    {
                        set
                        {
                            _SubTitle = value;
                            OnPropertyChanged("SubTitle");
                        }
                        get { return _SubTitle; }
                    }
                }
                /// <summary>
                /// Texts that ask the user to remove every sensor before detection starts. They
                /// follow the same store-then-notify pattern as the other groups.
                /// </summary>
                public class Remove_t : INotifyPropertyChanged
                {
                    private string _MainTitle = "Please Remove All the Sensor";
                    private string _SubTitle = "To prevent Errors of Communication Conflict";
                    public event PropertyChangedEventHandler PropertyChanged;
                    protected virtual void OnPropertyChanged(string propertyName)
                    {
                        if (PropertyChanged != null)
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                        }
                    }
                    public string MainTitle
                    {
                        set
                        {
                            _MainTitle = value;
                            OnPropertyChanged("MainTitle");
                        }
                        get { return _MainTitle; }
                    }
                    public string SubTitle
                    {
                        set
                        {
                            _SubTitle = value;
                            OnPropertyChanged("SubTitle");
                        }
                        get { return _SubTitle; }
                    }
                }
                /// <summary>
                /// Texts for the step that plugs sensors in one at a time. Caution names the
                /// address a newly plugged sensor must have.
                /// </summary>
                public class PlugIn_t : INotifyPropertyChanged
                {
                    private string _MainTitle = "Plug In Sensor One by One";
                    private string _SubTitle = "wait until program finished detection before plug in a new Sensor";
                    /// <summary>
                    /// The same address appears in PopUp_t.FactoryReset and
                    /// MessageBox_t.FactoryReset, so keep all three texts consistent when editing.
                    /// </summary>
                    private string _Caution = "Caution!! Plug In Sensor's Address need to be 53H";

                    public event PropertyChangedEventHandler PropertyChanged;
                    protected virtual void OnPropertyChanged(string propertyName)
                    {
                        if (PropertyChanged != null)
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                        }
                    }
                    public string MainTitle
                    {
                        set
                        {
                            _MainTitle = value;
                            OnPropertyChanged("MainTitle");
                        }
                        get { return _MainTitle; }
                    }
                    public string SubTitle
                    {
                        set
                        {
                            _SubTitle = value;
                            OnPropertyChanged("SubTitle");
                        }
                        get { return _SubTitle; }
                    }
                    public string Caution
                    {
                        set
                        {
                            _Caution = value;
                            OnPropertyChanged("Caution");
                        }
                        get { return _Caution; }
                    }
                }
                /// <summary>
                /// Tooltip or pop-up descriptions, one per I2C control. Several property names
                /// repeat those on I2C_t (ReScan, FactoryReset, Zeroing, ChangeTo), but these are
                /// separate strings on a separate notifying object.
                /// </summary>
                public class PopUp_t : INotifyPropertyChanged
                {
                    private string _ReScan = "Find Valid Sensor From The Bus";
                    private string _FactoryReset = "Reset All Sensor to Factory Address(53H)";
                    private string _Zeroing = "Reset Sensor Current.";
                    private string _ChangeTo = "Change Sensor's Address.";
                    private string _Podcast = "Set Control Panel To Podcast Mode.";
                    private string _Address = "Sensor's Address.";
                    private string _Color = "Set Sensor's Display Color.";
                    private string _Setting = "Setting Sensor";
                    private string _Expend = "Expend/Shrink the SensorPanel.";
                    public event PropertyChangedEventHandler PropertyChanged;
                    protected virtual void OnPropertyChanged(string propertyName)
                    {
                        if (PropertyChanged != null)
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                        }
                    }
                    public string ReScan
                    {
                        get { return _ReScan; }
                        set
                        {
                            _ReScan = value;
                            OnPropertyChanged("ReScan");
                        }
                    }
                    public string FactoryReset
                    {
                        get { return _FactoryReset; }
                        set
                        {
                            _FactoryReset = value;
                            OnPropertyChanged("FactoryReset");
                        }
                    }
                    public string Zeroing
                    {
                        get { return _Zeroing; }
                        set
                        {
                            _Zeroing = value;
                            OnPropertyChanged("Zeroing");
                        }
                    }
                    public string ChangeTo
                    {
                        get { return _ChangeTo; }
                        set
                        {
                            _ChangeTo = value;
                            OnPropertyChanged("ChangeTo");
                        }
                    }
                    public string Podcast
                    {
                        get { return _Podcast; }
                        set
                        {
                            _Podcast = value;
                            OnPropertyChanged("Podcast");
                        }
                    }
                    public string Address
                    {
                        get { return _Address; }
                        set
                        {
                            _Address = value;
                            OnPropertyChanged("Address");
                        }
                    }
                    public string Color
                    {
                        get { return _Color; }
                        set
                        {
                            _Color = value;
                            OnPropertyChanged("Color");
                        }
                    }
                    public string Setting
                    {
                        get { return _Setting; }
                        set
                        {
                            _Setting = value;
                            OnPropertyChanged("Setting");
                        }
                    }
                    public string Expend
                    {
                        get { return _Expend; }
                        set
                        {
                            _Expend = value;
                            OnPropertyChanged("Expend");
                        }
                    }
                }
                /// <summary>
                /// Text for the confirmation shown before a factory reset. It has a single
                /// notifying property.
                /// </summary>
                public class MessageBox_t : INotifyPropertyChanged
                {
                    private string _FactoryReset = "Factory Reset will Reset all the Sensor's to Address 53H, Please Confirm to do this.";
                    public event PropertyChangedEventHandler PropertyChanged;
                    protected virtual void OnPropertyChanged(string propertyName)
                    {
                        if (PropertyChanged != null)
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                        }
                    }
                    public string FactoryReset
                    {
                        get { return _FactoryReset; }
                        set
                        {
                            _FactoryReset = value;
                            OnPropertyChanged("FactoryReset");
                        }
                    }

                }
            }

        }    
        /// <summary>
        /// Summary statistics plus a fixed sample buffer. Max is seeded with double.MinValue and
        /// Min with double.MaxValue, the usual seeds for a running maximum and minimum. Before any
        /// update, PtoP is double.MinValue minus double.MaxValue, which overflows to negative
        /// infinity.
        /// </summary>
        public class BuffDataClass
        {
            public double Max = double.MinValue;
            public double Min = double.MaxValue;
            public double Mean;
            public double RMS;
            /// <summary>
            /// Computed on every read, never stored. For example, with Max 5.2 and Min -1.3 it
            /// returns 6.5.
            /// </summary>
            public double PtoP
            {
                get
                {
                    return (Max - Min);
                }
            }
            /// <summary>
            /// Always 120 entries. Point is a struct, so every slot starts at (0,0) rather than
            /// null, and unfilled slots look like real zero samples.
            /// </summary>
            public Point[] Buffer = new Point[120];
        }
        /// <summary>
        /// Implicit numbering starts at None = 0 and counts up, so Current is 1, Temp is 2 and
        /// ChangeAddress is 13. Inserting a member shifts every later value, which matters wherever
        /// these numbers are stored or compared.
        /// </summary>
        public enum CommandMode_t
        {
            None = 0,
            Current,
            Temp,
            Reset,
            Mode,
            DCMode,
            ACMode,
            BaudRate,
            Buff,
            VDD,
            CheckBaudRate,
            WriteState,
            ReadState,
            ChangeAddress,
        }
        /// <summary>
        /// None = 0 is the default for an unset field. The rest count up implicitly: Continuous is
        /// 1, I2C is 4 and AutoDetect is 6.
        /// </summary>
        public enum FuncMode_t
        {
            None = 0,
            Continuous,
            AT,
            Modbus,
            I2C,
            SPI,
            AutoDetect
        }
        /// <summary>
        /// Off = 0 is the default state. SingleCommmand is 1 and GuideRoutine is 2; the misspelled
        /// names must be used as they stand.
        /// </summary>
        public enum PortRxRecievedMode_t
        {
            Off = 0,
            SingleCommmand,
            GuideRoutine
        }
        /// <summary>
        /// BR9600 is fixed at 1 and the next four count up, so BR125000 is 5. BR150000 is set
        /// explicitly to 10, so casting an integer from 6 to 9 gives an unnamed value.
        /// </summary>
        public enum BaudRate_t
        {
            Default = 0,
            BR9600 = 1,
            BR19200,
            BR38400,
            BR57600,
            BR125000,
            BR150000 = 10,
        }
        /// <summary>
        /// All values are explicit, so reordering members does not change them. NaN = 0 is the
        /// default for an unset prototype.
        /// </summary>
        public enum Prototype_t
        {
            NaN = 0,
            WCM = 1,
            DWCS_Weltrend = 2,
            DWCS_Sonix = 3,

        }
        /// <summary>
        /// Private to TerminalCore. None = 0 is the default and the rest count up implicitly; the
        /// names Recan and Nornal are used as they stand.
        /// </summary>
        private enum TimeOutMode_t
        {
            None = 0,
            Recan,
            AutoPlugIn,
            cmdFlags,
            Nornal,
        }


        /// <summary>
        /// One I2C master frame made of a function byte, address, start index, byte count, payload
        /// and a 32-bit CRC. data is a reference to a LinkedList, so plain struct assignment shares
        /// the same list between both copies; use the copy constructor to get an independent
        /// payload. In default(I2C_Master_T), data is null.
        /// </summary>
        private struct I2C_Master_T
        {
            public byte addr;
            public byte func;
            public byte startIndex;
            public byte dataCount;
            public LinkedList<byte> data;
            public UInt32 crc;
            /// <summary>
            /// Copies only the first dataCount bytes of the array into a new list. For example,
            /// dataCount 2 with data {0x10,0x20,0x30} gives a list of 0x10,0x20. An array shorter
            /// than dataCount throws IndexOutOfRangeException. A null array throws unless dataCount
            /// is 0. The CRC is stored as given, not computed.
            /// </summary>
            public I2C_Master_T(byte func, byte addr, byte startIndex, byte dataCount, byte[] data, UInt32 crc)
            {
                this.addr = addr;
                this.func = func;
                this.startIndex = startIndex;
                this.dataCount = dataCount;
                this.data = new LinkedList<byte>();
                for (int a = 0; a < dataCount; a++)
                {
                    this.data.AddLast(data[a]);
                }
                this.crc = crc;
            }
            /// <summary>
            /// Starts with an empty list but keeps the given dataCount, so dataCount and data.Count
            /// can disagree until bytes are added. Readers should not assume the two match.
            /// </summary>
            public I2C_Master_T(byte func, byte addr, byte startIndex, byte dataCount,UInt32 crc)
            {
                this.addr = addr;
                this.func = func;
                this.startIndex = startIndex;
                this.dataCount = dataCount;
                this.data = new LinkedList<byte>();
                this.crc = crc;
            }
            /// <summary>
            /// Builds a new LinkedList from the source's bytes, so adding to or removing from the
            /// copy leaves the original's list untouched. Copying a default-constructed frame,
            /// whose data is null, makes the LinkedList constructor throw ArgumentNullException.
            /// </summary>
            public I2C_Master_T(I2C_Master_T master_T)
            {
                this.addr = master_T.addr;
                this.func = master_T.func;
                this.startIndex = master_T.startIndex;
                this.dataCount = master_T.dataCount;
                this.data = new LinkedList<byte>(master_T.data);
                this.crc = master_T.crc;

            }

        }

    }
}
