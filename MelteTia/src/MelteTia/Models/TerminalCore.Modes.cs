/*
 * Runs a serial-port current meter in several modes and writes its readings to CSV. Auto-detection
 * and AT mode each run a DispatcherTimer tick that sends one command when RxIf is true. The
 * matching DataRecieved handler adds port text to str until a newline arrives, then parses the
 * reply. Each send clears RxIf and stamps _start and CommandTimeOff, so a tick can also release
 * RxIf once that many milliseconds pass with no reply. RecievedCommandMode must be set before each
 * write so the reply is parsed the right way. The Modbus part keeps a linked list of found units
 * and saves its settings to SettingFile as soon as they change.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using static MelteTia.Models.TerminalCore;
using System.ComponentModel;
using Files;
using MelteTia.UserControls;
using DalroZo.Libraries.ObservableClass;
using IO;
using System.IO.Ports;
using IO.Evnevio.DWCS;
using System.Reflection;
using System.Globalization;
namespace MelteTia.Models
{
    public partial class TerminalCore : INotifyPropertyChanged
    {
        #region ==========  basic Function  ==========
        /// <summary>
        /// Opens fs, the CSV writer that Record_Write and Record_WriteLine use, for the current
        /// FuncMode. Until this runs, fs is null and both record methods skip their writes without
        /// error.
        /// </summary>
        private void Init_Record()
        {
            // The local "Record" folder is made up front because it is also the fallback when
            // RecordLocation is missing.
            if(!Directory.Exists("Record"))
            {
                Directory.CreateDirectory("Record");
            }
            // A missing configured folder is not created. RecordLocation is reset to the relative
            // "Record" folder, and that new value is kept for later calls.
            if(!Directory.Exists(RecordLocation))
            {
                MessageBox.Show("Record Location didn't Existed, File Will default Save at Local Record Folder.");
                RecordLocation = "Record";
            }
            // The mode prefix and the date give one file per mode per day. Modes with no case
            // here, such as AutoDetect, get a bare "yyyy-MM-dd.csv" name.
            string name = string.Empty;
            switch(FuncMode)
            {
                case FuncMode_t.Continuous:
                    name += "Continuous_";
                    break;
                case FuncMode_t.AT:
                    name += "AT_";
                    break;
                case FuncMode_t.Modbus:
                    name += "Modbus_";
                    break;
                case FuncMode_t.I2C:
                    name += "I2C_";
                    break;
                case FuncMode_t.SPI:
                    name += "SPI_";
                    break;
            }
            name += DateTime.Today.ToString("yyyy-MM-dd") + ".csv";
            // The file already exists for today, so the writer appends. The blank line marks where
            // this session starts, and no second header is written.
            if(File.Exists(RecordLocation + "\\" + name))
            {
                try
                {
                    // AutoFlush pushes each record line to disk as soon as it is written, so an
                    // unexpected exit loses at most the current line.
                    fs = new StreamWriter(RecordLocation + "\\" + name, true);
                    fs.AutoFlush = true;
                    fs.WriteLine();
                }
                catch(Exception ex)
                {
                    // If the file cannot be opened, recording is turned off through EnRecord and
                    // the full exception text is shown to the user.
                    EnRecord = false;
                    System.Windows.MessageBox.Show(ex.ToString());
                }
            }
            else
            {
                try
                {
                    // A new file gets a header matching its writer. Continuous rows are
                    // "time,value", and AT rows are "time,mode,value" from ATrecordFunction. SPI
                    // has no case here, so its file starts without a header.
                    fs = new StreamWriter(RecordLocation + "\\" + name, true);
                    fs.AutoFlush = true;
                    switch(FuncMode)
                    {
                        case FuncMode_t.Continuous:
                            fs.WriteLine("Time,Current(A)");
                            break;
                        case FuncMode_t.AT:
                            fs.WriteLine("Time,Mode,Value");
                            break;
                        case FuncMode_t.Modbus:
                            fs.WriteLine("Time,Slave Address(Hex),BaudRate(bps),Current(Amp),Temp(Celsius)");
                            break;
                        case FuncMode_t.I2C:
                            fs.WriteLine("Time,Slave Address(Hex),DC Current(Amp),AC Current(Amp),Temp(Celsius)");
                            break;
                    }
                }
                catch(Exception ex)
                {
                    EnRecord = false;
                    System.Windows.MessageBox.Show(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Writes part of a row with no line end; ATrecordFunction builds one CSV row from several
        /// of these calls. When fs is null, has no base stream or cannot be written, the text is
        /// dropped silently. Each piece is written under lockOblect, one piece at a time.
        /// </summary>
        private void Record_Write(string s)
        {
            if(fs != null)
                if(fs.BaseStream != null)
                    if(fs.BaseStream.CanWrite)
                        lock(lockOblect)
                            fs?.Write(s);
        }
        /// <summary>
        /// Same checks and lock as Record_Write, but ends the row with a line break.
        /// </summary>
        private void Record_WriteLine(string s)
        {
            if(fs != null)
                if(fs.BaseStream != null)
                    if(fs.BaseStream.CanWrite)
                        lock(lockOblect)
                            fs?.WriteLine(s);
        }
        /// <summary>
        /// Sets up a once-a-second watchdog for continuous mode. If the port is found closed,
        /// measuring stops and auto-detection restarts, and that restart also changes FuncMode to
        /// AutoDetect.
        /// </summary>
        private void Init_Continuous()
        {
            ContinuousTimer = new DispatcherTimer();
            ContinuousTimer.Interval = TimeSpan.FromSeconds(1);
            ContinuousTimer.Tick += new EventHandler((sender, e) =>
            {
                if(!port.IsOpen)
                {
                    IsStart = false;
                    AutoDetectFlag = true;
                }
            });
        }
        /// <summary>
        /// Continuous readings come in pieces, so text builds up in str until a '\n' is seen. The
        /// whole buffered line then goes to ConvertData, and str is reset to null. Concatenating
        /// onto null just gives the new text.
        /// </summary>
        private void Continuous_DataRecieved(object sender, EventArgs e)
        {
            try
            {
                if((str += port.ReadExisting).Contains('\n'))
                {
                    CurrentValue.Object = ConvertData(str);
                    str = null;
                    // Only readings with a magnitude under 200 are recorded, and only while
                    // RecordFlag is set. Clearing the flag means one row per set, so the write
                    // rate depends on whoever sets RecordFlag.
                    if(Math.Abs(CurrentValue.Object.Current) < 200 && RecordFlag.Object)
                    {
                        RecordFlag.Object = false;
                        try
                        {
                            Record_WriteLine(DateTime.Now.ToString("yyy/MM/dd HH:mm:ss.ff") + "," + CurrentValue.Object.ToString());
                        }
                        catch(Exception ex)
                        {
                            WriteError("Continuous Data Recieved(Record) => " + e.ToString() + "," + ex.ToString());
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                WriteError("Continous Data Recieved =>" + ex.ToString() + "," + e.ToString());
            }
        }
        /// <summary>
        /// Parses one meter line that must be exactly 8 characters, including its "\r\n" ending. A
        /// leading '~' means AC, and anything else is DC with an optional '+'. With no decimal
        /// point, the number is divided by 1000. For example, "+01234\r\n" gives 1234 / 1000 =
        /// 1.234 DC, and "~0.500\r\n" gives 0.5 AC. Null input, a wrong length or text that will
        /// not parse all return a default SignedCurrent.
        /// </summary>
        private SignedCurrent ConvertData(string s)
        {
            double reVal = 0;
            double devider = 1;
            if(s == null)
                return new SignedCurrent();
            if(s.Length != 8)
                return new SignedCurrent();
            // Only the text before the first '\r' is kept. A line that starts with '\r' leaves an
            // empty string, so First() throws, and the catch below turns that into a default
            // result.
            string valueText = s.Split('\r')[0];
            if(valueText == null)
                return new SignedCurrent();
            if(!valueText.Contains('.'))
                devider = 1000;
            try
            {
                if(valueText.First() == '~')
                {
                    //AC:
                    valueText = valueText.Replace("~", "");
                    reVal = Convert.ToDouble(valueText, CultureInfo.InvariantCulture) / devider;
                    // ResetFlag works as a one-shot zero. The raw reading at that moment becomes
                    // ResetValue and is subtracted from later readings. AC stores its magnitude.
                    if(ResetFlag.Object)
                    {
                        ResetFlag.Object = false;
                        ResetValue.Object = Math.Abs(reVal);
                    }
                    // The AC result is rounded to 3 decimals and clamped at zero. For example, raw
                    // 1.234 with ResetValue 0.020 gives 1.214, while raw 0.010 with the same
                    // offset gives -0.010, which is clamped to 0.
                    double current = Math.Round(reVal - ResetValue.Object, 3);
                    if(current < 0)
                        current = 0;
                    return new SignedCurrent(SignedCurrent.Sign_t.ACA, current);
                }
                else
                {
                    //DC:
                    valueText = valueText.Replace("+", "");
                    reVal = Convert.ToDouble(valueText, CultureInfo.InvariantCulture) / devider;
                    if(ResetFlag.Object)
                    {
                        ResetFlag.Object = false;
                        ResetValue.Object = reVal;
                    }
                    // The DC result is not clamped, so it can go below zero once the offset is
                    // removed.
                    double current = Math.Round(reVal - ResetValue.Object, 3);

                    return new SignedCurrent(SignedCurrent.Sign_t.DCA, current);
                }
            }
            catch(Exception ex)
            {
                WriteError("ConvertData(" + s + ")  => " + ex.ToString());
            }
            return new SignedCurrent();
        }
        #endregion
        #region ==========  AutoDetect  ==========
        /// <summary>
        /// The getter reports whether the detection timer is running, not which step it is on.
        /// Setting true switches FuncMode to AutoDetect, moves the state machine to step -1, raises
        /// AutoDetectStarted and starts the timer. Setting false stops the timer and parks the step
        /// at 8. Because the timer is stopped, step 8 does not run on that path, so
        /// AutoDetectFinished is not raised.
        /// </summary>
        public bool AutoDetectFlag
        {
            get { return AutoDetectionTimer.IsEnabled; }
            set
            {
                if(value)
                {
                    FuncMode = FuncMode_t.AutoDetect;
                    _AutoDetectFlag.Object = -1;
                    if(AutoDetectStarted != null)
                        AutoDetectStarted(this, EventArgs.Empty);
                    _DemoBoardDetectionFlag.Object = false;
                    AutoDetectionTimer.Start();
                }
                else
                {
                    AutoDetectionTimer.Stop();
                    _AutoDetectFlag.Object = 8;
                }

            }
        }

        public event EventHandler AutoDetectStarted;
        /// <summary>
        /// AutoDetected is raised from OnAutoDetected when a device answers. AutoDetectFinished is
        /// raised from step 8 when the search ends without a match.
        /// </summary>
        public event EventHandler AutoDetected;
        public event EventHandler AutoDetectFinished;
        /// <summary>
        /// Sets up the 10 ms auto-detection state machine. On a tick where RxIf is false, the tick
        /// only checks whether CommandTimeOff has passed since _start. On a tick where RxIf is
        /// true, it runs one step. Steps run in this order: -1 lists the ports; 0 opens the next
        /// one, the saved COM port first; 2 sends an AT probe; 4 sends Modbus read probes to each
        /// address; 5 sends an I2C probe; 7 moves to the next baud rate or the next port; 8 ends
        /// the search. A reply handled by AutoDetect_DataRecieved stops the timer at any point.
        /// </summary>
        public void Init_AutoDetect()
        {
            AutoDetectionTimer = new DispatcherTimer();
            AutoDetectionTimer.Interval = TimeSpan.FromMilliseconds(10);
            AutoDetectionTimer.Tick += new EventHandler((sender, e) =>
            {
                if(RxIf)
                {
                    switch(_AutoDetectFlag.Object)
                    {
                        case -1:
                            comnames = SerialPort.GetPortNames();
                            // With no serial ports present, the machine goes straight to step 8
                            // and finishes.
                            if(comnames == null || comnames.Length < 1)
                                _AutoDetectFlag.Object = 8;
                            else
                            {
                                // The COM port saved in the settings is tried first. comindex is
                                // not advanced for it, so the normal pass through comnames still
                                // includes that port.
                                if(comnames.Contains(SettingFile["Connection"]["COM"].GetValue<string>()))
                                    isPreCheck = true;
                                _AutoDetectFlag.Object = 0;
                                // holdlock is cleared so AutoDetected can fire once during this
                                // run.
                                holdlock = false;
                                BaudRateMode = BaudRate_t.BR9600;
                                comindex = 0;
                            }
                            break;
                        case 0:
                            // Every listed port has been tried at every baud rate, so the search
                            // ends.
                            if(comindex >= comnames.Length)
                            {
                                _AutoDetectFlag.Object = 8;
                                comindex = 0;
                            }
                            else
                            {
                                // The port is closed before PortName is changed.
                                if(port != null && port.IsOpen)
                                    port.Close();
                                if(isPreCheck)
                                {
                                    port.PortName = SettingFile["Connection"]["COM"].GetValue<string>();
                                    isPreCheck = false;
                                }
                                else
                                    port.PortName = comnames[comindex++];
                                // If Open fails, the step stays at 0 and RxIf stays true, so the
                                // next tick moves straight on to the next port.
                                if(port.Open())
                                {
                                    RxIf = false;
                                    _start = DateTime.Now;
                                    _AutoDetectFlag.Object = 1;
                                    // The port gets 300 ms after opening before the first probe.
                                    // Step 1 only clears RxIf again, which adds one more timeout
                                    // pass before step 2 sends.
                                    CommandTimeOff = 300;
                                }

                            }
                            break;
                        case 1:
                            RxIf = false;
                            _AutoDetectFlag.Object = 2;
                            break;
                        case 2:
                            if(port.IsOpen)
                            {
                                CommandTimeOff = 100;
                                _start = DateTime.Now;
                                RxIf = false;
                                // Probe with a 100 ms wait. While the step is 0 to 3, any
                                // newline-terminated reply counts as a detection.
                                port.Write("AT+VDD" + "\r\n");
                                _AutoDetectFlag.Object = 3;
                            }
                            else
                                _AutoDetectFlag.Object = 0;
                            break;
                        case 3:
                            // Each Modbus address probe below gets 50 ms to answer.
                            CommandTimeOff = 50;
                            _AutoDetectFlag.Object = 4;
                            detectaddr.Object = 1;
                            break;
                        case 4:
                            // Once every address up to maxAddress has been tried, detection moves
                            // on to the I2C probe.
                            if(detectaddr.Object > maxAddress)
                                _AutoDetectFlag.Object = 5;
                            else
                            {
                                _start = DateTime.Now;
                                RxIf = false;
                                // Builds a standard Modbus RTU "read holding registers" request:
                                // slave address, function 0x03, start register 0x0001, count
                                // 0x0001. ModbusWrite sends it.
                                byte[] getdata = new byte[6] { 0x00, 0x03, 0x00, 0x01, 0x00, 0x01 };
                                // Post-increment means the first probe goes to address 1. Each
                                // following step-4 pass tries the next address, so with maxAddress
                                // 16 there are 16 probes of at least 50 ms each.
                                getdata[0] = detectaddr.Object++;
                                RecievedCommandMode = CommandMode_t.ReadState;
                                crcbox = ModbusWrite(getdata);
                            }
                            break;
                        case 5:
                            CommandTimeOff = 200;
                            // The I2C probe runs at a fixed port rate of 150000, whatever
                            // BaudRateMode is.
                            port.BaudRate = 150000;
                            _start = DateTime.Now;
                            I2C_read(0x53, 1, 1);
                            // AutoDetect_DataRecieved accepts an I2C answer only while the step is
                            // 6.
                            _AutoDetectFlag.Object = 6;
                            break;
                        case 6:
                            _AutoDetectFlag.Object = 7;
                            break;
                        case 7:
                            // Moves to the next BaudRate_t by its integer value. Past BR125000,
                            // the rate wraps to BR9600 and step 0 takes the next port. Otherwise
                            // step 1 probes the same port again at the new rate.
                            int nextBaudRate = (int)BaudRateMode + 1;
                            if(nextBaudRate > (int)BaudRate_t.BR125000)
                            {
                                BaudRateMode = BaudRate_t.BR9600;
                                _AutoDetectFlag.Object = 0;
                            }
                            else
                            {
                                BaudRateMode = (BaudRate_t)nextBaudRate;
                                _AutoDetectFlag.Object = 1;
                            }
                            break;
                        case 8:
                            // The search ended without a match, so the port is closed and
                            // AutoDetectFinished is raised.
                            AutoDetectionTimer.Stop();
                            if(port.IsOpen)
                                port.Close();
                            if(AutoDetectFinished != null)
                                AutoDetectFinished(this, EventArgs.Empty);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // No reply came within CommandTimeOff of the last send, so RxIf is released
                    // and the next step can run.
                    if((DateTime.Now - _start).TotalMilliseconds > CommandTimeOff)
                        RxIf = true;
                }
            });
        }
        /// <summary>
        /// Reads the reply according to the detection step that sent the probe. In steps 0 to 3, an
        /// AT reply counts once a '\n' has built up in str. In step 4, any data at all means a
        /// Modbus unit answered. In step 6, only an I2C_Master_T result from I2C_dataRecieveFunc
        /// counts. Data arriving during any other step is ignored here.
        /// </summary>
        private void AutoDetect_DataRecieved(object sender, EventArgs e)
        {
            switch(_AutoDetectFlag.Object)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    if((str += port.ReadExisting).Contains('\n'))
                    {
                        OnAutoDetected();
                    }
                    break;
                case 4:
                    OnAutoDetected();
                    break;
                case 6:
                    object result = I2C_dataRecieveFunc();
                    if(result is I2C_Master_T)
                    {
                        OnAutoDetected();
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// When Buadrate have dectected and found the Module, alaways call this exit event.
        /// </summary>
        private void OnAutoDetected()
        {
            // Stopping the timer freezes the search, leaving the port open at the port name and
            // rate that answered. The handler then unsubscribes itself, so later data no longer
            // reaches the detection logic.
            AutoDetectionTimer.Stop();
            port.DataRecieved -= AutoDetect_DataRecieved;
            // holdlock makes sure AutoDetected is raised only once per detection run, even if more
            // replies arrive.
            if(!holdlock)
            {
                holdlock = true;
                AutoDetected?.Invoke(this, EventArgs.Empty);
            }
            OnPropertyChanged("PortName");
        }
        #endregion
        #region ==========  AT Mode  ==========
        /// <summary>
        /// Sets the command the AT timer sends on its next free tick, unless queued cmdFlags come
        /// first.
        /// </summary>
        public CommandMode_t CmdMode
        {
            get { return TransmitCommandMode; }
            set { TransmitCommandMode = value; }
        }
        /// <summary>
        /// Raised asynchronously through BeginInvoke, with the port's current BaudRate boxed as the
        /// sender.
        /// </summary>
        public event EventHandler OnBaudRateChanged;
        /// <summary>
        /// Sets up the 10 ms AT polling loop. While RxIf is true, a closed port hands control back
        /// to auto-detection. Otherwise exactly one command is sent per free tick. Queued cmdFlags
        /// come before TransmitCommandMode. Each one-shot command then falls back to DefaultMode.
        /// </summary>
        public void Init_AT()
        {
            Timer_AT = new DispatcherTimer();
            Timer_AT.Interval = new TimeSpan(0, 0, 0, 0, 10);
            Timer_AT.Tick += new EventHandler((sender, e) =>
            {
                try
                {
                    if(RxIf)
                    {
                        if(!port.IsOpen)
                        {
                            IsStart = false;
                            AutoDetectFlag = true;
                            return;
                        }
                        else
                        {
                            if(cmdFlags.IsContainMisson) //CommandFlags
                            {
                                TimeOutMode = TimeOutMode_t.cmdFlags;
                                // One queued command is taken per free tick. When the queue
                                // becomes empty, FlagEmptyed is raised. The return skips the
                                // mode-based command and the timeout check for this tick.
                                CmdFlag_t cmdflag = cmdFlags.Dequeue();
                                switch(cmdflag.CMD)
                                {
                                    case CommandMode_t.Reset:
                                        ATReset(cmdflag.BaudRate);
                                        break;
                                    case CommandMode_t.Mode:
                                        ATCurrentMode((DWCS_S5762.CurrentMode_t)cmdflag.Value, cmdflag.BaudRate);
                                        break;
                                    case CommandMode_t.BaudRate:
                                        ATBuadRate(cmdflag.BaudRate, (BaudRate_t)cmdflag.Value);
                                        break;
                                }
                                TransmitCommandMode = DefaultMode;
                                if(!cmdFlags.IsContainMisson)
                                    FlagEmptyed?.Invoke(this, EventArgs.Empty);
                                return;
                            }
                            else
                            {
                                switch(TransmitCommandMode)
                                {
                                    // Tries baud rates in turn. Each free tick moves to the next
                                    // BaudRate_t, wrapping to Default after BR125000, and sends
                                    // TestCmd. Once AT_DataRecieved reports a reply, the loop
                                    // switches to reading current at the rate that answered.
                                    case CommandMode_t.CheckBaudRate:
                                        if(BaudRateDetected)
                                        {
                                            TransmitCommandMode = CommandMode_t.Current;
                                            BaudRateDetected = false;
                                        }
                                        else
                                        {
                                            BaudRateMode++;
                                            if(BaudRateMode > BaudRate_t.BR125000)
                                                BaudRateMode = BaudRate_t.Default;
                                            TestCmd();
                                        }
                                        break;
                                    case CommandMode_t.Current:
                                        ATMeasureCurrent(BaudRateMode);
                                        TransmitCommandMode = DefaultMode;
                                        break;
                                    case CommandMode_t.Temp:
                                        ATMeasureTemp(BaudRateMode);
                                        TransmitCommandMode = DefaultMode;
                                        break;
                                    case CommandMode_t.VDD:
                                        ATMeasureVdd(BaudRateMode);
                                        TransmitCommandMode = DefaultMode;
                                        break;
                                    case CommandMode_t.Buff:
                                        ATBuffer(BaudRateMode);
                                        TransmitCommandMode = DefaultMode;
                                        break;
                                    default:
                                        TransmitCommandMode = DefaultMode;
                                        break;
                                }
                            }
                        }
                    }
                    // Runs on every tick. If no reply came within CommandTimeOff, RxIf is freed so
                    // polling can go on, and IsConnected is set false. _start is reset, so this
                    // fires at most once per timeout period.
                    if((DateTime.Now - _start).TotalMilliseconds > CommandTimeOff)
                    {
                        RxIf = true;
                        _start = DateTime.Now;
                        IsConnected.Object = false;
                    }
                }
                catch(Exception ex)
                {
                    WriteError("AT Timer Tick => " + ex.ToString() + "," + e.ToString());
                }

            });
        }

        /// <summary>
        /// Builds up text until a '\n' arrives, then reads the whole line according to
        /// RecievedCommandMode, which the AT method that sent the command set. After any complete
        /// line, RxIf becomes true, so the timer can send the next command at once without waiting
        /// for the timeout. str is then cleared for the next reply.
        /// </summary>
        private void AT_DataRecieved(object sender, EventArgs e)
        {
            try
            {
                if((str += port.ReadExisting).Contains('\n'))
                {
                    switch(RecievedCommandMode)
                    {
                        case CommandMode_t.Current:
                            CurrentValue.Object = ConvertData(str);
                            ATrecordFunction(CurrentValue.Object);
                            // If a valid reading's AC/DC sign differs from CurrentMode, a mode
                            // command is queued in cmdFlags. The AT timer sends it on a later free
                            // tick, before the regular polling.
                            if(CurrentValue.Object.Sign != CurrentMode && !double.IsNaN(CurrentValue.Object.Current))
                            {
                                if(CurrentMode == SignedCurrent.Sign_t.ACA)
                                {
                                    cmdFlags.AddMisson(1, this.BaudRateMode, CommandMode_t.Mode, DWCS_S5762.CurrentMode_t.AC);
                                }
                                else
                                    cmdFlags.AddMisson(1, this.BaudRateMode, CommandMode_t.Mode, DWCS_S5762.CurrentMode_t.NaN);
                            }
                            break;
                        case CommandMode_t.Temp:
                            CurrentValue.Object = new SignedCurrent(SignedCurrent.Sign_t.TEMP, ConvertTempData(str));
                            ATrecordFunction(CurrentValue.Object);
                            break;
                        case CommandMode_t.VDD:
                            CurrentValue.Object = new SignedCurrent(SignedCurrent.Sign_t.VDD, ConvertVddData(str));
                            ATrecordFunction(CurrentValue.Object);
                            break;
                        case CommandMode_t.BaudRate:
                            // The meter has accepted the new rate, so BaudRateMode takes the
                            // TargetBaudRate stored by ATBuadRate.
                            BaudRateMode = TargetBaudRate;
                            if(OnBaudRateChanged != null)
                                OnBaudRateChanged.BeginInvoke(port.BaudRate, EventArgs.Empty, null, null);
                            break;
                        case CommandMode_t.Buff:
                            ConvertBuff(str);
                            break;
                        case CommandMode_t.DCMode:
                            CurrentMode = SignedCurrent.Sign_t.DCA;
                            break;
                        case CommandMode_t.ACMode:
                            CurrentMode = SignedCurrent.Sign_t.ACA;
                            break;
                        case CommandMode_t.CheckBaudRate:
                            // Any complete reply while probing counts as a match. The AT tick then
                            // sees BaudRateDetected and moves to current readings.
                            BaudRateDetected = true;
                            if(OnBaudRateChanged != null)
                                OnBaudRateChanged.BeginInvoke(port.BaudRate, EventArgs.Empty, null, null);
                            break;
                    }
                    RxIf = true;
                    IsConnected.Object = true;
                    str = null;
                }
            }
            catch(Exception ex)
            {
                WriteError("AT DataRecieved =>" + ex.ToString() + "," + e.ToString());
            }
        }
        /// <summary>
        /// Writes one AT row as "time,MODE,value", matching the "Time,Mode,Value" header, for
        /// example "…,TEMP,25.4". A row is written only for a finite value while RecordFlag is set,
        /// and the flag is cleared so there is one row per set. The row is built from three writes,
        /// each under its own lock.
        /// </summary>
        private void ATrecordFunction(SignedCurrent signedCurrent)
        {
            if(!double.IsNaN(signedCurrent.Current) && !double.IsInfinity(signedCurrent.Current) && RecordFlag.Object)
            {
                RecordFlag.Object = false;
                try
                {
                    Record_Write(DateTime.Now.ToString("yyy/MM/dd HH:mm:ss.ff") + ",");
                    switch(signedCurrent.Sign)
                    {
                        case SignedCurrent.Sign_t.ACA:
                            Record_Write("ACA,");
                            break;
                        case SignedCurrent.Sign_t.DCA:
                            Record_Write("DCA,");
                            break;
                        case SignedCurrent.Sign_t.TEMP:
                            Record_Write("TEMP,");
                            break;
                        case SignedCurrent.Sign_t.VDD:
                            Record_Write("VDD,");
                            break;
                    }
                    Record_WriteLine(signedCurrent.ToString());
                }
                catch(Exception ex)
                {
                    WriteError("AT Record =>" + ex.ToString() + "," + signedCurrent.ToString());
                }
            }
        }
        /// <summary>
        /// Removes CR, LF and NUL, parses with the invariant culture and rounds to one decimal.
        /// Values outside -40 to 120 become NaN. For example, "25.37\r\n" gives 25.4, and
        /// "130.0\r\n" gives NaN. Text that will not parse is logged and also gives NaN.
        /// </summary>
        private double ConvertTempData(string s)
        {
            if(s == null)
                return double.NaN;
            string value = s.Replace("\r", "").Replace("\n", "").Replace("\0", "");
            try
            {
                double data = Math.Round(Convert.ToDouble(value, CultureInfo.InvariantCulture), 1);
                if(data > 120 || data < -40)
                    return double.NaN;
                return data;
            }
            catch(Exception ex)
            {
                WriteError("ConvertTempData =>" + ex.ToString() + ",,text:" + s);
                return double.NaN;
            }

        }
        /// <summary>
        /// Accepts only a 7-character line, counting its terminator, such as "3.300\r\n", which
        /// gives 3.3. Any other length returns NaN before parsing. The value is rounded to 3
        /// decimals.
        /// </summary>
        private double ConvertVddData(string s)
        {
            if(s == null)
                return double.NaN;
            if(s.Length != 7)
                return double.NaN;
            string value = s.Replace("\r", "").Replace("\n", "").Replace("\0", "");
            try
            {
                double data = Math.Round(Convert.ToDouble(value, CultureInfo.InvariantCulture), 3);
                return data;
            }
            catch(Exception ex)
            {
                WriteError("ConvertVddData =>" + ex.ToString() + ",,text:" + s);
                return double.NaN;
            }
        }

        /// <summary>
        /// Raised by ConvertBuff with the filled BuffDataClass as the sender.
        /// </summary>
        public event System.EventHandler BuffDataChanged;

        #region ==========  private AT Function  ==========
        /// <summary>
        /// Sends AT+TEMP only to check the rate. CommandTimeOff is left as it was, so the wait uses
        /// the last value set.
        /// </summary>
        private void TestCmd()
        {
            RxIf = false;
            RecievedCommandMode = CommandMode_t.CheckBaudRate;
            port.Write("AT+TEMP\r\n");
            _start = DateTime.Now;
        }
        /// <summary>
        /// Parses one buffer reply of exactly 120 comma-separated samples, found before the first
        /// '\r'. Each sample must contain a '.', and is stored as a Point with X from -119 for the
        /// first sample to 0 for the last. If the count is wrong, or any sample has no dot or will
        /// not parse, the method returns before raising BuffDataChanged, and BuffFinished stays
        /// false.
        /// </summary>
        private void ConvertBuff(string s)
        {
            BuffDataClass result = new BuffDataClass();
            if(s == null)
                return;
            var samples = s.Split('\r')[0].Split(',');
            if(samples.Count() != 120)
                return;
            try
            {
                #region ==========  for Loop  ==========
                for(int i = 0; i < 120; i++)
                {
                    Point pt;
                    try
                    {
                        if(!samples[i].Contains('.'))
                            return;
                        pt = new Point(i - 119, Convert.ToDouble(samples[i].Replace("\0", ""), CultureInfo.InvariantCulture));
                    }
                    catch(Exception ex)
                    {
                        WriteError("Convert Buffer (to Double )=>" + ex.ToString() + ",i:" + i.ToString() + this.ToString() + ",text:" + samples[i]);
                        return;
                    }
                    result.Buffer[i] = pt;
                    // Max, Min, the running sum and the sum of squares are all built in this one
                    // pass.
                    if(pt.Y > result.Max)
                        result.Max = pt.Y;
                    if(pt.Y < result.Min)
                        result.Min = pt.Y;
                    result.Mean += pt.Y;
                    result.RMS += Math.Pow(pt.Y, 2);
                }
                // RMS is sqrt(sum of squares / 120), and Mean is the sum / 120. For example, 60
                // samples of 1.0 and 60 of -1.0 give a Mean of 0 and an RMS of 1.0.
                result.RMS = Math.Sqrt(result.RMS / 120);
                result.Mean = result.Mean / 120;
                if(RecordFlag.Object)
                {
                    RecordFlag.Object = false;
                    try
                    {
                        // Records mean, RMS and peak-to-peak, each to three decimals, on one line
                        // labelled "(Mean/Rms/PtoP)".
                        string line = DateTime.Now.ToString("yyy/MM/dd HH:mm:ss.ff") + ",(Mean/Rms/PtoP)," + result.Mean.ToString("F3") + "," + result.RMS.ToString("f3") + "," + result.PtoP.ToString("f3");
                        // Keep printable ASCII characters only
                        line = Regex.Replace(line, @"[^\u0020-\u007E]", string.Empty);
                        // Then trim it in case there was padding at the end:
                        Record_WriteLine(line.Trim());
                    }
                    catch(Exception ex)
                    {
                        WriteError("Convert Buffer (Record)=>" + ex.ToString());
                    }
                }
                #endregion 
                if(BuffDataChanged != null)
                    BuffDataChanged(result, EventArgs.Empty);
                // BuffFinished becomes true only after a fully parsed buffer. ATBuffer clears it
                // when it sends the request.
                BuffFinished = true;
            }
            catch(Exception ex)
            {
                WriteError("Convert Buffer =>" + ex.ToString());
            }

        }
        #endregion
        #region ========== public AT Function ==========
        /// <summary>
        /// Every public AT command follows the same order. It clears RxIf so the timer waits, sets
        /// the reply timeout, sets BaudRateMode and RecievedCommandMode, and stamps _start, all
        /// before writing. A reply that arrives straight after the write then finds the right parse
        /// mode. A measurement is given 1000 ms.
        /// </summary>
        public void ATMeasureCurrent(BaudRate_t baudRate)
        {
            RxIf = false;
            CommandTimeOff = 1000;
            BaudRateMode = baudRate;
            RecievedCommandMode = CommandMode_t.Current;
            _start = DateTime.Now;
            port.Write("AT+MEAS" + "\r\n");
        }
        /// <summary>
        /// Waits through Thread.Delay.Delaym(100) before sending, then allows 500 ms for the
        /// temperature reply.
        /// </summary>
        public void ATMeasureTemp(BaudRate_t baudRate)
        {
            Thread.Delay.Delaym(100);
            RxIf = false;
            CommandTimeOff = 500;
            BaudRateMode = baudRate;
            RecievedCommandMode = CommandMode_t.Temp;
            _start = DateTime.Now;
            port.Write("AT+TEMP" + "\r\n");
        }
        /// <summary>
        /// There is no Reset case in AT_DataRecieved, so any complete line frees RxIf; otherwise
        /// the 500 ms timeout does.
        /// </summary>
        public void ATReset(BaudRate_t baudRate)
        {
            RxIf = false;
            CommandTimeOff = 500;
            BaudRateMode = baudRate;
            RecievedCommandMode = CommandMode_t.Reset;
            _start = DateTime.Now;
            port.Write("AT+RST" + "\r\n");
        }

        public void ATMeasureVdd(BaudRate_t baudRate)
        {
            Thread.Delay.Delaym(100);
            RxIf = false;
            BaudRateMode = baudRate;
            CommandTimeOff = 500;
            RecievedCommandMode = CommandMode_t.VDD;
            _start = DateTime.Now;
            port.Write("AT+VDD" + "\r\n");
        }
        /// <summary>
        /// DC sends "AT+CURR,0", and any other mode value sends "AT+CURR,1". The reply handler then
        /// sets CurrentMode to DCA or ACA to match.
        /// </summary>
        public void ATCurrentMode(DWCS_S5762.CurrentMode_t mode, BaudRate_t baudRate)
        {
            RxIf = false;
            BaudRateMode = baudRate;
            CommandTimeOff = 500;
            _start = DateTime.Now;
            if(mode == DWCS_S5762.CurrentMode_t.DC)
            {
                RecievedCommandMode = CommandMode_t.DCMode;
                port.Write("AT+CURR,0" + "\r\n");
            }
            else
            {
                RecievedCommandMode = CommandMode_t.ACMode;
                port.Write("AT+CURR,1" + "\r\n");
            }
        }
        /// <summary>
        /// Buffer transfers are given 3000 ms, longer than any other command.
        /// </summary>
        public void ATBuffer(BaudRate_t baudRate)
        {
            BuffFinished = false;
            RxIf = false;
            BaudRateMode = baudRate;
            CommandTimeOff = 3000;
            RecievedCommandMode = CommandMode_t.Buff;
            _start = DateTime.Now;
            port.Write("AT+BUF\r\n");
        }

        /// <summary>
        /// Sends the integer value of the target BaudRate_t and stays at CurrBauRate until the
        /// meter answers. The target is kept in TargetBaudRate, and AT_DataRecieved applies it once
        /// the reply comes back.
        /// </summary>
        public void ATBuadRate(BaudRate_t CurrBauRate, BaudRate_t baudRate)
        {
            int _baudRate = (int)baudRate;
            RxIf = false;
            BaudRateMode = CurrBauRate;
            CommandTimeOff = 2000;
            RecievedCommandMode = CommandMode_t.BaudRate;
            _start = DateTime.Now;
            TargetBaudRate = baudRate;
            port.Write("AT+BR," + _baudRate.ToString() + "\r\n");
        }
        #endregion
        #endregion
        #region ==========  Modbus Function  ===========
        /// <summary>
        /// Linear search for the first unit with both the given address and BaudRate_t. The same
        /// address at different rates counts as a different unit. Returns null when nothing
        /// matches.
        /// </summary>
        public ModbusUnit FindUnit(byte address, BaudRate_t baudRate)
        {
            ModbusUnit result = null;
            LinkedListNode<ModbusUnit> node = modbusUnits.First;
            while(!(node is null))
            {
                if(node.Value.Addr == address && node.Value.BaudRateMode == baudRate)
                {
                    result = node.Value;
                    break;
                }
                else
                    node = node.Next;
            }
            return result;
        }
        /// <summary>
        /// Matches on the unit's integer BaudRate rather than BaudRate_t, and removes only the
        /// first match. If nothing matches, nothing is removed.
        /// </summary>
        public void RemoveUnit(byte address, int baudRate)
        {
            LinkedListNode<ModbusUnit> node = modbusUnits.First;
            while(!(node is null))
            {
                if(node.Value.Addr == address && node.Value.BaudRate == baudRate)
                {
                    modbusUnits.Remove(node);
                    break;
                }
                else
                    node = node.Next;
            }
        }
        /// <summary>
        /// Replaces the list with a new one instead of clearing it. Code still holding the old
        /// LinkedList reference keeps seeing the old units.
        /// </summary>
        public void ModbusClearUnit()
        {
            modbusUnits = new LinkedList<ModbusUnit>();
        }
        /// <summary>
        /// True as soon as any unit in the list has the Prototype value checked here. An empty list
        /// gives false.
        /// </summary>
        public bool IsContainOldVersion
        {
            get
            {
                foreach(ModbusUnit t in modbusUnits)
                {
                    if(t.Prototype == Prototype_t.DWCS_Weltrend)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// An empty list counts as all the same. Otherwise every unit's BaudRate is compared with
        /// the first unit's.
        /// </summary>
        public bool IsBuadRateTheSame
        {
            get
            {
                if(modbusUnits.Count() < 1)
                    return true;
                ModbusUnit UnitTest = modbusUnits.First();
                if(UnitTest == null)
                    return true;
                int baudrate = UnitTest.BaudRate;
                foreach(ModbusUnit t in modbusUnits)
                {
                    if(t.BaudRate != baudrate)
                        return false;
                }
                return true;
            }
        }
        /// <summary>
        /// True if any unit is Connected or Connecting, so one live unit is enough.
        /// </summary>
        public bool ModbusIsConnected
        {
            get
            {
                foreach(ModbusUnit t in modbusUnits)
                {
                    if(t.IsConnected.Object == SenserUnit.Status_t.Connected || t.IsConnected.Object == SenserUnit.Status_t.Connecting)
                        return true;
                }
                return false;
            }
        }
        private bool AutoPlugInFlag { get; set; } = false;
        /// <summary>
        /// Saves the setting to SettingFile and raises PropertyChanged only when the value actually
        /// changes, so setting the same value does no file write.
        /// </summary>
        public bool EnAutoPlugInDetect
        {
            get { return _EnAutoPlugInDetect; }
            set
            {
                if(_EnAutoPlugInDetect != value)
                {
                    this._EnAutoPlugInDetect = value;
                    SettingFile["Modbus"]["AutoPlugIn"].Value = value;
                    SettingFile.SaveFile();
                    OnPropertyChanged("EnAutoPlugInDetect");
                }
            }
        }
        public bool EnTemp
        {
            get { return _EnTemp; }
            set
            {
                if(_EnTemp != value)
                {
                    this._EnTemp = value;
                    SettingFile["Modbus"]["EnTemp"].Value = value;
                    SettingFile.SaveFile();
                    OnPropertyChanged("EnTemp");
                }
            }
        }
        /// <summary>
        /// Index that RescanFlag uses to pick the starting rate: 0 and 1 give BR9600, 2 gives
        /// BR19200, 3 gives BR38400, 4 gives BR57600 and 5 gives BR125000. Any other value falls
        /// back to BR9600. Saved on change, like the other settings.
        /// </summary>
        public int AutoPlugInBaudRateMode
        {
            get { return autoPlugInBaudRateMode; }
            set
            {
                if(autoPlugInBaudRateMode != value)
                {
                    autoPlugInBaudRateMode = value;
                    SettingFile["Modbus"]["AutoPlugInBaudRateMode"].Value = value;
                    SettingFile.SaveFile();
                    OnPropertyChanged("AutoPlugInBaudRateMode");
                }
            }
        }
        /// <summary>
        /// Maps the saved index to maxAddress: 0 gives 16, 1 gives 32, 2 gives 64, 3 gives 128, and
        /// anything else gives 16. maxAddress limits the Modbus address scan in auto-detection step
        /// 4. The mapping runs only when the value changes.
        /// </summary>
        public int MaxAddressMode
        {
            get { return maxAddressMode; }
            set
            {
                if(maxAddressMode != value)
                {
                    maxAddressMode = value;
                    SettingFile["Modbus"]["MaxAddressMode"].Value = value;
                    SettingFile.SaveFile();
                    OnPropertyChanged("MaxAddressMode");
                    switch(value)
                    {
                        case 0: maxAddress = 16; break;
                        case 1: maxAddress = 32; break;
                        case 2: maxAddress = 64; break;
                        case 3: maxAddress = 128; break;
                        default: maxAddress = 16; break;
                    }
                }
            }
        }
        public int MaxAddress { get { return maxAddress; } }
        public event EventHandler IsBaudRateChangedEndEvent;
        /// <summary>
        /// Reads and writes the rescan flag for the current mode. In Modbus mode, a real change
        /// clears the unit list and restarts the scan from address 2, using the rate that
        /// AutoPlugInBaudRateMode selects. In any other mode, every set clears the I2C units and
        /// restarts from address 0, even if the value has not changed.
        /// </summary>
        public bool RescanFlag
        {
            get
            {
                if(FuncMode == FuncMode_t.Modbus)
                    return _ModbusRescanFlag.Object;
                else
                    return _I2CRescanFlag.Object;
            }
            set
            {
                if(FuncMode == FuncMode_t.Modbus)
                {
                    if(value != _ModbusRescanFlag.Object)
                    {
                        modbusUnits.Clear();
                        scanstep = 0;
                        repeataddr = false;
                        switch(autoPlugInBaudRateMode)
                        {
                            case 0:
                                cbaud = BaudRate_t.BR9600; break;
                            case 1:
                                cbaud = BaudRate_t.BR9600;break;
                            case 2:
                                cbaud = BaudRate_t.BR19200; break;
                            case 3:
                                cbaud = BaudRate_t.BR38400; break;
                            case 4:
                                cbaud = BaudRate_t.BR57600; break;
                            case 5:
                                cbaud = BaudRate_t.BR125000; break;
                            default:
                                cbaud = BaudRate_t.BR9600; break;
                        }
                        Currentaddress = 2;
                        CurrentUnit = null;
                        _ModbusRescanFlag.Object = value;
                    }
                }
                else
                {
                    repeataddr = false;
                    I2CUnits.Clear();
                    Currentaddress = 0;
                    CurrentUnit = null;
                    _I2CRescanFlag.Object = value;
                }
            }
        }

        public event PropertyChangedEventHandler ModbusUnitListPropertyChanged;
        /// <summary>
        /// Passes a unit's property change on to listeners, with the unit itself as the sender.
        /// </summary>
        protected void OnModbusUnitListPropertyChanged(ModbusUnit sender, string name)
        {
            if(ModbusUnitListPropertyChanged != null)
                ModbusUnitListPropertyChanged(sender, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Raised by the AT timer once the last queued cmdFlags command has been sent.
        /// </summary>
        public event EventHandler FlagEmptyed;
        #endregion
    }
}
