/*
 * Polls sensor units over a serial port, either as Modbus RTU frames or through an I2C path, and
 * turns their replies into per-unit readings, records and unit-list changes. Each protocol has a
 * dispatcher timer that runs one request at a time. It sends only when RxIf is true, picking
 * rescan first, then the auto plug-in probe, then queued missions, then round-robin polling of
 * CurrentUnit. Each send clears RxIf, stamps _start and, for Modbus, stores the expected address
 * and function code in crcbox. The receive handler sets RxIf again when a frame completes;
 * otherwise the tick's timeout switch does so after a limit chosen by TimeOutMode.
 */
using IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using DalroZo.Libraries.ObservableClass;
using MelteTia.UserControls;

namespace MelteTia.Models
{
    public partial class TerminalCore : INotifyPropertyChanged
    {
        #region [Modbus]

        /// <summary>
        /// Creates both Modbus timers; it must run before Modbus_DataRecieved is used, because that
        /// handler starts and stops the `timer` built here.
        /// </summary>
        public void Init_Modbus()
        {
            // Inter-byte watchdog. Modbus_DataRecieved starts it on a frame's first byte and
            // zeroes timertick on every chunk, so only a gap between chunks counts. After more
            // than 4 ticks of 10 ms with no data (about 50 ms, subject to dispatcher delay),
            // SlaveCheck drops back to 0 and the partial frame is discarded.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(10);
            timer.Tick += (sender, e) =>
            {
                this.timertick++;
                if (timertick > 4)
                {
                    SlaveCheck = 0;
                    timer.Stop();
                }
            };

            // Scheduler tick. The 1 ms interval only asks for ticks as often as the dispatcher can
            // deliver them; each tick either sends one request or checks the pending one for
            // timeout.
            ModbusTimer = new DispatcherTimer();
            ModbusTimer.Interval = TimeSpan.FromMilliseconds(1);
            ModbusTimer.Tick += (sender, e) =>
            {
                try
                {
                    // RxIf true means no reply is outstanding, so a new request may be chosen;
                    // while it is false the tick only runs the timeout switch below.
                    if (RxIf)
                    {
                        // A closed port stops polling and raises AutoDetectFlag; nothing is sent
                        // and the timeout check is skipped.
                        if (!port.IsOpen)
                        {
                            IsStart = false;
                            AutoDetectFlag = true;
                            return;
                        }

                        // Rescan sends a read-state request to Currentaddress at baud cbaud,
                        // sweeping addresses up to maxAddress; replies are turned into new units
                        // by ModbusCMD.
                        if (_ModbusRescanFlag.Object)
                        {
                            TimeOutMode = TimeOutMode_t.Recan;
                            ModbusReadMeasureState(Currentaddress, cbaud); //0x60

                            {
                                // repeataddr alternates, so each address is asked twice on
                                // consecutive idle ticks before Currentaddress moves on; for
                                // example 2, 2, 3, 3, and so on.
                                if (repeataddr)
                                {
                                    repeataddr = false;
                                    Currentaddress++;
                                }
                                else
                                {
                                    repeataddr = true;
                                }
                            }

                            // After maxAddress the sweep wraps to address 2. In plug-in baud mode
                            // 0 it steps cbaud up one rate and sweeps again, ending after
                            // BR125000; other modes end after this single pass. Ending resets
                            // BaudRateMode to BR9600, restarts polling at the first unit and
                            // clears the rescan flag.
                            if (Currentaddress > maxAddress)
                            {
                                Currentaddress = 0x2;
                                if (autoPlugInBaudRateMode == 0)
                                {
                                    if (cbaud < BaudRate_t.BR125000)
                                        cbaud++;
                                    else
                                    {
                                        BaudRateMode = BaudRate_t.BR9600;
                                        CurrentUnit = modbusUnits.First;
                                        _ModbusRescanFlag.Object = false;
                                    }
                                }
                                else
                                {
                                    BaudRateMode = BaudRate_t.BR9600;
                                    CurrentUnit = modbusUnits.First;
                                    _ModbusRescanFlag.Object = false;
                                }
                            }
                            // Returning skips the timeout check this tick; the next ticks run it
                            // with the 30 ms rescan limit while RxIf is false.
                            return;
                        }

                        #region AutoPlugInDetect

                        // Armed by the normal loop after the last unit's cycle, or while no unit
                        // is connected. Mode 0 advances cbaud one rate per probe and wraps from
                        // BR125000 to BR9600, so successive probes try every rate in turn; modes 1
                        // to 5 fix one rate. Any other value behaves like mode 0.
                        if (enAutoPlugInDetect)
                        {
                            AutoPlugInFlag = true;
                            repeataddr = false;
                            switch (autoPlugInBaudRateMode)
                            {
                                default:
                                case 0:
                                    cbaud++;
                                    if (cbaud > BaudRate_t.BR125000) cbaud = BaudRate_t.BR9600;
                                    break;

                                case 1:
                                    cbaud = BaudRate_t.BR9600;
                                    break;

                                case 2:
                                    cbaud = BaudRate_t.BR19200;
                                    break;

                                case 3:
                                    cbaud = BaudRate_t.BR38400;
                                    break;

                                case 4:
                                    cbaud = BaudRate_t.BR57600;
                                    break;

                                case 5:
                                    cbaud = BaudRate_t.BR125000;
                                    break;
                            }

                            enAutoPlugInDetect = false;
                        }

                        #endregion AutoPlugInDetect

                        // The probe reads state at address 1 once: the first pass sends and sets
                        // repeataddr, and the next idle tick clears AutoPlugInFlag and falls
                        // through. A reply that arrives while the flag is set makes ModbusCMD add
                        // the unit and queue a new address for it.
                        if (AutoPlugInFlag)
                        {
                            if (repeataddr)
                            {
                                AutoPlugInFlag = false;
                            }
                            else
                            {
                                TimeOutMode = TimeOutMode_t.AutoPlugIn;
                                ModbusReadMeasureState(1, cbaud);
                                CurrentUnit = modbusUnits.First;
                                repeataddr = true;
                                return;
                            }
                        }

                        // Queued missions take priority over normal polling. One mission is
                        // dequeued per idle tick and sent with its own target and baud rate, and
                        // the reply wait is cmdFlags.CommmadWaitTime.
                        if (cmdFlags.IsContainMisson)
                        {
                            TimeOutMode = TimeOutMode_t.cmdFlags;
                            var mission = cmdFlags.Dequeue();

                            switch (mission.CMD)
                            {
                                case CommandMode_t.Reset:
                                    ModbusReset(mission.Target, mission.BaudRate);
                                    break;

                                case CommandMode_t.ChangeAddress:
                                    ModbusWriteSlaveAddress(mission.Target, mission.BaudRate, (byte)mission.Value);
                                    break;

                                case CommandMode_t.Mode:
                                    ModbusCurrentMode(mission.Target, mission.BaudRate, (IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t)mission.Value);
                                    break;

                                case CommandMode_t.BaudRate:
                                    ModbusBaudRateMode(mission.Target, mission.BaudRate, (BaudRate_t)mission.Value);
                                    break;

                                // DCMode and ACMode missions are dequeued here without a request
                                // being sent.
                                case CommandMode_t.DCMode:
                                    break;

                                case CommandMode_t.ACMode:
                                    break;
                            }
                            // FlagEmptyed fires when the last mission has been sent, which is
                            // before its reply arrives.
                            if (!cmdFlags.IsContainMisson)
                            {
                                FlagEmptyed?.Invoke(this, EventArgs.Empty);
                            }

                            return;
                        }

                        #region Normal

                        // Round-robin: CurrentUnit moves to the next node and wraps to First past
                        // the end. A unit whose status is TimeOut is skipped by returning with
                        // RxIf still true, so the next tick moves on at once.
                        if (modbusUnits.Count() > 0 && ModbusIsConnected)
                        {
                            TimeOutMode = TimeOutMode_t.Nornal;
                            if (CurrentUnit != null)
                                CurrentUnit = CurrentUnit.Next;

                            if (CurrentUnit == null)
                                CurrentUnit = modbusUnits.First;

                            if (CurrentUnit.Value.IsConnected.Object == SenserUnit.Status_t.TimeOut)
                                return;
                            // Per-unit cycle. WriteState is followed by ReadState. ReadState stays
                            // until ModbusCMD's reply handling sets Current or WriteState. Current
                            // is followed by Temp when EnTemp is set. After Current or Temp, a
                            // DWCS_Sonix unit goes back to WriteState and any other unit repeats
                            // Current.
                            switch (CurrentUnit.Value.CommandMode)
                            {
                                case CommandMode_t.WriteState:
                                    // CommandTimeOff is the reply deadline used by the Nornal
                                    // branch of the timeout switch; current reads use the unit's
                                    // own value instead.
                                    CommandTimeOff = 300;//ms

                                    ModbusSetMeasureState(CurrentUnit.Value.Addr, CurrentUnit.Value.BaudRateMode);
                                    CurrentUnit.Value.CommandMode = CommandMode_t.ReadState;
                                    break;

                                case CommandMode_t.ReadState:
                                    CommandTimeOff = 300;//ms

                                    ModbusReadMeasureState(CurrentUnit.Value.Addr, CurrentUnit.Value.BaudRateMode);
                                    break;

                                case CommandMode_t.Current:
                                    {
                                        CommandTimeOff = CurrentUnit.Value.CommandTimeOff;

                                        ModbusMeasureCurrent(CurrentUnit.Value.Addr, CurrentUnit.Value.BaudRateMode);
                                        if (EnTemp)
                                        {
                                            CurrentUnit.Value.CommandMode = CommandMode_t.Temp;
                                        }
                                        else
                                        {
                                            if (CurrentUnit.Value.Prototype == Prototype_t.DWCS_Sonix)
                                                CurrentUnit.Value.CommandMode = CommandMode_t.WriteState;
                                            else
                                                CurrentUnit.Value.CommandMode = CommandMode_t.Current;

                                            // The probe is armed only when the last unit finishes
                                            // a full reading cycle, so new devices are looked for
                                            // once per pass over the list.
                                            if (CurrentUnit == modbusUnits.Last && EnAutoPlugInDetect)
                                                enAutoPlugInDetect = true;
                                        }
                                        break;
                                    }
                                case CommandMode_t.Temp:
                                    {
                                        CommandTimeOff = 60;
                                        ModbusMeasureTemp(CurrentUnit.Value.Addr, CurrentUnit.Value.BaudRateMode);
                                        if (CurrentUnit.Value.Prototype == Prototype_t.DWCS_Sonix)
                                            CurrentUnit.Value.CommandMode = CommandMode_t.WriteState;
                                        else
                                            CurrentUnit.Value.CommandMode = CommandMode_t.Current;

                                        if (CurrentUnit == modbusUnits.Last && EnAutoPlugInDetect)
                                            enAutoPlugInDetect = true;
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            // With no units, or none Connected, the probe is armed on every idle
                            // tick, so scanning for new devices continues.
                            if (EnAutoPlugInDetect)
                                enAutoPlugInDetect = true;
                            return;
                        }

                        #endregion Normal
                    }
                    // Reply deadlines are 30 ms for rescan, 20 ms for the probe,
                    // cmdFlags.CommmadWaitTime for missions and CommandTimeOff for normal polling.
                    // Only a normal timeout marks CurrentUnit with TimeOutFlag. For example, a
                    // ReadState sent with a 300 ms deadline that gets no reply re-enables sending
                    // about 300 ms later, and the unit is flagged.
                    switch (TimeOutMode)
                    {
                        case TimeOutMode_t.Recan:
                            if ((DateTime.Now - _start).TotalMilliseconds > 30)
                                RxIf = true;
                            break;

                        case TimeOutMode_t.AutoPlugIn:
                            if ((DateTime.Now - _start).TotalMilliseconds > 20)
                                RxIf = true;
                            break;

                        case TimeOutMode_t.cmdFlags:
                            if ((DateTime.Now - _start).TotalMilliseconds > cmdFlags.CommmadWaitTime)
                                RxIf = true;
                            break;

                        case TimeOutMode_t.Nornal:
                        default:
                            if ((DateTime.Now - _start).TotalMilliseconds > CommandTimeOff)
                            {
                                if (CurrentUnit != null)
                                    CurrentUnit.Value.TimeOutFlag = true;
                                RxIf = true;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged, so the timer keeps ticking.
                    WriteError("Modbus Timer Tick =>" + ex.ToString() + "," + e.ToString());
                }
            };
        }

        /// <summary>
        /// =>Record
        /// </summary>
        private void ModbusRecordFunction(ModbusUnit unit)
        {
            // Writes at most one CSV line each time the unit's RecordFlag is set. An invalid
            // current reading, or an invalid temperature when EnTemp is on, returns early and
            // leaves the flag set, so the next valid reading is written instead.
            if (double.IsNaN(unit.Value1.Object.Current) || double.IsInfinity(unit.Value1.Object.Current))
                return;
            if (EnTemp)
            {
                if (double.IsNaN(unit.Value3.Object.Current) || double.IsInfinity(unit.Value3.Object.Current))
                    return;
                if (unit.RecordFlag)
                {
                    unit.RecordFlag = false;
                    try
                    {
                        // The line holds a timestamp, address text, baud rate, current to 3
                        // decimals and temperature to 1 decimal.
                        Record_Write(DateTime.Now.ToString("yyy/MM/dd HH:mm:ss.ff") + ",");
                        Record_WriteLine(unit.AddrText + "," + unit.BaudRate.ToString() + "," + unit.Value1.Object.ToString("F3") + "," + unit.Value3.Object.ToString("F1"));
                    }
                    catch (Exception ex)
                    {
                        WriteError("Modbus Record =>" + ex.ToString());
                    }
                }
            }
            else
            {
                if (unit.RecordFlag)
                {
                    unit.RecordFlag = false;
                    try
                    {
                        Record_Write(DateTime.Now.ToString("yyy/MM/dd HH:mm:ss.ff") + ",");
                        // Without temperature readings the last column is the literal NaN, so
                        // every line keeps the same number of columns.
                        Record_WriteLine(unit.AddrText + "," + unit.BaudRate.ToString() + "," + unit.Value1.Object.ToString("F3") + "," + "NaN");
                    }
                    catch (Exception ex)
                    {
                        WriteError("Modbus Record(no temp) =>" + ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// =>Received Data
        /// </summary>
        private void Modbus_DataRecieved(object sender, EventArgs e)
        {
            // Byte-level frame parser driven by SlaveCheck. It survives frames that arrive split
            // across several calls because its state lives in fields. A complete frame whose CRC
            // matches is passed to ModbusCMD and re-enables sending.
            try
            {
                var buffer = port.BytesRecieved;
                // Zeroing timertick on each chunk keeps the watchdog from cancelling a frame that
                // is still arriving.
                timertick = 0;
                for (int i = 0; i < buffer.Length; i++)
                {
                    switch (SlaveCheck)
                    {
                        // State 0 waits for the address byte that the last request used
                        // (crcbox[0]); bytes before it are ignored.
                        case 0:
                            if (buffer[i] == crcbox[0])
                            {
                                DataBuffer.Clear();
                                Modbus_Results = new ModbusCmd_t(buffer[i]);
                                Modbus_Results.BaudRateMode = BaudRateMode;
                                SlaveCheck = 1;
                                timer.Start();
                            }
                            break;

                        case 1:
                            // The function code must match the request's code, or that code plus
                            // 0x80, which is a Modbus exception reply. Anything else aborts the
                            // frame.
                            if (buffer[i] == crcbox[1])
                            {
                                Modbus_Results.FunctionCode = buffer[i];
                                SlaveCheck = 2;
                            }
                            else if (buffer[i] == crcbox[1] + 0x80)
                            {
                                Modbus_Results.FunctionCode = buffer[i];//錯誤指令
                                SlaveCheck = 80;
                            }
                            else
                                SlaveCheck = 0;
                            break;

                        case 2:
                            // For a function 03 reply this byte is the data byte count. For a
                            // function 06 echo it is the register's high byte, which is 0 for
                            // every write here, so state 6 collects the remaining 3 echoed bytes
                            // (register low, value high, value low). That layout is why ModbusCMD
                            // reads the written value from Data[2].
                            registerCount = buffer[i];
                            Modbus_Results.DataLength = buffer[i];
                            if (registerCount == 0)
                            {
                                SlaveCheck = 6;
                                registerCount = 3;
                            }
                            else
                            {
                                SlaveCheck = 3;
                            }
                            break;

                        case 3:
                            // Collects registerCount data bytes. On the last one it computes the
                            // CRC from Modbus_Results and splits it with BitConverter, giving the
                            // low byte first on little-endian hosts, which matches Modbus byte
                            // order.
                            if (registerCount == 1)
                            {
                                Modbus_Results.AddData(buffer[i]);
                                CrcCalByte = BitConverter.GetBytes(Modbus_Results.CRC);
                                SlaveCheck = 4;
                            }
                            else
                            {
                                Modbus_Results.AddData(buffer[i]);
                                registerCount--;
                            }
                            break;

                        case 4:
                            // States 4 and 5 compare the two trailing bytes with the computed CRC;
                            // any mismatch discards the frame.
                            if (buffer[i] == CrcCalByte[0])
                            {
                                SlaveCheck = 5;
                            }
                            else
                                SlaveCheck = 0;
                            break;

                        case 5:
                            if (buffer[i] == CrcCalByte[1])
                            {
                                // ModbusCMD runs before RxIf is set, so the reply is applied
                                // before the scheduler picks the next request.
                                ModbusCMD();
                                RxIf = true;
                                timer.Stop();
                                timertick = 0;
                            }
                            SlaveCheck = 0;
                            break;

                        case 6:
                            if (registerCount == 1)
                            {
                                Modbus_Results.AddData(buffer[i]);
                                CrcCalByte = BitConverter.GetBytes(Modbus_Results.CRC);
                                SlaveCheck = 4;
                            }
                            else
                            {
                                Modbus_Results.AddData(buffer[i]);
                                registerCount--;
                            }
                            break;

                        case 80:
                            // An exception reply has one code byte, stored as DataLength, and then
                            // goes straight to the CRC check.
                            Modbus_Results.DataLength = buffer[i];
                            CrcCalByte = BitConverter.GetBytes(Modbus_Results.CRC);
                            SlaveCheck = 4;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteError("Modbus DataRecieved =>" + ex.ToString() + "," + e.ToString());
            }
        }

        public event EventHandler I2CSlaveAddressChanged;

        /// <summary>
        /// Raised by ModbusCMD after a ChangeAddress reply without error; the sender is a copy of
        /// the reply frame.
        /// </summary>
        public event EventHandler SlaveAddressChanged;

        /// <summary>
        /// Applies a completed frame according to RecievedCommandMode, which the last send set.
        /// Rescan and auto plug-in replies may add units; any other reply updates the matching
        /// unit.
        /// </summary>
        public void ModbusCMD()
        {
            try
            {
                var buffer = Modbus_Results.Data;
                if (_ModbusRescanFlag.Object)
                {
                    // During rescan only read-state replies count. A unit already listed with the
                    // same address and baud is ignored. An error reply still adds the unit but
                    // marks it DWCS_Weltrend instead of DWCS_Sonix.
                    if (RecievedCommandMode == CommandMode_t.ReadState)
                    {
                        var NewModbusUnit = new ModbusUnit(Modbus_Results.Addr, BaudRateMode);

                        foreach (var item in modbusUnits)
                        {
                            if (item.Addr == NewModbusUnit.Addr && item.BaudRateMode == NewModbusUnit.BaudRateMode) return;
                        }
                        {
                            modbusUnits.AddLast(NewModbusUnit);
                            OnModbusUnitListPropertyChanged(NewModbusUnit, "");
                            if (Modbus_Results.FuncCode != ModbusCmd_t.FunctionCode_t.Error)
                                NewModbusUnit.Prototype = Prototype_t.DWCS_Sonix;
                            else
                                NewModbusUnit.Prototype = Prototype_t.DWCS_Weltrend;
                        }
                    }

                    return;
                }

                if (AutoPlugInFlag)
                {
                    // Probe reply from address 1. The unit is added and a ChangeAddress mission is
                    // queued to move it to the lowest free address. For example, if addresses 2, 3
                    // and 5 are in use, it moves to 4.
                    ModbusUnit NewModbusUnit = new ModbusUnit(Modbus_Results.Addr, BaudRateMode);
                    foreach (var item in modbusUnits)
                    {
                        if (item.Addr == NewModbusUnit.Addr && item.BaudRateMode == NewModbusUnit.BaudRateMode) return;
                    }
                    {
                        var addresses = new HashSet<byte>(modbusUnits.Select(existing => existing.Addr));
                        // Candidates run from 2 to 254. If all are taken, no mission is queued but
                        // the unit is still added. Processing then continues below, so the same
                        // reply also updates the new unit.
                        for (byte counter = 2; counter < byte.MaxValue; counter++)
                        {
                            if (!addresses.Contains(counter))
                            {
                                cmdFlags.AddMisson(1, NewModbusUnit.BaudRateMode, CommandMode_t.ChangeAddress, counter);
                                break;
                            }
                        }
                        modbusUnits.AddLast(NewModbusUnit);
                        OnModbusUnitListPropertyChanged(NewModbusUnit, "");
                        if (Modbus_Results.FuncCode != ModbusCmd_t.FunctionCode_t.Error)
                            NewModbusUnit.Prototype = Prototype_t.DWCS_Sonix;
                        else
                            NewModbusUnit.Prototype = Prototype_t.DWCS_Weltrend;
                    }
                }

                // The lookup uses both address and baud, so the same address on two rates counts
                // as two units; a reply with no listed unit is ignored.
                var findUnit = FindUnit(Modbus_Results.Addr, Modbus_Results.BaudRateMode);
                if (findUnit == null) return;
                findUnit.IsConnected.Object = SenserUnit.Status_t.Connected;
                switch (RecievedCommandMode)
                {
                    case CommandMode_t.Current:
                        {
                            // The 4 data bytes from two registers are read as a signed big-endian
                            // integer in thousandths. For example, 00 00 04 D2 gives 1234 × 0.001
                            // = 1.234, tagged AC or DC from the unit's CurrentMode.
                            if (findUnit.CurrentMode == IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t.AC)
                                findUnit.Value1.Object = new SignedCurrent(SignedCurrent.Sign_t.ACA, ByteArrayToDouble(buffer, 0.001));
                            else
                                findUnit.Value1.Object = new SignedCurrent(SignedCurrent.Sign_t.DCA, ByteArrayToDouble(buffer, 0.001));

                            // With temperature disabled, the record is written on the current
                            // reply, with temperature set to NaN.
                            if (!EnTemp)
                            {
                                findUnit.Value3.Object = new SignedCurrent(SignedCurrent.Sign_t.TEMP, double.NaN);
                                ModbusRecordFunction(findUnit);
                            }
                            break;
                        }

                    case CommandMode_t.Temp:
                        {
                            // Temperature is in tenths; for example, 00 00 00 FB gives 251 × 0.1 =
                            // 25.1.
                            findUnit.Value3.Object = new SignedCurrent(SignedCurrent.Sign_t.TEMP, ByteArrayToDouble(buffer, 0.1));
                            ModbusRecordFunction(findUnit);
                            break;
                        }

                    case CommandMode_t.Reset:
                        if (Modbus_Results.FuncCode != ModbusCmd_t.FunctionCode_t.Error)
                        {
                        }
                        break;

                    case CommandMode_t.Mode:
                        if (Modbus_Results.FuncCode != ModbusCmd_t.FunctionCode_t.Error)
                        {
                            // Data[2] is the low byte of the echoed value: 0 maps to NaN and any
                            // other value to AC.
                            if (Modbus_Results.Data[2] == 0x00)
                            {
                                findUnit.CurrentMode = IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t.NaN;
                            }
                            else
                            {
                                findUnit.CurrentMode = IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t.AC;
                            }
                        }
                        break;

                    case CommandMode_t.BaudRate:
                        if (Modbus_Results.FuncCode != ModbusCmd_t.FunctionCode_t.Error)
                        {
                            // Only values 1 to 5 are accepted. Others throw, the catch below logs
                            // the exception, and the unit's baud rate stays unchanged.
                            if (Modbus_Results.Data[2] >= 0x01 && Modbus_Results.Data[2] <= 0x05)
                            {
                                findUnit.BaudRateMode = (BaudRate_t)Modbus_Results.Data[2];
                            }
                            else
                                throw new Exception();
                        }
                        break;

                    case CommandMode_t.ReadState:
                        if (Modbus_Results.FuncCode != ModbusCmd_t.FunctionCode_t.Error) //徵測成功
                        {
                            findUnit.Prototype = Prototype_t.DWCS_Sonix;
                            // The two bytes are combined as buffer[0] shifted left 4 plus
                            // buffer[1]; for example, 00 03 gives 3. A value of 1 or 3 starts
                            // current reads, 0 sends a WriteState first, and any other value
                            // leaves ReadState to repeat.
                            var data = ((uint)buffer[0] << 4) + buffer[1];
                            if (data == 1 || data == 3)
                                findUnit.CommandMode = CommandMode_t.Current;
                            else if (data == 0)
                            {
                                findUnit.CommandMode = CommandMode_t.WriteState;
                            }
                        }
                        else
                        {
                            // An error reply means the unit does not support the state register,
                            // so it goes straight to current reads and keeps a DWCS_Sonix tag if
                            // one was set earlier.
                            findUnit.CommandMode = CommandMode_t.Current;
                            if (findUnit.Prototype != Prototype_t.DWCS_Sonix)
                                findUnit.Prototype = Prototype_t.DWCS_Weltrend;
                        }
                        break;

                    case CommandMode_t.ChangeAddress:
                        if (Modbus_Results.FuncCode != ModbusCmd_t.FunctionCode_t.Error)
                        {
                            if (Modbus_Results.Data.Count() > 1)
                                findUnit.Addr = Modbus_Results.Data[2];
                            SlaveAddressChanged?.Invoke(new ModbusCmd_t(Modbus_Results), EventArgs.Empty);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                WriteError("Modbus CMD =>" + ex.ToString());
            }
        }

        /// <summary>
        /// Treats data as big-endian and reverses the caller's array in place before converting.
        /// Length 1 is unsigned, 2 and 4 are signed integers and 8 is a double; any other length,
        /// including 0, gives NaN. For example, FF FE becomes -2 × 0.001 = -0.002.
        /// </summary>
        public double ByteArrayToDouble(byte[] data, double ratio)
        {
            switch (data.Length)
            {
                case 0:
                    return double.NaN;

                case 1:
                    return data[0] * ratio;

                case 2:
                    Array.Reverse(data);
                    return BitConverter.ToInt16(data, 0) * ratio;

                case 4:
                    Array.Reverse(data);
                    return BitConverter.ToInt32(data, 0) * ratio;

                case 8:
                    Array.Reverse(data);
                    return BitConverter.ToDouble(data, 0) * ratio;

                default:
                    return double.NaN;
            }
        }

        /// <summary>
        /// Each request builder follows the same pattern. It clears RxIf to block the scheduler and
        /// sets BaudRateMode, which tags the reply. It sets RecievedCommandMode so ModbusCMD knows
        /// how to decode the reply, and keeps the address and function code in crcbox for the
        /// parser. Function 06 is a Modbus single-register write.
        /// </summary>
        public void ModbusWriteSlaveAddress(byte address, BaudRate_t BaudRate, byte NewAddr)
        {
            RxIf = false;
            BaudRateMode = BaudRate;
            byte[] w0 = new byte[6] { address, 06, 00, 0x10, 0x00, NewAddr };
            RecievedCommandMode = CommandMode_t.ChangeAddress;
            crcbox = ModbusWrite(w0);
        }

        public void ModbusCurrentMode(byte address, BaudRate_t BaudRate, IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t mode)
        {
            RxIf = false;
            BaudRateMode = BaudRate;
            byte[] w0 = new byte[6] { address, 06, 00, 0x20, 0x00, (byte)mode };
            RecievedCommandMode = CommandMode_t.Mode;
            crcbox = ModbusWrite(w0);
        }

        /// <summary>
        /// The request goes out at the old rate because the device still listens there; its reply
        /// then sets the unit's new BaudRateMode.
        /// </summary>
        public void ModbusBaudRateMode(byte address, BaudRate_t OldBaudRate, BaudRate_t NewBaudRate)
        {
            RxIf = false;
            BaudRateMode = OldBaudRate;
            byte[] w0 = new byte[6] { address, 06, 00, 0x11, 0x00, (byte)NewBaudRate };
            RecievedCommandMode = CommandMode_t.BaudRate;
            crcbox = ModbusWrite(w0);
        }

        public void ModbusSetMeasureState(byte address, BaudRate_t BaudRate)
        {
            RxIf = false;
            BaudRateMode = BaudRate;
            byte[] w0 = new byte[6] { address, 06, 00, 0x01, 0x00, 0x02 };
            RecievedCommandMode = CommandMode_t.WriteState;
            crcbox = ModbusWrite(w0);
        }

        public void ModbusSetMeasureState_podcast()
        {
            // Address 0 is the Modbus broadcast address, and the frame is sent once at each rate 1
            // to 5. RxIf and RecievedCommandMode are left as they were, and BaudRateMode is left
            // at rate 5.
            byte[] w0 = new byte[6] { 00, 06, 00, 0x01, 00, 0x02 };
            for (int i = 1; i < 6; i++)
            {
                BaudRateMode = (BaudRate_t)i;
                crcbox = ModbusWrite(w0);
            }
        }

        public void ModbusReadMeasureState(byte address, BaudRate_t BaudRate)
        {
            RxIf = false;
            BaudRateMode = BaudRate;
            // Function 03 reads one holding register; the reply is parsed through states 2 and 3.
            byte[] w0 = new byte[6] { address, 03, 00, 0x01, 00, 0x01 };
            RecievedCommandMode = CommandMode_t.ReadState;
            crcbox = ModbusWrite(w0);
        }

        public void ModbusMeasureCurrent(byte address, BaudRate_t BaudRate)
        {
            RxIf = false;
            BaudRateMode = BaudRate;
            byte[] w0 = new byte[6] { address, 03, 00, 0x02, 00, 0x02 };
            RecievedCommandMode = CommandMode_t.Current;
            crcbox = ModbusWrite(w0);
        }

        private void ModbusMeasureTemp(byte address, BaudRate_t BaudRate)
        {
            RxIf = false;
            BaudRateMode = BaudRate;
            byte[] w0 = new byte[6] { address, 03, 00, 0x04, 00, 0x02 };
            RecievedCommandMode = CommandMode_t.Temp;
            crcbox = ModbusWrite(w0);
        }

        /// <summary>
        /// Unlike the private overload, this one leaves BaudRateMode at whatever rate was set last.
        /// </summary>
        public void ModbusMeasureTemp(byte Addr)
        {
            RxIf = false;
            byte[] w0 = new byte[6] { Addr, 03, 00, 0x04, 00, 0x02 };
            RecievedCommandMode = CommandMode_t.Temp;
            crcbox = ModbusWrite(w0);
        }

        public void ModbusReset(byte address, BaudRate_t BaudRate)
        {
            RxIf = false;
            BaudRateMode = BaudRate;
            byte[] w0 = new byte[6] { address, 06, 00, 0x00, 0x01, 00 };
            RecievedCommandMode = CommandMode_t.Reset;
            crcbox = ModbusWrite(w0);
        }

        public byte[] ModbusWrite(byte[] bs)
        {
            // Appends the Modbus CRC-16 (start value 0xFFFF) low byte first and sends the frame.
            // It returns the frame's address and function code for reply matching.
            LinkedList<byte> bstreams = new LinkedList<byte>();
            UInt32 CRCoutput = 0xFFFF;
            foreach (byte s in bs)
            {
                CRCoutput = ModbusCmd_t.CRC_Cal(CRCoutput, s);
                bstreams.AddLast(s);
            }
            byte[] CRCbytes = new byte[2];
            CRCbytes = BitConverter.GetBytes(CRCoutput);
            bstreams.AddLast(CRCbytes[0]);
            bstreams.AddLast(CRCbytes[1]);

            // _start is stamped just before writing so every timeout measures from the send.
            _start = DateTime.Now;
            port.Write(bstreams.ToArray<byte>());

            return new byte[2] { bstreams.ElementAt(0), bstreams.ElementAt(1) };
        }

        #endregion [Modbus]

        #region [I2C]

        /// <summary>
        /// True if any unit is Connected or Connecting; an empty list gives false.
        /// </summary>
        public bool I2CIsConnected
        {
            get
            {
                foreach (var item in I2CUnits)
                {
                    if (item.IsConnected.Object == SenserUnit.Status_t.Connected ||
                        item.IsConnected.Object == SenserUnit.Status_t.Connecting)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Linear search of I2CUnits that returns the first unit with the address, or null when
        /// none matches.
        /// </summary>
        public ModbusUnit FindUnit(byte address)
        {
            for (var unit = I2CUnits.First; unit != null; unit = unit.Next)
            {
                if (unit.Value.Addr == address)
                    return unit.Value;
            }
            return null;
        }

        public void I2CClearUnit()
        {
            I2CUnits = new LinkedList<ModbusUnit>();
        }

        public void I2CRemoveUnit(byte address)
        {
            // Removes the first unit with that address; for an unknown address, null is passed to
            // Remove.
            I2CUnits.Remove(FindUnit(address));
        }

        public void Init_I2C()
        {
            // Builds the I2C scan list from 1 to 255, leaving out high nibbles 0 and F. That
            // removes 15 + 16 = 31 values and leaves 224, from 0x10 to 0xEF.
            AddrCombo = new byte[224];
            int counter = 0;
            for (int idx = 1; idx < 256; idx++)
            {
                if (idx >> 4 != 0x0f && idx >> 4 != 0x0)
                {
                    AddrCombo[counter] = (byte)idx;
                    counter += 1;
                }
            }
            I2CTimer = new DispatcherTimer();
            I2CTimer.Interval = TimeSpan.FromMilliseconds(1);
            I2CTimer.Tick += (sender, e) =>
            {
                try
                {
                    if (RxIf)
                    {
                        if (!port.IsOpen)
                        {
                            IsStart = false;
                            AutoDetectFlag = true;
                            return;
                        }
                        if (_I2CRescanFlag.Object)
                        {
                            TimeOutMode = TimeOutMode_t.Recan;
                            // Rescan walks AddrCombo by index, asking each entry twice as the
                            // Modbus sweep does. It skips 0x53, the address the plug-in probe
                            // reads. After index 223 it wraps to 0 and stops.
                            if (AddrCombo[Currentaddress] != 0x53)
                                I2C_read(AddrCombo[Currentaddress], 1, 1);

                            if (repeataddr)
                            {
                                repeataddr = false;
                                Currentaddress++;
                            }
                            else
                            {
                                repeataddr = true;
                            }

                            if (Currentaddress > (AddrCombo.Count() - 1))
                            {
                                Currentaddress = 0x00;
                                CurrentUnit = I2CUnits.First;
                                _I2CRescanFlag.Object = false;
                            }
                            return;
                        }

                        #region AutoPlugInDetect

                        // The I2C probe has no baud rate to choose, so arming it only resets the
                        // two-pass handshake.
                        if (enAutoPlugInDetect)
                        {
                            AutoPlugInFlag = true;
                            repeataddr = false;
                            enAutoPlugInDetect = false;
                        }

                        #endregion AutoPlugInDetect

                        if (AutoPlugInFlag)
                        {
                            if (repeataddr)
                            {
                                AutoPlugInFlag = false;
                            }
                            else
                            {
                                TimeOutMode = TimeOutMode_t.AutoPlugIn;
                                // The probe reads address 0x53 once per arming, with a 20 ms
                                // deadline.
                                I2C_read(0x53, 1, 1);
                                CurrentUnit = I2CUnits.First;
                                repeataddr = true;
                                return;
                            }
                        }
                        if (cmdFlags.IsContainMisson)
                        {
                            TimeOutMode = TimeOutMode_t.cmdFlags;
                            var mission = cmdFlags.Dequeue();

                            // Only Reset and ChangeAddress missions send an I2C request; others
                            // are dequeued without one.
                            switch (mission.CMD)
                            {
                                case CommandMode_t.Reset:
                                    I2C_Reset(mission.Target);
                                    break;

                                case CommandMode_t.ChangeAddress:
                                    I2C_WriteAddr(mission.Target, (byte)mission.Value);
                                    break;
                            }
                            if (!cmdFlags.IsContainMisson)
                            {
                                FlagEmptyed?.Invoke(this, EventArgs.Empty);
                            }
                            return;
                        }

                        #region Normal

                        if (I2CUnits.Count() > 0 && I2CIsConnected)
                        {
                            TimeOutMode = TimeOutMode_t.Nornal;
                            if (CurrentUnit != null)
                                CurrentUnit = CurrentUnit.Next;

                            if (CurrentUnit == null)
                                CurrentUnit = I2CUnits.First;
                            if (CurrentUnit.Value.IsConnected.Object == SenserUnit.Status_t.TimeOut)
                                return;
                            // I2C cycle: WriteState, then ReadState (60 ms deadline each), then
                            // Current, then back to WriteState. ReadState repeats until reply
                            // handling changes CommandMode.
                            switch (CurrentUnit.Value.CommandMode)
                            {
                                case CommandMode_t.WriteState:
                                    {
                                        double read_TimeOut = 60;//mS
                                        CommandTimeOff = read_TimeOut;
                                        I2C_WriteState(CurrentUnit.Value.Addr);
                                        CurrentUnit.Value.CommandMode = CommandMode_t.ReadState;
                                    }
                                    break;

                                case CommandMode_t.ReadState:
                                    {
                                        double read_TimeOut = 60;//mS
                                        CommandTimeOff = read_TimeOut;
                                        I2C_ReadState(CurrentUnit.Value.Addr);
                                    }
                                    break;

                                case CommandMode_t.Current:
                                    {
                                        CommandTimeOff = CurrentUnit.Value.CommandTimeOff;
                                        I2CReadMeasure(CurrentUnit.Value.Addr);
                                        CurrentUnit.Value.CommandMode = CommandMode_t.WriteState;

                                        // The probe is armed after the last unit's current read,
                                        // which is once per pass.
                                        if (CurrentUnit == I2CUnits.Last)
                                            enAutoPlugInDetect = true;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // With no connected I2C units the probe is armed on every idle tick.
                            enAutoPlugInDetect = true;
                            return;
                        }

                        #endregion Normal
                    }
                    // Same deadlines as the Modbus scheduler; only a normal timeout flags
                    // CurrentUnit.
                    switch (TimeOutMode)
                    {
                        case TimeOutMode_t.Recan:
                            if ((DateTime.Now - _start).TotalMilliseconds > 30)
                                RxIf = true;
                            break;

                        case TimeOutMode_t.AutoPlugIn:
                            if ((DateTime.Now - _start).TotalMilliseconds > 20)
                                RxIf = true;
                            break;

                        case TimeOutMode_t.cmdFlags:
                            if ((DateTime.Now - _start).TotalMilliseconds > cmdFlags.CommmadWaitTime)
                                RxIf = true;
                            break;

                        case TimeOutMode_t.Nornal:
                        default:
                            if ((DateTime.Now - _start).TotalMilliseconds > CommandTimeOff)
                            {
                                if (CurrentUnit != null)
                                    CurrentUnit.Value.TimeOutFlag = true;
                                RxIf = true;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    WriteError("I2C Timer Tick => " + ex.ToString() + "," + e.ToString());
                }
            };
        }

        private void I2C_DataRecieved(object sender, EventArgs e)
        {
            try
            {
                // I2C_dataRecieveFunc returns a frame only once one is complete; until then RxIf
                // stays false and the timeout switch governs the wait.
                var output = I2C_dataRecieveFunc();
                if (output is I2C_Master_T)
                {
                    I2C_Master_T frame = (I2C_Master_T)output;
                    I2C_CMD(frame);
                    RxIf = true;
                }
            }
            catch (Exception ex)
            {
                WriteError("I2C Data Recieved => " + ex.ToString() + "," + e.ToString());
            }
        }

        #endregion [I2C]
    }
}
