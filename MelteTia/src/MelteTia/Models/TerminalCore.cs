/*
 * Holds the one shared terminal state for a serial-port tool: the port wrapper, the persisted
 * settings tree, the selected function mode and the periodic record timer. The constructor builds
 * the record timer, runs each mode's Init_ routine and then OpenFile, which writes a default
 * settings tree on first run and copies the Modbus, debug and Continuous options into fields.
 * Setting FuncMode rewires which handler gets the port's DataRecieved events, and IsStart then
 * starts that mode's timer. EnRecord starts RecordTimer, whose ticks raise record flags once
 * RecordPeriod has passed. Language properties read and write the Display and Language lists of
 * the same settings file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using DalroZo;
using DalroZo.Libraries.ObservableClass;

namespace MelteTia.Models
{
    public partial class TerminalCore : INotifyPropertyChanged
    {
        
        // singleton
        static TerminalCore instance;
        /// <summary>
        /// Created on first read and returned on every later read. The constructor runs at that
        /// moment, so the settings file is loaded the first time Instance is touched.
        /// </summary>
        public static TerminalCore Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new TerminalCore();
                }
                return instance;
            }
        }
        /// <summary>
        /// Static and created on first use, so every caller shares one settings tree bound to the
        /// same file name. OpenFile below is what loads its contents.
        /// </summary>
        public static Files.PFile SettingFile
        { get
            {
                if (settingFile == null)
                {
                    settingFile = new Files.PFile("setting.evnevio");
                }
                return settingFile;
            }
        }
        BaudRate_t _BaudRateMode;
        int _ContinuousBaudRate;



        // error file 
        bool Enerrlist { get; set; } = false;
        /// <summary>
        /// Appends one line to err.list in the working directory, prefixed with the local time in
        /// the current culture's default format. It does nothing unless Enerrlist is true, which
        /// OpenFile copies from Debug/ErrList. Any exception while opening or writing is caught and
        /// dropped, so a logging failure never reaches the caller.
        /// </summary>
        public void WriteError(string s)
        {
            if (!Enerrlist)
                return;
           try
            {
                FileStream fs;
                if(File.Exists("err.list"))
                {
                    fs = new FileStream("err.list", FileMode.Append);
                }
                else
                {
                    fs = new FileStream("err.list", FileMode.Create);
                }
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                sw.WriteLine(DateTime.Now.ToString() +" : "+s);
                // Closing the writer flushes the line and also closes the underlying FileStream.
                sw.Close();
            }
            catch (Exception)
            {
                
            }
        }

        // File
        static Files.PFile settingFile;
        Files.Node _RecordLocation;
        Files.Node _RecordPeriodIndex;

        // serial port abstraction
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The single port wrapper shared by every mode. FuncMode changes which handler receives
        /// its DataRecieved events.
        /// </summary>
        public IO.BaseSerialPort port = new IO.BaseSerialPort();
        public string PortName { get { return port.PortName; } }
        public bool IsOpen { get { return port.IsOpen; } }
        /// <summary>
        /// Closes only when open, so a second call does nothing.
        /// </summary>
        public void ClosePort()
        {
            if (port.IsOpen)
                port.Close();

        }


        object box = BaudRate_t.Default;
        /// <summary>
        /// Reprograms the port only when the mode actually changes. Setting the same value again
        /// leaves port.BaudRate untouched, even if it was changed directly elsewhere, such as
        /// FuncMode's I2C branch setting 150000. The 9600 mode gets a CommandTimeOff of 300 and the
        /// four faster modes get 200. Any other enum value falls back to 9600 and 300.
        /// </summary>
        public BaudRate_t BaudRateMode
        {
            get { return _BaudRateMode; }
            set
            {
                if (_BaudRateMode != value)
                {
                    _BaudRateMode = value;
                    switch (value)
                    {
                        case BaudRate_t.BR9600:
                            port.BaudRate = 9600;
                            CommandTimeOff = 300;
                            break;
                        case BaudRate_t.BR19200:
                            port.BaudRate = 19200;
                            CommandTimeOff = 200;
                            break;
                        case BaudRate_t.BR38400:
                            port.BaudRate = 38400;
                            CommandTimeOff = 200;
                            break;
                        case BaudRate_t.BR57600:
                            port.BaudRate = 57600;
                            CommandTimeOff = 200;
                            break;
                        case BaudRate_t.BR125000:
                            port.BaudRate = 125000;
                            CommandTimeOff = 200;
                            break;
                        default:
                            port.BaudRate = 9600;
                            CommandTimeOff = 300;
                            break;

                    }
                }
            }
        }




        /// <summary>
        /// Rate that OpenPort hands to port.Initial. It is separate from the BaudRate property
        /// below, which reports the port's live rate.
        /// </summary>
        int _BaudRate = 9600;
        public int BaudRate { get { return port.BaudRate; } }


        // Data Binding
        public SignedCurrent.Sign_t CurrentMode;
        /// <summary>
        /// Starts with a NaN sign and a NaN magnitude.
        /// </summary>
        public BindingObject<SignedCurrent> CurrentValue = new BindingObject<SignedCurrent>(new SignedCurrent(SignedCurrent.Sign_t.NaN, double.NaN));
        public BindingObject<double> ResetValue = new BindingObject<double>(0);
        public BindingObject<bool> ResetFlag = new BindingObject<bool>(false);
        public BindingObject<bool> RecordFlag = new BindingObject<bool>(false);


        //---------------------------------------------option Settings-----------------------------------

        public bool OpenPort(string COM)
        {
            if (!port.IsOpen)
            {
                if (port.Initial(COM, _BaudRate))
                {
                    OnPropertyChanged("PortName");
                    return true;
                }
                else
                {
                    _DemoBoardDetectionFlag.Object = false;
                    return false;
                }
            }
            _DemoBoardDetectionFlag.Object = false;
            return false;
        }

        string str = string.Empty;


        public  BindingObject<int> _AutoDetectFlag = new BindingObject<int>(-1);
        public BindingObject<byte> detectaddr = new BindingObject<byte>(1);
        
        // preCheckBaudRate mode
        public CommandMode_t DefaultMode = CommandMode_t.Current;
        CommandMode_t RecievedCommandMode = CommandMode_t.Current;
        /// <summary>
        /// Starts as CheckBaudRate, while DefaultMode and RecievedCommandMode start as Current.
        /// </summary>
        public CommandMode_t TransmitCommandMode = CommandMode_t.CheckBaudRate;
        public BindingObject<bool> IsConnected = new BindingObject<bool>(false);

        // Continuous Mode
        DispatcherTimer ContinuousTimer;
        
        /// <summary>
        /// Holds an int that FuncMode's Continuous branch casts to BaudRate_t. OpenFile loads it
        /// from Continuous/BuadRate.
        /// </summary>
        int ContinuousBaudRate
        {
            get { return _ContinuousBaudRate; }
            set
            {
                if (_ContinuousBaudRate != value)
                {
                    _ContinuousBaudRate = value;
                }
            }
        }
        
        // AT Mode
        int repeatTime = 3;
        /// <summary>
        /// Starts at 60 and is replaced by 300 or 200 the first time BaudRateMode changes.
        /// </summary>
        public double CommandTimeOff = 60;
        DateTime _start;
        object lockOblect = new object();





        // record mode
        public string RecordLocation
        {
            // Caches the node at DataRecord/Location index 0 on first use, so later reads and
            // writes go straight to that node.
            get
            {
                if (_RecordLocation == null)
                {
                    _RecordLocation = SettingFile["DataRecord"]["Location"][0];
                }
                return (string)_RecordLocation.Data;
            }
            // Writes into the cached node and raises RecordLocation but does not save. OpenFile
            // calls SaveFile after it assigns this property.
            set
            {
                if (_RecordLocation == null)
                {
                    _RecordLocation = SettingFile["DataRecord"]["Location"][0];
                }
                _RecordLocation.Data = value;
                OnPropertyChanged("RecordLocation");
            }
        }
        /// <summary>
        /// Uses the same node caching as RecordLocation. The setter acts only on a changed value,
        /// and then it both notifies and saves the settings file at once.
        /// </summary>
        public int RecordPeriodIndex
        {
            get
            {
                if(_RecordPeriodIndex == null)
                {
                    _RecordPeriodIndex = SettingFile["DataRecord"]["Period"][0];
                }
                return Convert.ToInt32(_RecordPeriodIndex.Data);
            }
            set
            {
                if(_RecordPeriodIndex == null)
                {
                    _RecordPeriodIndex = SettingFile["DataRecord"]["Period"][0];
                }
                if( _RecordPeriodIndex.Data!=value)
                {
                    _RecordPeriodIndex.Data = value;
                    OnPropertyChanged("RecordPeriodIndex");
                    SaveFile();
                }
            }
        }
        /// <summary>
        /// Maps the stored index to an interval. Index 0 gives zero, indexes 1 to 8 give 1 s, 5 s,
        /// 10 s, 30 s, 1 min, 5 min, 10 min and 30 min, and any other value gives zero. With zero,
        /// Timer_Tick's check span &gt; RecordPeriod is true as soon as any time has passed, so
        /// records are flagged at the record timer's 10 ms pace.
        /// </summary>
        public TimeSpan RecordPeriod
        {
            get
            {
                switch (RecordPeriodIndex)
                {
                    case 0:
                        return new TimeSpan(0);
                    case 1:
                        return new TimeSpan(0,0,1);
                    case 2:
                        return new TimeSpan(0, 0, 5);
                    case 3:
                        return new TimeSpan(0, 0, 10);
                    case 4:
                        return new TimeSpan(0, 0, 30);
                    case 5:
                        return new TimeSpan(0, 1, 0);
                    case 6:
                        return new TimeSpan(0, 5, 0);
                    case 7:
                        return new TimeSpan(0, 10, 0);
                    case 8:
                        return new TimeSpan(0, 30, 0);
                    default:
                        return new TimeSpan(0);

                }
            }
        }
        /// <summary>
        /// stime marks when recording began and ptime when a record was last flagged. fs is the
        /// record writer that EnRecord closes when recording is turned off.
        /// </summary>
        DateTime stime;
        DateTime ptime;
        TimeSpan span;
        DispatcherTimer RecordTimer;
        StreamWriter fs;


        static Models.TerminalCore.LanguageClass _language;
        /// <summary>
        /// A static LanguageClass created on first access and shared by all callers.
        /// </summary>
        public static Models.TerminalCore.LanguageClass language
        {
            get
            {
                if (_language == null)
                {
                    _language = new Models.TerminalCore.LanguageClass();

                }
                return _language;
            }
        }
        /// <summary>
        /// Builds a new array on every read from the node names under Language, in the order
        /// GetAllNodesName returns them. SelectedUserGuidePath indexes into it by language number.
        /// </summary>
        public string[] LanguageList
        {
            get
            {
                
                LinkedList<string> Languages = new LinkedList<string>();
                foreach (var item in SettingFile["Language"].GetAllNodesName())
                {
                    Languages.AddLast(item);
                }
                return Languages.ToArray();
            }
        }
        /// <summary>
        /// Returns a new collection on every read, so a binding gets a fresh instance each time.
        /// Editing the collection does not change the settings.
        /// </summary>
        public ObservableCollection<string> ObservableLanguageList
        {
            get
            {
                ObservableCollection<string> Languages = new ObservableCollection<string>();
                foreach (var item in SettingFile["Language"].GetAllNodesName())
                {
                    Languages.Add(item);
                }
                return Languages;
            }
        }
        /// <summary>
        /// The getter converts Display/SelectedLanguage, which OpenFile seeds as -1; Init_Language
        /// treats -1 as no choice made. The setter stores the index and opens the pack path held in
        /// Language[value].Value. If loading fails, it shows a message and then creates and opens
        /// Language\eng.sub, while the stored index keeps the failed choice. The setter does not
        /// save the file.
        /// </summary>
        public int SelectedLanguage
        {
            get
            {
                return Convert.ToInt32(SettingFile["Display"]["SelectedLanguage"].Value);
            }
            set
            {
                SettingFile["Display"]["SelectedLanguage"].Value = value;
                string LanguagePath = SettingFile["Language"][value].Value;
                if(!language.OpenFile(LanguagePath))
                {
                    MessageBox.Show("Fail To Load Selected Language Pack");
                    language.CreateFile("Language\\eng.sub");
                    language.OpenFile("Language\\eng.sub");
                }
            }
        }
        /// <summary>
        /// Reads item 1 of the selected language's node list, which OpenFile fills as the pack path
        /// followed by the user guide path. A stored -1 uses DefaultLanguage instead. The setter
        /// has no -1 branch, so it needs a language already chosen.
        /// </summary>
        public string SelectedUserGuidePath
        {
            get
            {
                if(SelectedLanguage == -1)
                {
                    return SettingFile["Language"][ LanguageList.ElementAt(DefaultLanguage)][1].Data;
                }
                return SettingFile["Language"][ LanguageList.ElementAt(SelectedLanguage)][1].Data;
            }
            set
            {
                SettingFile["Language"][LanguageList.ElementAt(SelectedLanguage)][1].Data = value;
            }
        }
        /// <summary>
        /// Searches each Language entry's first item, the pack path, for the lowercased UI culture
        /// name, and the first match wins. If nothing matches and no language is chosen yet, it
        /// searches again with the two-letter code. For example, en-US first tries "en-us", which
        /// is not in Language\eng.sub, then tries "en", which is found in "eng", so the result is
        /// 0. It returns 0 when nothing matches or any lookup throws.
        /// </summary>
        public int DefaultLanguage
        {
            get
            {
                try
                {
                    var culture = CultureInfo.CurrentUICulture;
                    var ietfLanguageTag = culture.Name.ToLower();
                    for (int i = 0; i < SettingFile["Language"].Count; i++)
                    {
                        if(((string)SettingFile["Language"][i][0].Data).Contains(ietfLanguageTag))
                        {
                            return i;
                            
                        }
                    }
                    if (SelectedLanguage == -1)
                    {

                        ietfLanguageTag = culture.TwoLetterISOLanguageName.ToLower();
                        for (int i = 0; i < SettingFile["Language"].Count; i++)
                        {
                            if (((string)SettingFile["Language"][i][0].Data).Contains(ietfLanguageTag))
                            {
                                return i;

                            }
                        }
                    }
                    return 0;
                }
                catch
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Both branches assign through the SelectedLanguage setter, and that setter is what
        /// actually loads the language pack at startup. Re-assigning the stored index to itself
        /// just reloads the saved choice.
        /// </summary>
        public void Init_Language()
        {
            if(SelectedLanguage == -1)
            {
                SelectedLanguage = DefaultLanguage;
            }
            else
            {
                SelectedLanguage = SelectedLanguage;
            }
        }


        /// <summary>
        /// RecordTimer gets 10 ms ticks but is not started here; EnRecord starts it. The Init_
        /// calls run before OpenFile, so fields that OpenFile loads, such as ContinuousBaudRate and
        /// Enerrlist, still hold their initial values while those calls run.
        /// </summary>
        public TerminalCore()
        {
            RecordTimer = new DispatcherTimer();
            RecordTimer.Interval = TimeSpan.FromMilliseconds(10);
            RecordTimer.Tick += Timer_Tick;
            Init_Continuous();
            Init_AT();
            Init_Modbus();
            Init_AutoDetect();
            Init_I2C();
            OpenFile();
        }

        /// <summary>
        /// If the file cannot be opened, it is saved once first. Whether defaults are written is
        /// decided by the presence of Connection alone. The reads further down expect the Modbus,
        /// Debug and Continuous entries to exist.
        /// </summary>
        public void OpenFile()
        {
            if(!SettingFile.OpenFile())
            {
                SettingFile.SaveFile();
            }
            if(!SettingFile.Contain("Connection"))
            {
                SettingFile.AddList("Connection");
                SettingFile["Connection"].AddData("COM", "");

                SettingFile.AddList("DataRecord");
                SettingFile["DataRecord"].AddData("Period", 0);
                SettingFile["DataRecord"].AddData("Location", "Record");

                SettingFile.AddList("Display");
                SettingFile["Display"].AddData("SelectedLanguage", -1);

                SettingFile.AddList("Language");
                // Each language entry is a node list with the pack path at item 0 and the user
                // guide path at item 1. DefaultLanguage, SelectedLanguage and
                // SelectedUserGuidePath depend on that order.
                Files.Nodes nodes = new Files.Nodes("English");
                nodes.AddLast("Language\\eng.sub");
                nodes.AddLast("UserGuide\\UserGuide_eng.pdf");
                SettingFile["Language"].AddNodes(nodes);

                SettingFile.AddList("Continuous");
                // The key is spelled BuadRate here and must match the read below character for
                // character.
                SettingFile["Continuous"].AddData("BuadRate", 0);

                SettingFile.AddList("AT");

                SettingFile.AddList("Modbus");
                SettingFile["Modbus"].AddData("EnTemp", true);
                SettingFile["Modbus"].AddData("AutoPlugIn", true);
                SettingFile["Modbus"].AddData("DetectBaudRate", true);
                SettingFile["Modbus"].AddData("AutoPlugInBaudRateMode", 0, Files.Variable.Int);
                SettingFile["Modbus"].AddData("MaxAddressMode", 0, Files.Variable.Int);

                SettingFile.AddList("I2C");

                SettingFile.AddList("Debug");
                SettingFile["Debug"].AddData("ErrList", false);

                SaveFile();
            }

            // Copies the stored options into the properties and fields the rest of the class uses.
            EnTemp = SettingFile["Modbus"]["EnTemp"].Value;
            EnAutoPlugInDetect = SettingFile["Modbus"]["AutoPlugIn"].Value;
            AutoPlugInBaudRateMode = SettingFile["Modbus"]["AutoPlugInBaudRateMode"].GetValue<int>();
            MaxAddressMode = SettingFile["Modbus"]["MaxAddressMode"].GetValue<int>();
            Enerrlist = SettingFile["Debug"]["ErrList"].GetValue<bool>();

            ContinuousBaudRate = SettingFile["Continuous"]["BuadRate"].GetValue<int>();

            
            // Creating the local Record folder guarantees that the fallback location below exists.
            if(!System.IO.Directory.Exists("Record"))
            {
                System.IO.Directory.CreateDirectory("Record");
            }
            // Reads Location through Value here, while RecordLocation reads item 0's Data. If the
            // folder is missing, it warns, resets to the local Record folder and saves.
            if (!System.IO.Directory.Exists((string)SettingFile["DataRecord"]["Location"].Value))
            {
                MessageBox.Show("Record Location didn't Existed, File Will default Save at Local Record Folder.");
                RecordLocation = "Record";
                SaveFile();
            }
        }

        public void SaveFile()
        {
            SettingFile.SaveFile();
        }



        public BindingObject<bool> _ModbusRescanFlag = new BindingObject<bool>(false);
        bool _EnAutoPlugInDetect = true;
        bool _EnTemp = true;
        byte Currentaddress = 1;
        byte maxAddress = 16;


        public CMDFlagList cmdFlags = new CMDFlagList();


        byte[] crcbox = new byte[2];
        Queue<Byte> DataBuffer = new Queue<byte>();
        byte[] CrcCalByte = new byte[2];

        DispatcherTimer ModbusTimer = new DispatcherTimer();
        DispatcherTimer timer = new DispatcherTimer();
        uint CrcCal = 0xFFFF;
        int SlaveCheck;
        int registerCount;
        bool repeataddr = false;
        ModbusCmd_t Modbus_Results;
        int timertick;
        TimeOutMode_t TimeOutMode;
        LinkedListNode<ModbusUnit> CurrentUnit;
        /// <summary>
        /// In Modbus mode, Timer_Tick sets RecordFlag on each of these units when a period elapses.
        /// </summary>
        LinkedList<ModbusUnit> modbusUnits = new LinkedList<ModbusUnit>();

        // I2C//
        public BindingObject<bool> _I2CRescanFlag = new BindingObject<bool>(false);
        int i2creadI = 0;
        byte[] i2cCalByte;
        DispatcherTimer I2CTimer;
        public byte[] AddrCombo;
        /// <summary>
        /// Holds the same unit type as modbusUnits and is flagged by Timer_Tick in I2C mode.
        /// </summary>
        LinkedList<ModbusUnit> I2CUnits = new LinkedList<ModbusUnit>();
        I2C_Master_T i2C_Masterbox;

        public BindingObject<bool> _DemoBoardDetectionFlag = new BindingObject<bool>(false);

        // AutoDetect //
        int scanstep;
        string[] comnames;
        int comindex;
        DispatcherTimer Timer_AT;
        BaudRate_t TargetBaudRate;
        PortRxRecievedMode_t portRxRecievedMode;
        BaudRate_t cbaud;
        bool RxIf;
        bool BuffFinished;
        bool holdlock;

        bool BaudRateDetected;
        bool enAutoPlugInDetect;
        int autoPlugInBaudRateMode;
        int maxAddressMode;
        bool autodetectrepeat = false;

        DispatcherTimer AutoDetectionTimer;
        bool isPreCheck = false;


        
        // fuction mode


        public FuncMode_t FuncMode
        {
            get { return _funcMode; }
            // Always reassigns and rewires, even for the same value. port.ClearEvents drops the
            // old handlers, only Timer_AT and ModbusTimer are stopped, and then at most one
            // handler is attached. Continuous applies the saved baud through BaudRateMode. I2C
            // sets 150000 directly, so a later assignment of an unchanged BaudRateMode would not
            // restore the rate. The other modes keep whatever rate is already set.
            set
            {
                _funcMode = value;
                port.ClearEvents();
                Timer_AT.Stop();
                ModbusTimer.Stop();
                switch (value)
                {
                    case FuncMode_t.Continuous:
                        port.DataRecieved += Continuous_DataRecieved;
                        BaudRateMode = (BaudRate_t)ContinuousBaudRate;

                        break;
                    case FuncMode_t.AT:
                        port.DataRecieved += AT_DataRecieved;
                        break;
                    case FuncMode_t.Modbus:
                        port.DataRecieved += Modbus_DataRecieved;
                        break;
                    case FuncMode_t.SPI:
                        throw new Exception("Unfinished");
                    case FuncMode_t.I2C:
                        port.DataRecieved += I2C_DataRecieved;
                        port.BaudRate = 150000;
                        break;
                    case FuncMode_t.AutoDetect:
                        port.DataRecieved += AutoDetect_DataRecieved;
                        break;
                    default:
                        break;
                }
            }
        }
        FuncMode_t _funcMode;

        

        // periodic auto Record
        void Timer_Tick(object sender, EventArgs e)
        {
            // Flags a record once more than RecordPeriod has passed since ptime. In Modbus or I2C
            // mode it flags each unit; otherwise it sets the shared RecordFlag. ptime then moves
            // to now. For example, with a 5 s period and 10 ms ticks, the first tick past 5 s
            // flags and resets, so records land about 5 s apart. Any exception is passed to
            // WriteError.
            try
            {
                span = DateTime.Now - ptime;
                if (span > RecordPeriod)
                {
                    if(FuncMode == FuncMode_t.Modbus)
                    {
                        foreach (var item in modbusUnits)
                        {
                            item.RecordFlag = true;
                        }
                    }
                    else if(FuncMode == FuncMode_t.I2C)
                    {
                        foreach (var item in I2CUnits)
                        {
                            item.RecordFlag = true;
                        }
                    }
                    else
                    {
                        RecordFlag.Object = true;
                    }
                    ptime = DateTime.Now;
                }
                // Raised on every tick, not only when a record is flagged. The sender is the
                // elapsed TimeSpan since stime, not this object.
                RecordTimerTick?.Invoke(DateTime.Now - stime, new EventArgs());
            }
            catch (Exception exception )
            {

                WriteError("RecordTimer=>" + exception.ToString()+"," + e.ToString());
            }
            
            

        }

        public event EventHandler IsStartChanged;
        /// <summary>
        /// Setting true starts only the current mode's timer, and AutoDetect or any other mode
        /// starts none. Setting false stops all four timers whatever the mode. Every assignment
        /// raises IsStartChanged, even when the value is unchanged.
        /// </summary>
        public bool IsStart
        {
            get { return _isStart; }
            set
            {

                _isStart = value;
                if (value)
                {
                    switch (FuncMode)
                    {
                        case FuncMode_t.Continuous:
                            ContinuousTimer.Start();
                            break;
                        case FuncMode_t.AT:
                            Timer_AT.Start();
                            break;
                        case FuncMode_t.Modbus:
                            ModbusTimer.Start();
                            break;
                        case FuncMode_t.I2C:
                            I2CTimer.Start();
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    ContinuousTimer.Stop();
                    Timer_AT.Stop();
                    ModbusTimer.Stop();
                    I2CTimer.Stop();
                }
                IsStartChanged?.Invoke(this,new EventArgs());
            }
        }
        bool _isStart;
        public event EventHandler EnRecordChanged;
        /// <summary>
        /// Reading it reports whether RecordTimer is running. Turning it on resets stime and ptime,
        /// calls Init_Record, starts the timer and sets the shared RecordFlag, so a record is
        /// flagged at once rather than after the first period. Turning it off stops the timer and
        /// closes fs if one exists. Both branches raise EnRecordChanged with the new boolean as
        /// sender.
        /// </summary>
        public bool EnRecord
        {
            get
            {
                return RecordTimer.IsEnabled;
            }
            set
            {
                if (value)
                {
                    stime = DateTime.Now;
                    ptime = stime;
                    Init_Record();
                    RecordTimer.Start();
                    RecordFlag.Object = true;
                    EnRecordChanged?.Invoke(EnRecord, new EventArgs());
                }
                else
                {
                    RecordTimer.Stop();
                    if(fs!=null)
                       fs.Close();
                    EnRecordChanged?.Invoke(EnRecord, new EventArgs());
                }
                
            }
        }

        public event EventHandler RecordTimerTick;



        /// <summary>
        /// Raises PropertyChanged with the given name if any handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
