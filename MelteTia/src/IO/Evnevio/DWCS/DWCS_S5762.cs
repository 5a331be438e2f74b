/*
 * Drives a current sensor over a serial port in one of several operation modes: the text command
 * modes (AT, DWCS, Continuous) and the binary framed modes (ModbusRTU, I2C). The constructor calls
 * OperationModeChange, which picks the baud rate and attaches the receive handler for the mode;
 * OpenPort then opens the port through the base class. Each command method writes a request and
 * then spins until a receive handler sets the shared RxIf flag or CommandWaitTime elapses. Text
 * replies land in str, while the Modbus and I2C parsers check each frame byte by byte, verify its
 * CRC-16 and queue payload bytes in DataBuffer. MeasureCurrent, Reset and SetSlaveAddress dispatch
 * to the variant that matches the current mode.
 */
using IO.Evnevio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Threading;

namespace IO.Evnevio.DWCS
{
    /// <summary>
    ///  传感器类，用于测量交/直流电流。注意：AT+MEAS命令，仅用于AT传输模式。
    /// </summary>
    public class DWCS_S5762 : BaseSerialPort
    {
        /// <summary>
        /// 设置电流的方向和类型。
        /// </summary>
        public struct SignedCurrent_t
        {
            public CurrentMode_t mode;//交直流。
            public double data;//电流值，单位：A。

            /// <summary>
            /// </summary>
            /// <param name="currentMode_T">测量电流的类型。</param>
            /// <param name="data">电流的值。</param>
            public SignedCurrent_t(CurrentMode_t currentMode_T, double data)
            {
                mode = currentMode_T;
                this.data = data;
            }

            /// <summary>
            /// Formats data with index decimal places using the "F" format under the current
            /// culture. AC values get a "~" prefix, other non-negative values get "+", and
            /// negatives keep their own "-". For example, AC 1.5 with index 2 gives "~1.50", DC
            /// 0.25 with index 3 gives "+0.250", and DC -0.25 gives "-0.250". Because NaN and DC in
            /// CurrentMode_t both equal 0, a NaN mode is formatted like DC.
            /// </summary>
            public string ToString(int index)
            {
                if (mode == CurrentMode_t.AC)
                    return "~" + data.ToString("F" + index.ToString());
                else
                {
                    // A double.NaN value fails data >= 0, so it is printed with no prefix.
                    if (data >= 0)
                        return "+" + data.ToString("F" + index.ToString());
                    else
                        return data.ToString("F" + index.ToString());
                }
            }
        }

        #region
        /// <summary>
        /// Copy of the last complete text reply, up to and including its newline and with NUL
        /// characters removed. ATSerialPort_DataRecieved writes it; the Modbus and I2C parsers
        /// leave it unchanged.
        /// </summary>
        private string _Recieved = "";//当前模块的输出值
        public string Recieved
        {
            get { return _Recieved; }
        }

        private string _COM = "";//保存当端口名
        public string COM
        {
            get { return _COM; }
        }

        /// <summary>
        /// First line of the reply to DWCS+M. SignalTest stores it only when the reply contained
        /// the expected text.
        /// </summary>
        private string _prototype = "";
        public string Prototype
        {
            get { return _prototype; }
        }

        /// <summary>
        /// Target device address used by every overload that takes no address argument.
        /// OperationModeChange resets it to 1 for ModbusRTU and to 0x53 for I2C, and successful
        /// address changes overwrite it.
        /// </summary>
        private byte _slaveaddr = 0X01;
        public byte SlaveAddress
        {
            get { return _slaveaddr; }
            set { _slaveaddr = value; }
        }

        /// <summary>
        /// Set only through OperationModeChange. OpenPort, MeasureCurrent, Reset and
        /// SetSlaveAddress branch on it.
        /// </summary>
        private OperationMode_t _operationMode;
        public OperationMode_t OperationMode
        {
            get { return _operationMode; }
        }

        /// <summary>
        /// Shared by all wait loops. ATReadBuff waits twice this long, and the I2C_Write and
        /// I2C_Read overloads take their own value through a parameter with the same name.
        /// </summary>
        public int CommandWaitTime = 1000;//命令等待响应超时时间值，单位：ms。
        #endregion

        #region 电流测量和取值

        #region
        /// <summary>
        /// NaN and DC share the value 0, so they compare equal. ATCurrentMode therefore sends the
        /// DC command for NaN, and a reading tagged NaN by ATMeasureCurrent cannot be told apart
        /// from DC.
        /// </summary>
        public enum CurrentMode_t
        {
            NaN = 0,
            DC = 0,
            AC = 1,
            ACDC = 2
        }
        public CurrentMode_t CurrentMode
        {
            get { return CurrentMode_t.NaN; }
            set { }
        }

        #endregion

        #region with ModbusRTU
        /// <summary>
        /// Holds the first two bytes of the last Modbus frame sent, the slave address and the
        /// function code, as returned by ModbusWrite. Modbus_DataRecieved matches the start of each
        /// reply against them.
        /// </summary>
        private byte[] crcbox = new byte[2];
        /// <summary>
        /// Writes NewAddr to holding register 0x0010 of the device at Addr with function 0x06. Like
        /// every Modbus method here, it waits for Modbus_DataRecieved to accept a CRC-checked reply
        /// whose first two bytes match the request, then clears DataBuffer. On a normal reply it
        /// stores NewAddr as the slave address even when Addr was not the current SlaveAddress. An
        /// exception reply or a timeout gives false.
        /// </summary>
        public bool ModbusWriteSlaveAddress(byte Addr, byte NewAddr)
        {
            DateTime dt;
            byte[] sbyte_modbus = new byte[] { Addr, 0X06, 0X00, 0X10, 0X00, NewAddr };
            crcbox = ModbusWrite(sbyte_modbus);//释放命令
            dt = DateTime.Now;
            // The loop does not sleep; it only polls RxIf until a receive handler raises it or the
            // time runs out.
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    DataBuffer.Clear();
                    // FCode is Error when the reply carried the function code with its high bit
                    // set (0x86 for this request), which the parser routes through state 80.
                    if (FCode == FunctionCode.Error)
                    {
                        return false;
                    }
                    else
                    {
                        _slaveaddr = NewAddr;
                        return true;
                    }
                }
            }
            // Reached when no accepted reply arrived within CommandWaitTime; the queue is emptied
            // so payload bytes collected so far are not read by the next command.
            RxIf = false;
            DataBuffer.Clear();
            return false;
        }

        /// <summary>
        /// Targets the current SlaveAddress and, on success, stores NewAddr as SlaveAddress again.
        /// </summary>
        public bool ModbusWriteSlaveAddress(byte NewAddr)
        {
            if (this.ModbusWriteSlaveAddress(SlaveAddress, NewAddr))
            {
                SlaveAddress = NewAddr;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Writes mode (0 DC, 1 AC) to register 0x0020.
        /// </summary>
        public bool ModbusCurrentMode(byte Addr, CurrentMode_t mode)
        {
            DateTime dt;
            // (byte)mode puts the enum value in the low data byte: DC and NaN send 0, AC sends 1
            // and ACDC sends 2.
            byte[] sbyte_modbus = new byte[] { Addr, 0X06, 0X00, 0X20, 0x00, (byte)mode };
            crcbox = ModbusWrite(sbyte_modbus);//释放命令
            dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    DataBuffer.Clear();
                    if (FCode == FunctionCode.Error)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            return false;
        }
        public bool ModbusCurrentMode(CurrentMode_t mode)
        {
            return ModbusCurrentMode(SlaveAddress, mode);
        }
        /// <summary>
        /// Writes the value 0x0002 to holding register 0x0001. Returns true on a normal echo reply,
        /// and false on an exception reply or a timeout.
        /// </summary>
        public bool ModbusSetMeasureState(byte Addr)
        {
            DateTime dt;
            byte[] sbyte_modbus = new byte[] { Addr, 0X06, 0X00, 0X01, 0x00, 0x02 };
            crcbox = ModbusWrite(sbyte_modbus);//释放命令
            dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    DataBuffer.Clear();
                    if (FCode == FunctionCode.Error)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            return false;
        }
        public bool ModbusSetMeasureState()
        {
            return ModbusSetMeasureState(SlaveAddress);
        }

        /// <summary>
        /// Reads one holding register at 0x0001 with function 0x03. uint.MaxValue marks an
        /// exception reply or a timeout, a value no 16-bit register can produce.
        /// </summary>
        public uint ModbusReadMeasureState(byte Addr)
        {
            DateTime dt;
            byte[] sbyte_modbus = new byte[] { Addr, 0X03, 0X00, 0X01, 0X00, 0X01 };
            crcbox = ModbusWrite(sbyte_modbus);//释放命令
            dt = DateTime.Now;
            byte[] bs;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    // DataBuffer is copied before it is cleared because the queue is shared with
                    // the receive parser.
                    bs = DataBuffer.ToArray();
                    DataBuffer.Clear();
                    if (FCode == FunctionCode.Error)
                    {
                        return uint.MaxValue;
                    }
                    else
                    {
                        // Combines the two payload bytes big-endian: bs = {0x01, 0x02} gives
                        // 0x0102 = 258.
                        return ((uint)bs[0] << 8) + bs[1];
                    }
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            return uint.MaxValue;
        }
        public uint ModbusReadMeasureState()
        {
            return ModbusReadMeasureState(SlaveAddress);
        }

        /// <summary>
        /// Reads two registers from 0x0002 with function 0x03 and turns the four payload bytes into
        /// a big-endian signed 32-bit count scaled by 0.001 through ByteArrayToDouble. Payload 00
        /// 00 03 E8 is 1000, giving 1.0; FF FF FC 18 is -1000, giving -1.0. double.NaN marks an
        /// exception reply, a timeout, or a payload length that ByteArrayToDouble does not handle.
        /// </summary>
        public double ModbusMeasureCurrent(byte Addr)
        {
            DateTime dt;
            byte[] sbyte_modbus = new byte[] { Addr, 0X03, 0X00, 0X02, 0X00, 0X02 };
            crcbox = ModbusWrite(sbyte_modbus);//释放命令
            dt = DateTime.Now;
            byte[] bs;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    bs = DataBuffer.ToArray();
                    DataBuffer.Clear();
                    if (FCode == FunctionCode.Error)
                    {
                        return double.NaN;
                    }
                    else
                    {
                        return ByteArrayToDouble(bs, 0.001);
                    }
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            return double.NaN;
        }
        public double ModbusMeasureCurrent()
        {
            return ModbusMeasureCurrent(SlaveAddress);
        }

        /// <summary>
        /// Reads two registers from 0x0004 and scales the big-endian 32-bit value by 0.1, so
        /// payload 00 00 00 FA (250) gives 25.0. The value is computed before FCode is checked, and
        /// it is discarded for an exception reply.
        /// </summary>
        public double ModbusMeasureTemp(byte Addr)
        {
            DateTime dt;
            byte[] sbyte_modbus = new byte[] { Addr, 0X03, 0X00, 0X04, 0X00, 0X02 };
            crcbox = ModbusWrite(sbyte_modbus);//释放命令
            dt = DateTime.Now;
            byte[] bs;
            double value;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    bs = DataBuffer.ToArray();
                    DataBuffer.Clear();
                    value = ByteArrayToDouble(bs, 0.1);
                    if (FCode == FunctionCode.Error)
                    {
                        return double.NaN;
                    }
                    else
                    {
                        return value;
                    }
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            return double.NaN;
        }
        public double ModbusMeasureTemp()
        {
            return ModbusMeasureTemp(SlaveAddress);
        }

        /// <summary>
        /// Writes 0x0100 to holding register 0x0000 with function 0x06. Returns true on a normal
        /// reply.
        /// </summary>
        public bool ModbusReset(byte Addr)
        {
            DateTime dt;
            byte[] sbyte_modbus = new byte[] { Addr, 0X06, 0X00, 0X00, 0x01, 0X00 };
            crcbox = ModbusWrite(sbyte_modbus);//释放命令
            dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    DataBuffer.Clear();
                    if (FCode == FunctionCode.Error)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            return false;
        }
        public bool ModbusReset()
        {
            return ModbusReset(SlaveAddress);
        }
        #endregion

        #region with I2C
        #endregion

        #region with DWCS
        #endregion

        #region with AT
        #endregion
        #endregion

        #region Public
        #endregion

        #region 构造函数

        /// <summary>
        /// Calls OperationModeChange so the baud rate and receive handler are in place before
        /// OpenPort is used.
        /// </summary>
        public DWCS_S5762(OperationMode_t mode)
        {
            OperationModeChange(mode);
        }
        #endregion

        #region 收发函数模块

        /// <summary>
        /// OperationModeChange and OpenPort treat DWCS, Continuous and AT as text modes. NaN falls
        /// to their default branches.
        /// </summary>
        public enum OperationMode_t
        {
            NaN,
            DWCS,
            Continuous,
            AT,
            ModbusRTU,
            I2C
        }

        /// <summary>
        /// Records the mode and calls the base class ClearEvents. It then sets BaudRate and
        /// attaches the handler for the mode: 9600 baud with the text handler for Continuous and
        /// AT, 250000 with the text handler for DWCS, 9600 with the Modbus parser for ModbusRTU,
        /// and 150000 with the I2C parser for I2C.
        /// </summary>
        public void OperationModeChange(OperationMode_t mode)
        {
            _operationMode = mode;

            ClearEvents();

            switch (mode)
            {
                case OperationMode_t.Continuous:
                case OperationMode_t.AT:
                    BaudRate = 9600;
                    DataRecieved += ATSerialPort_DataRecieved;
                    break;
                case OperationMode_t.DWCS:
                    BaudRate = 250000;
                    DataRecieved += ATSerialPort_DataRecieved;
                    break;
                case OperationMode_t.ModbusRTU:
                    BaudRate = 9600;
                    // Every switch into ModbusRTU resets the target address to 1, replacing any
                    // earlier SlaveAddress.
                    _slaveaddr = 1;
                    // The parser watchdog is wired once, for ModbusRTU and I2C.
                    timer.Tick -= Timer_Tick;
                    timer.Tick += Timer_Tick; ;
                    // With a 1 ms interval, Timer_Tick resets the parser on its fifth tick, so a
                    // frame that stalls partway through is abandoned.
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 1);
                    DataRecieved += Modbus_DataRecieved;
                    break;
                case OperationMode_t.I2C:
                    BaudRate = 150000;
                    // I2C mode uses 0x53 as the default target address.
                    _slaveaddr = 0X53;
                    timer.Tick -= Timer_Tick;
                    timer.Tick += Timer_Tick;
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 1);
                    DataRecieved += I2C_DataRecieved;
                    break;
                default:
                    // NaN and any other value fall back to the text handler at whatever BaudRate
                    // the port already has.
                    DataRecieved += ATSerialPort_DataRecieved;
                    break;
            }
        }

        /// <summary>
        /// Opens the port only when it is not already open, and an already open port returns false
        /// rather than true. Every named mode calls Initial(Com) and returns its result, NaN
        /// returns false, and any exception is turned into false.
        /// </summary>
        public virtual Boolean OpenPort(string Com)
        {
            try
            {
                if (IsOpen == false)
                {
                    switch (OperationMode)
                    {
                        case OperationMode_t.DWCS:
                        case OperationMode_t.Continuous:
                        case OperationMode_t.AT:
                            if (Initial(Com) == true)
                            {
                                return true;
                            }
                            else
                                return false;
                        case OperationMode_t.ModbusRTU:
                            if (Initial(Com) == true)
                            {
                                return true;
                            }
                            else
                                return false;

                        case OperationMode_t.I2C:
                            if (Initial(Com) == true)
                            {
                                return true;
                            }
                            else
                                return false;
                        default:
                            return false;

                    }
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Raised by a receive handler when a complete, accepted reply is ready, and cleared by the
        /// waiting command method. It is the only hand-off between the two sides.
        /// </summary>
        protected bool RxIf = false;
        /// <summary>
        /// Collects text chunks until a newline arrives.
        /// </summary>
        protected string Buffer = "";
        /// <summary>
        /// Last complete text reply. The command methods parse its first line, and several of them
        /// empty it afterwards.
        /// </summary>
        protected string str = "";
        /// <summary>
        /// Text receive handler. It collects chunks until a '\n' has arrived, then hands the whole
        /// text to str and Recieved and sets RxIf. Lines that arrive in one chunk are handed over together, and
        /// callers use only the text before the first '\r'.
        /// </summary>
        protected virtual void ATSerialPort_DataRecieved(Object sender, EventArgs e)
        {
            // Chunks are appended because one reply may come in over several receive events.
            Buffer += ReadExisting;
            if (Buffer.Contains('\n'))
            {
                // NUL characters are removed from the whole text so they do not break the numeric
                // parsing done by the callers.
                if (Buffer.Contains('\0'))
                {
                    Buffer = Buffer.Replace("\0", "");
                }
                RxIf = true;
                // Any earlier str is overwritten, even if no command read it.
                str = Buffer;
                _Recieved = Buffer;
                Buffer = "";
            }
        }
        #endregion

        #region Global Function

        #region AT
        /// <summary>
        /// 发送获取电流的值。
        /// </summary>
        /// <returns>获取的电流值。</returns>
        public SignedCurrent_t ATMeasureCurrent()
        {
            Write("AT+MEAS\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        if (str.Contains('~'))
                        {
                            str = str.Replace('~', ' ');
                            return new SignedCurrent_t(CurrentMode_t.AC, Convert.ToDouble(str.Split('\r')[0]));
                        }
                        else
                        {
                            return new SignedCurrent_t(CurrentMode_t.NaN, Convert.ToDouble(str.Split('\r')[0]));
                        }
                    }
                    catch (Exception ex)
                    {
                        return new SignedCurrent_t(CurrentMode_t.NaN, double.NaN);
                    }
                }
            }
            RxIf = false;
            return new SignedCurrent_t(CurrentMode_t.NaN, double.NaN);
        }

        /// <summary>
        /// Sends AT+TEMP and parses the first reply line as a number. A parse failure or a timeout
        /// gives double.NaN.
        /// </summary>
        public double ATReadTemp()
        {
            Write("AT+TEMP\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        return Convert.ToDouble(str.Split('\r')[0]);
                    }
                    catch (Exception ex)
                    {
                        return double.NaN;
                    }
                }
            }
            RxIf = false;
            return double.NaN;
        }
        /// <summary>
        /// Same pattern as ATReadTemp, for the AT+VDD command.
        /// </summary>
        public double ATReadVdd()
        {
            Write("AT+VDD\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        return Convert.ToDouble(str.Split('\r')[0]);
                    }
                    catch (Exception ex)
                    {
                        return double.NaN;
                    }
                }
            }
            RxIf = false;
            return double.NaN;
        }
        /// <summary>
        /// Sends AT+BUF and allows twice CommandWaitTime for the reply. The first line is split on
        /// commas and each item is parsed on its own, with NaN in place of any item that does not
        /// parse, so positions are kept: "1.5,x,2" gives {1.5, NaN, 2}. A timeout gives an empty
        /// array.
        /// </summary>
        public double[] ATReadBuff()
        {
            Write("AT+BUF\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime * 2)
            {
                if (RxIf)
                {
                    RxIf = false;
                    double value;
                    LinkedList<double> ll = new LinkedList<double>();
                    foreach (string item in str.Split('\r')[0].Split(','))
                    {
                        try
                        {
                            value = Convert.ToDouble(item);
                            ll.AddLast(value);
                        }
                        catch (Exception ex)
                        {
                            ll.AddLast(double.NaN);
                        }
                    }
                    str = "";
                    return ll.ToArray();
                }
            }
            RxIf = false;
            return new double[0];
        }
        /// <summary>
        /// Sends AT+RST and returns true only when the reply contains "OK". str is cleared on
        /// success and on timeout, but left as it is after any other reply.
        /// </summary>
        public bool ATReset()
        {
            Write("AT+RST\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        if (str.Contains("OK"))
                        {
                            str = "";
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
            }
            RxIf = false;
            str = "";
            return false;
        }
        /// <summary>
        /// Only DC (and NaN, which shares its value) and AC send a command. ACDC returns false at
        /// once without writing anything.
        /// </summary>
        public bool ATCurrentMode(CurrentMode_t mode)
        {
            switch (mode)
            {
                case CurrentMode_t.DC:
                    Write("AT+CURR,0\r\n");
                    break;
                case CurrentMode_t.AC:
                    Write("AT+CURR,1\r\n");
                    break;
                default:
                    return false;

            }

            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        if (str.Contains("OK"))
                        {
                            str = "";
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
            }
            RxIf = false;
            str = "";
            return false;
        }

        /// <summary>
        /// Accepts indexes 0 through 5 and sends "AT+BR," followed by the index. The local BaudRate
        /// property is not changed by this call.
        /// </summary>
        public bool ATBaudRate(byte index)
        {
            if (index > 5 || index < 0)
                return false;
            DateTime dt;
            string command = "AT+BR," + index.ToString() + "\r\n";
            Write(command);
            dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        if (str.Contains("OK"))
                        {
                            str = "";
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
            }
            RxIf = false;
            str = "";
            return false;
        }

        #endregion

        #region DWCS
        /// <summary>
        /// 信号检测
        /// </summary>
        /// <param name="Verify">验证字符串</param>
        /// <returns></returns>
        public virtual bool SignalTest(string Verify)
        {
            // Sends DWCS+M and succeeds when the reply contains Verify; an empty Verify matches
            // any reply. On success the first reply line becomes Prototype.
            Write("DWCS+M\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    if (str.Contains(Verify))
                    {
                        string[] temp = str.Split('\r');
                        _prototype = temp[0];
                        return true;
                    }
                    else
                        return false;
                }
            }
            RxIf = false;
            return false;
        }
        /// <summary>
        /// The bank, channel and addr bytes are written as decimal text joined with no separator
        /// and followed by ",6", so bank 1, channel 2, addr 3 sends "DWCS+ER,123,6". The first
        /// reply line is parsed as a number, giving NaN on failure or timeout.
        /// </summary>
        public double EER(byte bank, byte channel, byte addr)
        {
            Write("DWCS+ER," + bank.ToString() + channel.ToString() + addr.ToString() + ",6\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        return Convert.ToDouble(str.Split('\r')[0]);
                    }
                    catch (Exception ex)
                    {
                        return double.NaN;
                    }
                }
            }
            RxIf = false;
            return double.NaN;

        }
        /// <summary>
        /// data is narrowed to float, and its four bytes, in the machine's byte order from
        /// BitConverter, are sent as hex without dashes. On a little-endian machine 1.0 becomes
        /// "0000803F", so bank 1, channel 2, addr 3 sends "DWCS+EW,123,0000803F". Returns true only
        /// on a reply containing "OK".
        /// </summary>
        public bool EEW(byte bank, byte channel, byte addr, double data)
        {
            DateTime dt;
            byte[] bs = BitConverter.GetBytes((float)data);
            string command = "DWCS+EW," + bank.ToString() + channel.ToString() + addr.ToString() + "," + BitConverter.ToString(bs).Replace("-", string.Empty) + "\r\n";
            Write(command);
            dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        if (str.Contains("OK"))
                        {
                            str = "";
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
            }
            RxIf = false;
            str = "";
            return false;
        }
        /// <summary>
        /// Sends DWCS+EC with the bank number. Returns true only on a reply containing "OK".
        /// </summary>
        public bool EEC(byte bank)
        {
            DateTime dt;
            string command = "DWCS+EC," + bank.ToString() + "\r\n";
            Write(command);
            dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        if (str.Contains("OK"))
                        {
                            str = "";
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
            }
            RxIf = false;
            str = "";
            return false;
        }
        /// <summary>
        /// Sends DWCS+DR for one bank and parses the first reply line, giving NaN on failure or
        /// timeout.
        /// </summary>
        public double DynamicEER(byte bank)
        {
            Write("DWCS+DR," + bank.ToString() + "\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        return Convert.ToDouble(str.Split('\r')[0]);
                    }
                    catch (Exception ex)
                    {
                        return double.NaN;
                    }
                }
            }
            RxIf = false;
            return double.NaN;
        }
        /// <summary>
        /// Encodes data as EEW does, as the hex of its float bytes, but addresses only a bank. Bank
        /// 2 with 1.0 on a little-endian machine sends "DWCS+DW,2,0000803F".
        /// </summary>
        public bool DynamicEEW(byte bank, double data)
        {
            DateTime dt;
            byte[] bs = BitConverter.GetBytes((float)data);
            string command = "DWCS+DW," + bank.ToString() + "," + BitConverter.ToString(bs).Replace("-", string.Empty) + "\r\n";
            Write(command);
            dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        if (str.Contains("OK"))
                        {
                            str = "";
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
            }
            RxIf = false;
            str = "";
            return false;
        }

        /// <summary>
        /// Sends DWCS+S and parses the first reply line as comma-separated numbers, keeping a NaN
        /// for each item that does not parse, as ATReadBuff does. A timeout gives an empty array.
        /// </summary>
        public double[] DWCS_S()
        {
            Write("DWCS+S\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    double value;
                    LinkedList<double> ll = new LinkedList<double>();
                    foreach (string item in str.Split('\r')[0].Split(','))
                    {
                        try
                        {
                            value = Convert.ToDouble(item);
                            ll.AddLast(value);
                        }
                        catch (Exception ex)
                        {
                            ll.AddLast(double.NaN);
                        }
                    }
                    str = "";
                    return ll.ToArray();
                }
            }
            RxIf = false;
            return new double[0];
        }

        /// <summary>
        /// Unlike DWCS_S, a single item that does not parse discards the whole reply and returns an
        /// empty array. A timeout returns the same empty array.
        /// </summary>
        public double[] DWCS_A()
        {
            Write("DWCS+A\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        LinkedList<double> ll = new LinkedList<double>();
                        foreach (string item in str.Split('\r')[0].Split(','))
                        {
                            ll.AddLast(Convert.ToDouble(item));
                        }
                        str = "";
                        return ll.ToArray();
                    }
                    catch (Exception ex)
                    {
                        return new double[0];
                    }
                }
            }
            RxIf = false;
            return new double[0];

        }

        /// <summary>
        /// Returns the first line of the DWCS+M reply, or an empty string on timeout. Unlike
        /// SignalTest, it neither checks the text nor stores Prototype.
        /// </summary>
        public string DWCS_M()
        {
            Write("DWCS+M\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        string m = str.Split('\r')[0];
                        str = "";
                        return m;
                    }
                    catch (Exception ex)
                    {
                        return string.Empty;
                    }
                }
            }
            RxIf = false;
            return string.Empty;

        }

        /// <summary>
        /// Sends DWCS+R and parses the first reply line, giving NaN on failure or timeout.
        /// </summary>
        public double DWCS_R()
        {
            Write("DWCS+R\r\n");
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    try
                    {
                        string[] temp = str.Split('\r');
                        return Convert.ToDouble(temp[0]);
                    }
                    catch (Exception ex)
                    {
                        return double.NaN;
                    }
                }
            }
            RxIf = false;
            return double.NaN;

        }
        #endregion

        #region 基于Modbus的功能函数
        /// <summary>
        /// Payload bytes of the frame being parsed. Modbus_DataRecieved or I2C_DataRecieved fills
        /// it, the waiting command method drains it, and Timer_Tick also empties it.
        /// </summary>
        private Queue<byte> DataBuffer = new Queue<byte>();
        /// <summary>
        /// Running CRC-16 over the received frame, later compared with the frame's last two bytes.
        /// </summary>
        private uint CrcCal = 0xFFFF;
        /// <summary>
        /// Expected CRC bytes, low byte first, taken from CrcCal once the payload is complete.
        /// </summary>
        private byte[] CrcCalByte = new byte[2];
        /// <summary>
        /// For an exception reply, index 0 holds the function code with its high bit set and index
        /// 1 holds the exception code.
        /// </summary>
        private byte[] ErrCode = new byte[2];

        /// <summary>
        /// Read and Write describe the kind of normal reply being parsed. Error marks an exception
        /// reply, and None a frame not yet classified.
        /// </summary>
        public enum FunctionCode
        {
            Read,
            Write,
            Error,
            None
        }
        /// <summary>
        /// Watchdog for the binary parsers. It is started on the first byte of a frame and stopped
        /// by Timer_Tick.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Counts ticks, and on the fifth one clears DataBuffer, returns the parser to state 0 and
        /// stops itself. timertick is only reset here, so when Start is called again before the
        /// fifth tick, the count carries on from its current value.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            timertick++;
            if (timertick > 4)
            {
                DataBuffer.Clear();
                SlaveCheck = 0;
                timertick = 0;
                timer.Stop();
            }
        }
        /// <summary>
        /// 用于数据接收
        /// </summary>
        private int SlaveCheck = 0;
        /// <summary>
        /// Set by the Modbus parser and read by the Modbus command methods after RxIf is raised.
        /// </summary>
        private FunctionCode FCode = FunctionCode.None;
        /// <summary>
        /// Number of payload bytes still to take in states 3 and 6 of the Modbus parser.
        /// </summary>
        private int registerCount = 0;
        /// <summary>
        /// 超时器
        /// </summary>
        private int timertick = 0;
        /// <summary>
        /// Byte-by-byte state machine for Modbus RTU replies. States 0 and 1 match the slave
        /// address and function code of the last request. State 2 reads the byte count of a read
        /// reply or, when it is 0, the register address high byte of a write echo. States 3 and 6
        /// queue payload bytes, states 4 and 5 compare the CRC low and high bytes, and state 80
        /// takes the exception code. RxIf is raised only when the whole CRC matches.
        /// </summary>
        private void Modbus_DataRecieved(object sender, EventArgs e)
        {
            byte[] data_rx = BytesRecieved;
            for (int i = 0; i < data_rx.Length; i++)
            {
                switch (SlaveCheck)
                {
                    case 0:
                        // Only a byte equal to the request's slave address starts a frame, so
                        // replies from other addresses are skipped. The watchdog starts here.
                        if (data_rx[i] == crcbox[0])
                        {
                            // A new frame discards any payload and error state left by an earlier
                            // one.
                            DataBuffer.Clear();
                            FCode = FunctionCode.None;
                            ErrCode = new byte[2];
                            CrcCal = CRC(0XFFFF, data_rx[i]);
                            SlaveCheck = 1;
                            timer.Start();
                        }
                        break;
                    case 1:
                        if (data_rx[i] == crcbox[1])
                        {
                            CrcCal = CRC(CrcCal, data_rx[i]);
                            SlaveCheck = 2;
                        }
                        else if (data_rx[i] == crcbox[1] + 128)
                        {
                            // The function code plus 128 marks a Modbus exception reply, for
                            // example 0x86 for a 0x06 request. The next byte is the exception
                            // code, handled in state 80.
                            CrcCal = CRC(CrcCal, data_rx[i]);
                            SlaveCheck = 80;
                            ErrCode[0] = data_rx[i];
                            FCode = FunctionCode.Error;
                            break;
                        }
                        else
                        {
                            // An unexpected function code drops the frame, and the parser waits
                            // for the next matching address byte.
                            SlaveCheck = 0;
                        }
                        break;
                    case 2:
                        registerCount = data_rx[i];
                        CrcCal = CRC(CrcCal, data_rx[i]);
                        // Every write request here uses a register address from 0x0000 to 0x0020,
                        // whose high byte is 0, so a 0 in this position is taken as a write echo.
                        // That byte is queued and three more follow (the register low byte and two
                        // value bytes), leaving four bytes in DataBuffer. Any nonzero byte is the
                        // byte count of a read reply.
                        if (registerCount == 0)
                        {
                            DataBuffer.Enqueue(data_rx[i]);
                            SlaveCheck = 6;
                            registerCount = 3;
                            FCode = FunctionCode.Write;
                        }
                        else
                        {
                            SlaveCheck = 3;
                            FCode = FunctionCode.Read;
                        }
                        break;
                    case 3:
                        // With registerCount at 1 this is the last payload byte, so the expected
                        // CRC is fixed now. For example, a byte count of 4 queues four bytes and
                        // then moves to state 4.
                        if (registerCount == 1)
                        {
                            CrcCal = CRC(CrcCal, data_rx[i]);
                            DataBuffer.Enqueue(data_rx[i]);
                            CrcCalByte = BitConverter.GetBytes(CrcCal);
                            SlaveCheck = 4;
                        }
                        else
                        {
                            CrcCal = CRC(CrcCal, data_rx[i]);
                            DataBuffer.Enqueue(data_rx[i]);
                            registerCount--;
                        }
                        break;
                    case 4:
                        // CRC bytes arrive low byte first, which matches BitConverter.GetBytes on
                        // a little-endian machine and the order in which ModbusWrite sends them.
                        if (data_rx[i] == CrcCalByte[0])
                        {
                            SlaveCheck = 5;
                        }
                        else
                        {
                            SlaveCheck = 0;
                        }
                        break;
                    case 5:
                        if (data_rx[i] == CrcCalByte[1])
                        {
                            RxIf = true;
                        }
                        // The parser returns to state 0 whether or not the CRC matched. A mismatch
                        // leaves RxIf unset, so the caller times out.
                        SlaveCheck = 0;
                        break;
                    case 6:
                        // Works like state 3 but for write echoes; registerCount was set to 3 in
                        // state 2.
                        if (registerCount == 1)
                        {
                            CrcCal = CRC(CrcCal, data_rx[i]);
                            DataBuffer.Enqueue(data_rx[i]);
                            CrcCalByte = BitConverter.GetBytes(CrcCal);
                            SlaveCheck = 4;
                        }
                        else
                        {
                            CrcCal = CRC(CrcCal, data_rx[i]);
                            DataBuffer.Enqueue(data_rx[i]);
                            registerCount--;
                        }
                        break;
                    // Takes the single exception code byte and then expects the CRC. DataBuffer
                    // stays empty for exception replies.
                    case 80:
                        CrcCal = CRC(CrcCal, data_rx[i]);
                        ErrCode[1] = data_rx[i];
                        CrcCalByte = BitConverter.GetBytes(CrcCal);
                        SlaveCheck = 4;
                        break;
                }
            }
        }
        /// <summary>
        /// 浮点数转数据
        /// </summary>
        /// <param name="data">数据缓冲区</param>
        /// <param name="ratio">倍数</param>
        /// <returns>浮点数</returns>
        public double ByteArrayToDouble(byte[] data, double ratio)
        {
            // Reads data as a big-endian number chosen by its length and multiplies it by ratio: 1
            // byte is unsigned, 2 bytes an Int16, 4 bytes an Int32 and 8 bytes a double. Any other
            // length, including empty, gives NaN. databuff is the same array as data, so the
            // reversal leaves the caller's array reversed. Example: {0x03, 0xE8} reverses to E8
            // 03, which ToInt16 reads as 1000 on a little-endian machine; with ratio 0.001 that
            // gives 1.0.
            byte[] databuff;
            databuff = data;
            if (databuff.Length == 0)
            {
                return double.NaN;
            }
            else if (databuff.Length == 1)
            {
                // A single byte is read as unsigned, so 0xFF gives 255 × ratio, while the longer
                // forms are signed.
                return databuff[0] * ratio;
            }
            else if (databuff.Length == 2)
            {
                Array.Reverse(databuff);
                return BitConverter.ToInt16(databuff, 0) * ratio;
            }
            else if (databuff.Length == 4)
            {
                Array.Reverse(databuff);
                return BitConverter.ToInt32(databuff, 0) * ratio;
            }
            else if (databuff.Length == 8)
            {
                Array.Reverse(databuff);
                return BitConverter.ToDouble(databuff, 0) * ratio;
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// 准备发送
        /// </summary>
        /// <param name="bs">发送缓冲区</param>
        /// <returns>计算CRC</returns>
        public byte[] ModbusWrite(byte[] bs)
        {
            // Appends the CRC-16 of bs, low byte first, writes the whole frame and returns its
            // first two bytes, which become crcbox for matching the reply. The request {01, 03,
            // 00, 02, 00, 02} goes out as eight bytes.
            LinkedList<byte> ll = new LinkedList<byte>();
            uint a_temp_crc = 0XFFFF;
            foreach (var item in bs)
            {
                a_temp_crc = CRC(a_temp_crc, item);
                ll.AddLast(item);
            }
            // BitConverter gives four bytes for the uint, but only the low two carry the CRC,
            // since the value never exceeds 0xFFFF.
            byte[] tmp = BitConverter.GetBytes(a_temp_crc);
            ll.AddLast(tmp[0]);
            ll.AddLast(tmp[1]);
            Write(ll.ToArray());
            return new byte[2] { ll.ElementAt(0), ll.ElementAt(1) };
        }

        /// <summary>
        /// 计算CRC
        /// </summary>
        /// <param name="a_temp_crc">CRC寄存器</param>
        /// <param name="Buff">数据</param>
        /// <returns>计算CRC</returns>
        private uint CRC(uint a_temp_crc, byte Buff)
        {
            //调用计算CRC16校验的码，计算发数据的CRC16数据
            a_temp_crc ^= Buff;
            // One Modbus CRC-16 step: the byte is XORed into the low end, followed by eight right
            // shifts, XORing 0xA001 whenever a 1 bit is shifted out. Starting from 0xFFFF and
            // feeding every frame byte in order gives the frame's CRC.
            for (byte i = 0; i < 8; i++)
            {
                if (((a_temp_crc & 0x01) == 0x01))
                {
                    a_temp_crc >>= 0x01;
                    a_temp_crc ^= 0xA001;
                }
                else
                    a_temp_crc >>= 0x01;
            }
            return a_temp_crc;
        }
        #endregion

        #region 基于I2C的功能函数
        /// <summary>
        /// Record of the last I2C request. I2C_DataRecieved uses it to check the echoed header and,
        /// for writes, the echoed data bytes.
        /// </summary>
        private struct I2C_Master_T
        {
            public byte addr;
            public byte func;
            public byte startIndex;
            public byte dataCount;
            public LinkedList<byte> data;
            public uint crc;

            /// <summary>
            /// Copies only the first dataCount bytes of data, so data must hold at least that many.
            /// </summary>
            public I2C_Master_T(byte func, byte addr, byte startIndex, byte dataCount, byte[] data, uint crc)
            {
                this.addr = addr;
                this.func = func;
                this.startIndex = startIndex;
                this.dataCount = dataCount;
                this.data = new LinkedList<byte>();
                for (int i = 0; i < dataCount; i++)
                {
                    this.data.AddLast(data[i]);
                }
                this.crc = crc;
            }
            /// <summary>
            /// Read form with an empty data list. The parser collects the reply bytes into
            /// DataBuffer instead.
            /// </summary>
            public I2C_Master_T(byte func, byte addr, byte startIndex, byte dataCount, uint crc)
            {
                this.addr = addr;
                this.func = func;
                this.startIndex = startIndex;
                this.dataCount = dataCount;
                this.data = new LinkedList<byte>();
                this.crc = crc;
            }
        }

        /// <summary>
        /// Number of payload bytes seen so far in states 5 and 6.
        /// </summary>
        private int i2creadI = 0;
        /// <summary>
        /// CRC bytes expected from the device, computed at state 8.
        /// </summary>
        private byte[] i2cCalByte;
        private I2C_Master_T i2C_Masterbox;
        /// <summary>
        /// State machine for I2C-mode replies. A 0x01 start byte is followed by the function,
        /// address, start index and count, which must all equal the last request, then the payload
        /// and the CRC low and high bytes. For function 0x03 the payload is queued in DataBuffer.
        /// For 0x06 and 0x01 each byte must equal the byte that was written. RxIf is raised only
        /// after both CRC bytes match the CRC computed over everything received.
        /// </summary>
        private void I2C_DataRecieved(object sender, EventArgs e)
        {
            byte[] bytes = BytesRecieved;
            foreach (var item in bytes)
            {
                switch (SlaveCheck)
                {
                    case 0:
                        // The start byte is 0x01, the same first byte that I2C_write and I2C_read
                        // send.
                        if (item == 1)
                        {
                            SlaveCheck = 1;
                            CrcCal = CRC(0XFFFF, item);
                            timer.Start();
                        }
                        else
                        {
                            SlaveCheck = 0;
                        }
                        break;
                    case 1:
                        if (item == i2C_Masterbox.func)
                        {
                            SlaveCheck = 2;
                            CrcCal = CRC(CrcCal, item);
                        }
                        else
                        {
                            SlaveCheck = 0;
                        }
                        break;
                    case 2:
                        if (item == i2C_Masterbox.addr)
                        {
                            SlaveCheck = 3;
                            CrcCal = CRC(CrcCal, item);
                        }
                        else
                        {
                            SlaveCheck = 0;
                        }
                        break;
                    case 3:
                        if (item == i2C_Masterbox.startIndex)
                        {
                            SlaveCheck = 4;
                            CrcCal = CRC(CrcCal, item);
                        }
                        else
                        {
                            SlaveCheck = 0;
                        }
                        break;
                    case 4:
                        if (item == i2C_Masterbox.dataCount)
                        {
                            i2creadI = 0;
                            // Function 0x03 is a read. Function 0x06, and the 0x01 form used for
                            // address 0, are writes that are echoed back. Any other function drops
                            // the frame.
                            if (i2C_Masterbox.func == 0x03)
                            {
                                SlaveCheck = 5;
                            }
                            else if (i2C_Masterbox.func == 0x06 || i2C_Masterbox.func == 0x01)
                            {
                                SlaveCheck = 6;
                            }
                            else
                                SlaveCheck = 0;
                            CrcCal = CRC(CrcCal, item);
                        }
                        else
                        {
                            SlaveCheck = 0;
                        }
                        break;
                    case 5:
                        // Bytes are queued only up to dataCount. Once the count is reached, the
                        // next byte is treated as the CRC low byte.
                        if (i2creadI < i2C_Masterbox.dataCount)
                        {
                            CrcCal = CRC(CrcCal, item);
                            DataBuffer.Enqueue(item);
                        }
                        i2creadI++;
                        if (i2creadI >= i2C_Masterbox.dataCount)
                        {
                            SlaveCheck = 8;
                        }
                        break;
                    case 6:
                        if (i2creadI < i2C_Masterbox.dataCount)
                        {
                            // A data byte that differs from what was sent returns the parser to
                            // state 0. The break leaves only the switch, so the loop goes on with
                            // the next byte.
                            if (i2C_Masterbox.data.ElementAt(i2creadI) != item)
                            {
                                SlaveCheck = 0;
                                break;
                            }
                            CrcCal = CRC(CrcCal, item);
                        }
                        i2creadI++;
                        if (i2creadI >= i2C_Masterbox.dataCount)
                        {
                            SlaveCheck = 8;
                        }
                        break;
                    case 8:
                        // Computed at the first CRC byte, after every header and payload byte has
                        // been folded in.
                        i2cCalByte = System.BitConverter.GetBytes(CrcCal);
                        if (i2cCalByte[0] == item)
                        {
                            SlaveCheck = 9;
                        }
                        else
                        {
                            SlaveCheck = 0;
                        }
                        break;
                    case 9:
                        if (i2cCalByte[1] == item)
                        {
                            RxIf = true;
                        }
                        SlaveCheck = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds and sends a write frame: 0x01, function, address, start index, count, the data
        /// bytes, then the CRC low and high bytes. The same header is stored in i2C_Masterbox first
        /// for the parser. Address 0 sends function 0x01 with address byte 0x04 instead of function
        /// 0x06 with the given address. Example: addr 0x53, start 2, count 1, data {0x01} sends 01
        /// 06 53 02 01 01 followed by the CRC.
        /// </summary>
        private void I2C_write(byte addr, byte startIndex, byte dataCount, byte[] data)
        {
            uint crc = 0XFFFF;
            if (addr == 0)
            {
                crc = CRC(crc, 0x01);
                crc = CRC(crc, 0x01);
                crc = CRC(crc, 0x04);
                crc = CRC(crc, startIndex);
                crc = CRC(crc, dataCount);
                for (int i = 0; i < dataCount; i++)
                {
                    crc = CRC(crc, data[i]);
                }
                // The record is stored before Write, so the parser already knows what to expect
                // when the first reply byte arrives.
                i2C_Masterbox = new I2C_Master_T(0x01, 0x04, startIndex, dataCount, data, crc);
                LinkedList<byte> ll = new LinkedList<byte>();
                ll.AddLast(0x01);
                ll.AddLast(0x01);
                ll.AddLast(0x04);
                ll.AddLast(startIndex);
                ll.AddLast(dataCount);
                for (int i = 0; i < dataCount; i++)
                {
                    ll.AddLast(data[i]);
                }
                byte[] bs = BitConverter.GetBytes(crc);
                ll.AddLast(bs[0]);
                ll.AddLast(bs[1]);
                Write(ll.ToArray());
            }
            else
            {
                crc = CRC(crc, 0x01);
                crc = CRC(crc, 0x06);
                crc = CRC(crc, addr);
                crc = CRC(crc, startIndex);
                crc = CRC(crc, dataCount);
                for (int i = 0; i < dataCount; i++)
                {
                    crc = CRC(crc, data[i]);
                }
                i2C_Masterbox = new I2C_Master_T(0x06, addr, startIndex, dataCount, data, crc);
                LinkedList<byte> ll = new LinkedList<byte>();
                ll.AddLast(0x01);
                ll.AddLast(0x06);
                ll.AddLast(addr);
                ll.AddLast(startIndex);
                ll.AddLast(dataCount);
                for (int i = 0; i < dataCount; i++)
                {
                    ll.AddLast(data[i]);
                }
                byte[] bs = BitConverter.GetBytes(crc);
                ll.AddLast(bs[0]);
                ll.AddLast(bs[1]);
                Write(ll.ToArray());
            }
        }
        /// <summary>
        /// Sends 01 03, then addr, start and count, then the CRC, and records the request. For
        /// address 0 nothing is sent, so the caller's wait loop runs until its timeout.
        /// </summary>
        private void I2C_read(byte addr, byte startIndex, byte dataCount)
        {
            uint crc = 0XFFFF;
            if (addr == 0)
            {
                return;
            }
            else
            {
                crc = CRC(crc, 0x01);
                crc = CRC(crc, 0x03);
                crc = CRC(crc, addr);
                crc = CRC(crc, startIndex);
                crc = CRC(crc, dataCount);
                i2C_Masterbox = new I2C_Master_T(0x03, addr, startIndex, dataCount, crc);
                LinkedList<byte> ll = new LinkedList<byte>();
                ll.AddLast(0x01);
                ll.AddLast(0x03);
                ll.AddLast(addr);
                ll.AddLast(startIndex);
                ll.AddLast(dataCount);
                byte[] bs = BitConverter.GetBytes(crc);
                ll.AddLast(bs[0]);
                ll.AddLast(bs[1]);
                Write(ll.ToArray());
            }
        }

        /// <summary>
        /// The CommandWaitTime parameter hides the field of the same name. Any accepted reply
        /// counts as success. DataBuffer is emptied, and Thread.Delay.Delaym(5) is called, on both
        /// outcomes before returning.
        /// </summary>
        public bool I2C_Write(byte addr, byte startIndex, byte dataCount, byte[] data, int CommandWaitTime)
        {
            I2C_write(addr, startIndex, dataCount, data);
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    DataBuffer.Clear();
                    Thread.Delay.Delaym(5);
                    return true;
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            Thread.Delay.Delaym(5);
            return false;
        }
        public bool I2C_Write(byte addr, byte startIndex, byte dataCount, byte[] data)
        {
            return I2C_Write(addr, startIndex, dataCount, data, CommandWaitTime);
        }
        /// <summary>
        /// Returns the payload of a CRC-checked read reply. On timeout, or when the payload is
        /// empty, it returns the one-byte array {0}, which a caller cannot tell apart from a real
        /// single zero byte.
        /// </summary>
        public byte[] I2C_Read(byte addr, byte startIndex, byte dataCount, int CommandWaitTime)
        {
            I2C_read(addr, startIndex, dataCount);
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    byte[] bs = DataBuffer.ToArray();
                    DataBuffer.Clear();
                    if (bs.Count() > 0)
                    {
                        return bs;
                    }
                    else
                        return new byte[1] { 0 };
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            return new byte[1] { 0 };
        }
        /// <summary>
        /// Returns the byte[] from the overload above as an object, using the CommandWaitTime
        /// field.
        /// </summary>
        public object I2C_Read(byte addr, byte startIndex, byte dataCount)
        {
            return I2C_Read(addr, startIndex, dataCount, CommandWaitTime);
        }

        /// <summary>
        /// Writes 1 when en is true, or 0 otherwise, to register 0 of the device at addr. Returns
        /// true when the echo is accepted.
        /// </summary>
        public bool I2C_WriteAutoMode(byte addr, bool en)
        {
            if (en)
            {
                I2C_write(addr, 0, 1, new byte[] { 0x01 });
            }
            else
                I2C_write(addr, 0, 1, new byte[] { 0x00 });
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    DataBuffer.Clear();
                    Thread.Delay.Delaym(5);
                    return true;
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            Thread.Delay.Delaym(5);
            return false;
        }
        /// <summary>
        /// Reads register 0 and returns bit 1 of it: 0x03 gives (0x03 &amp; 0x02) &gt;&gt; 1 = 1,
        /// which is true, and 0x01 gives false. A timeout gives false.
        /// </summary>
        public bool I2C_ReadAutoMode(byte addr)
        {
            I2C_read(addr, 0, 1);
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    byte[] bs = DataBuffer.ToArray();
                    DataBuffer.Clear();
                    Thread.Delay.Delaym(5);
                    // The read asked for one byte, so bs[0] is that byte.
                    if (((bs[0] & 0X02) >> 1) == 1)
                    {
                        return true;
                    }
                    else
                        return false;

                }
            }
            RxIf = false;
            DataBuffer.Clear();
            Thread.Delay.Delaym(5);
            return false;
        }
        /// <summary>
        /// Writes 0x02 to register 3. Returns true when the echo is accepted.
        /// </summary>
        public bool I2C_WriteState(byte addr)
        {
            I2C_write(addr, 3, 1, new byte[] { 0x02 });
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    DataBuffer.Clear();
                    Thread.Delay.Delaym(5);
                    return true;
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            Thread.Delay.Delaym(5);
            return false;
        }
        /// <summary>
        /// Writes Newaddr to register 1 of the device at addr. This overload does not change
        /// SlaveAddress.
        /// </summary>
        public bool I2C_WriteAddr(byte addr, byte Newaddr)
        {
            I2C_write(addr, 1, 1, new byte[] { Newaddr });
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    DataBuffer.Clear();
                    Thread.Delay.Delaym(5);
                    return true;
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            Thread.Delay.Delaym(5);
            return false;
        }
        /// <summary>
        /// Changes the address of the device at the current SlaveAddress and adopts Newaddr on
        /// success.
        /// </summary>
        public bool I2C_WriteAddr(byte Newaddr)
        {
            if (I2C_WriteAddr(SlaveAddress, Newaddr))
            {
                SlaveAddress = Newaddr;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Writes 0x01 to register 2 of the device at addr. Returns true when the echo is accepted.
        /// </summary>
        public bool I2C_Reset(byte addr)
        {
            I2C_write(addr, 2, 1, new byte[] { 0x01 });
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    DataBuffer.Clear();
                    Thread.Delay.Delaym(5);
                    return true;
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            Thread.Delay.Delaym(5);
            return false;
        }
        public bool I2C_Reset()
        {
            return I2C_Reset(SlaveAddress);
        }

        /// <summary>
        /// Reads one byte from register 3. A timeout returns 0, the same as a real state of 0.
        /// </summary>
        public byte I2C_ReadState(byte addr)
        {
            I2C_read(addr, 3, 1);
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    RxIf = false;
                    byte[] bs = DataBuffer.ToArray();
                    DataBuffer.Clear();
                    Thread.Delay.Delaym(5);
                    return bs[0];
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            Thread.Delay.Delaym(5);
            return 0;
        }
        public byte I2C_ReadState()
        {
            return I2C_ReadState(SlaveAddress);
        }

        /// <summary>
        /// Reads 12 bytes from register 4 and splits them into three big-endian signed 32-bit
        /// values, scaling the first by 0.1 and the other two by 0.001. Payload 00 00 00 FA, 00 00
        /// 03 E8, FF FF FC 18 gives {25.0, 1.0, -1.0}. A reply of any other length returns an empty
        /// array, while a timeout returns three NaN.
        /// </summary>
        public double[] I2CReadMeasure(byte addr)
        {
            I2C_read(addr, 4, 3 * 4);
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    var result = new double[3];
                    RxIf = false;
                    byte[] bs = DataBuffer.ToArray();
                    DataBuffer.Clear();
                    if (bs.Length != 3 * 4)
                    {
                        return new double[0];
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        // Each value gets a fresh 4-byte array because ByteArrayToDouble reverses
                        // its argument in place.
                        byte[] temp = new byte[4];
                        System.Array.Copy(bs, i * 4, temp, 0, 4);
                        result[i] = ByteArrayToDouble(temp, 1);
                    }
                    // ByteArrayToDouble with ratio 1 leaves raw counts, so the scaling for each
                    // value is applied here.
                    result[0] *= 0.1;
                    result[1] *= 0.001;
                    result[2] *= 0.001;
                    Thread.Delay.Delaym(5);
                    return result;
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            Thread.Delay.Delaym(5);
            return new double[]{ double.NaN,
                double.NaN,
                double.NaN };
        }

        /// <summary>
        /// Reads 12 bytes from register 0x10 as three big-endian IEEE 754 single-precision floats;
        /// 3F 80 00 00 gives 1.0. A wrong length or a timeout returns three NaN.
        /// </summary>
        public double[] I2CReadCompensate(byte addr)
        {
            I2C_read(addr, 0x10, 3 * 4);
            DateTime dt = DateTime.Now;
            while ((DateTime.Now - dt).TotalMilliseconds < CommandWaitTime)
            {
                if (RxIf)
                {
                    var result = new double[3];
                    RxIf = false;
                    byte[] bs = DataBuffer.ToArray();
                    DataBuffer.Clear();
                    if (bs.Length != 3 * 4)
                    {
                        return new double[]{ double.NaN,
                double.NaN,
                double.NaN };
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        byte[] temp = new byte[4];
                        System.Array.Copy(bs, i * 4, temp, 0, 4);
                        // Reversal turns the device's big-endian order into the little-endian
                        // order that BitConverter.ToSingle expects on a little-endian machine.
                        Array.Reverse(temp);
                        result[i] = System.BitConverter.ToSingle(temp, 0);
                    }
                    Thread.Delay.Delaym(5);
                    return result;
                }
            }
            RxIf = false;
            DataBuffer.Clear();
            Thread.Delay.Delaym(5);
            return new double[]{ double.NaN,
                double.NaN,
                double.NaN };
        }

        /// <summary>
        /// Reads the measurement block from the device at the current SlaveAddress.
        /// </summary>
        public double[] I2CReadMeasure()
        {
            return I2CReadMeasure(SlaveAddress);
        }
        #endregion

        #region Global Function, for Modbus and I2C
        /// <summary>
        /// Only ModbusRTU and I2C have addresses; other modes return false without sending
        /// anything. The Modbus path also updates SlaveAddress inside ModbusWriteSlaveAddress,
        /// while the I2C path leaves it unchanged.
        /// </summary>
        public bool SetSlaveAddress(byte Address, byte NewAddress)
        {
            switch (OperationMode)
            {
                case OperationMode_t.ModbusRTU:
                    return ModbusWriteSlaveAddress(Address, NewAddress);
                case OperationMode_t.I2C:
                    return I2C_WriteAddr(Address, NewAddress);
                default:
                    return false;
            }
        }
        /// <summary>
        /// Adopts NewAddress as SlaveAddress after a successful change in either mode.
        /// </summary>
        public bool SetSlaveAddress(byte NewAddress)
        {
            if (SetSlaveAddress(SlaveAddress, NewAddress))
            {
                SlaveAddress = NewAddress;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The runtime type of the result depends on the mode. I2C gives a double[], ModbusRTU a
        /// double, and DWCS, Continuous and AT a SignedCurrent_t (and addr is ignored for those
        /// three). NaN gives a boxed false. Callers must check the type before casting.
        /// </summary>
        public object MeasureCurrent(byte addr)
        {
            switch (OperationMode)
            {
                case OperationMode_t.I2C:
                    return I2CReadMeasure(addr);
                case OperationMode_t.ModbusRTU:
                    return ModbusMeasureCurrent(addr);
                case OperationMode_t.DWCS:
                case OperationMode_t.Continuous:
                case OperationMode_t.AT:
                    return ATMeasureCurrent();
                default:
                    return false;
            }
        }
        public object MeasureCurrent()
        {
            return MeasureCurrent(SlaveAddress);
        }

        /// <summary>
        /// Returns a boxed bool in every mode. The text modes ignore addr, and NaN gives false.
        /// </summary>
        public object Reset(byte addr)
        {
            switch (OperationMode)
            {
                case OperationMode_t.I2C:
                    return I2C_Reset(addr);
                case OperationMode_t.ModbusRTU:
                    return ModbusReset(addr);
                case OperationMode_t.DWCS:
                case OperationMode_t.Continuous:
                case OperationMode_t.AT:
                    return ATReset();
                default:
                    return false;
            }
        }
        public object Reset()
        {
            return Reset(SlaveAddress);
        }
        #endregion
        #endregion
    }
}
