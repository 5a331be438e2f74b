/*
 * Holds the interface text sections and writes a default language file, and runs a framed serial
 * protocol for talking to I2C sensor units. The public I2C_* methods set RecievedCommandMode and
 * send a request through I2C_write or I2C_read, which store the expected reply in i2C_Masterbox.
 * I2C_dataRecieveFunc then checks incoming bytes against that stored request, continuing across
 * calls, and returns a frame once the CRC matches. I2C_CMD applies that frame to the matching unit
 * according to RecievedCommandMode. Both directions share one CRC-16 routine, and measurements are
 * appended to the record through I2CRecordFunction.
 */
using IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DalroZo.Libraries.ObservableClass;
using System.Windows.Media;
using System.IO;
using Files;
using System.Windows.Threading;
using DalroZo.Libraries;
using MelteTia.UserControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Media;

namespace MelteTia.Models
{
    public partial class TerminalCore : System.ComponentModel.INotifyPropertyChanged
    {
        public partial class LanguageClass
        {

            public PFile File { set; get; }
            public MainWindow_t MainWindow { set; get; }
            public Continuous_t Continuous { get; set; }
            public AT_t AT { set; get; }
            public Setting_t Setting { set; get; }
            public Modbus_t Modbus { set; get; }
            public I2C_t I2C { get; set; }
            /// <summary>
            /// Starts from default texts and makes sure the Language folder exists. It then loads
            /// FileName if the PFile can open it; otherwise it writes a fresh file of defaults
            /// under that name.
            /// </summary>
            public LanguageClass(string FileName)
            {
                MainWindow = new MainWindow_t();
                Setting = new Setting_t();
                Continuous = new Continuous_t();
                AT = new AT_t();
                Modbus = new Modbus_t();
                I2C = new I2C_t();
                // The fixed path is only the starting one; the open call below is made with
                // FileName.
                File = new PFile("Language/eng.sub");
                // Created before any open or save, so files under the relative Language folder can
                // be written.
                if (!Directory.Exists("Language"))
                    Directory.CreateDirectory("Language");
                if (File.OpenFile(FileName))
                    OpenFile(FileName);
                else
                    CreateFile(FileName);
            }
            /// <summary>
            /// Same defaults and folder setup as the other constructor, but no file is read or
            /// written.
            /// </summary>
            public LanguageClass()
            {
                MainWindow = new MainWindow_t();
                Setting = new Setting_t();
                Continuous = new Continuous_t();
                AT = new AT_t();
                Modbus = new Modbus_t();
                I2C = new I2C_t();
                File = new PFile("Language/eng.sub");
                if (!Directory.Exists("Language"))
                    Directory.CreateDirectory("Language");
            }
            /// <summary>
            /// Resets every section to its defaults and saves them as six lists: Setting, Modbus,
            /// I2C, AT, Continuous and MainWindow. The key strings used here are the names stored
            /// in the file, so changing a key changes the file layout.
            /// </summary>
            public void CreateFile(string FileName)
            {
                MainWindow = new MainWindow_t();
                Setting = new Setting_t();
                Continuous = new Continuous_t();
                AT = new AT_t();
                Modbus = new Modbus_t();
                I2C = new I2C_t();
                // A new PFile replaces anything already loaded, so the lists below are built on a
                // fresh object.
                File = new PFile(FileName);

                File.AddList("Setting");
                File["Setting"].AddData("MainTitle", Setting.MainTitle);
                File["Setting"].AddData("Connection", Setting.Connection.MainTitle);
                File["Setting"].AddData("DataRecord", Setting.DataRecord.MainTitle);
                File["Setting"].AddData("RecordPeriod", Setting.DataRecord.Period);
                File["Setting"].AddData("RecordLocation", Setting.DataRecord.Location);
                File["Setting"].AddData("RecordEdit", Setting.DataRecord.Edit);
                File["Setting"].AddData("RecordOpenFilePopup", Setting.DataRecord.OpenFilePopup);
                File["Setting"].AddData("Display", Setting.Display.MainTitle);
                File["Setting"].AddData("DisplayLanguage", Setting.Display.Language);
                File["Setting"].AddData("Modbus", Setting.Modbus.MainTitle);
                File["Setting"].AddData("ModbusEnTemp", Setting.Modbus.EnTemp);
                File["Setting"].AddData("ModbusAutoPlugIn", Setting.Modbus.AutoPlugIn);
                File["Setting"].AddData("ModbusDetectionBaudRate", Setting.Modbus.DetectBaudRate);
                File["Setting"].AddData("ModbusMaxAddress", Setting.Modbus.MaxAddress);
                File["Setting"].AddData("Modbus_PopUp_EnTemp", Setting.Modbus.PopUp.EnTemp);
                File["Setting"].AddData("Modbus_PopUp_EnAutoPlugIn", Setting.Modbus.PopUp.EnAutoPlugIn);
                File["Setting"].AddData("Modbus_PopUp_DetectBaudRate", Setting.Modbus.PopUp.DetectBaudRate);
                File["Setting"].AddData("Modbus_PopUp_MaxAddress", Setting.Modbus.PopUp.MaxAddress);
                File["Setting"].AddData("ButtonDefault", Setting.Button.Default);
                File["Setting"].AddData("DefaultPopUp", Setting.Button.DefaultPopUp);
                File["Setting"].AddData("COMVerifyText_Connected", Setting.COMVerifyText.Connected);
                File["Setting"].AddData("COMVerifyText_ConnectFail", Setting.COMVerifyText.ConnectFail);
                File["Setting"].AddData("COMVerifyText_SelectCOM", Setting.COMVerifyText.SelectCOM);

                File.AddList("Modbus");
                File["Modbus"].AddData("Podcast", Modbus.Podcast);
                File["Modbus"].AddData("Scan", Modbus.Scan);
                File["Modbus"].AddData("ReScan", Modbus.ReScan);
                File["Modbus"].AddData("Address", Modbus.Address);
                File["Modbus"].AddData("Measurement", Modbus.Measurement);
                File["Modbus"].AddData("Display", Modbus.Display);
                File["Modbus"].AddData("BaudRate", Modbus.BaudRate);
                File["Modbus"].AddData("Temperature", Modbus.Temp);
                File["Modbus"].AddData("AC", Modbus.AC);
                File["Modbus"].AddData("DC", Modbus.DC);
                File["Modbus"].AddData("ChangeTo", Modbus.ChangeTo);
                File["Modbus"].AddData("Current", Modbus.Current);
                File["Modbus"].AddData("FactoryReset", Modbus.FactoryReset);
                File["Modbus"].AddData("Finished", Modbus.Finished);
                File["Modbus"].AddData("Next", Modbus.Next);
                File["Modbus"].AddData("Zeroing", Modbus.Zeroing);
                File["Modbus"].AddData("MessageBox_FactoryReset", Modbus.MessageBox.FactoryReset);
                File["Modbus"].AddData("Repower", Modbus.Repower);
                File["Modbus"].AddData("AC_Popup", Modbus.PopUp.AC);
                File["Modbus"].AddData("DC_Popup", Modbus.PopUp.DC);
                File["Modbus"].AddData("Zeroing_Popup", Modbus.PopUp.Zeroing);
                File["Modbus"].AddData("ChangeTo_Popup", Modbus.PopUp.ChangeTo);
                File["Modbus"].AddData("FactoryReset_Popup", Modbus.PopUp.FactoryReset);
                File["Modbus"].AddData("Rescan_Popup", Modbus.PopUp.ReScan);
                File["Modbus"].AddData("Address_Popup", Modbus.PopUp.Address);
                File["Modbus"].AddData("Color_Popup", Modbus.PopUp.Color);
                File["Modbus"].AddData("Setting_Popup", Modbus.PopUp.Setting);
                File["Modbus"].AddData("Expend_Popup", Modbus.PopUp.Expend);
                File["Modbus"].AddData("Podcast_Popup", Modbus.PopUp.Podcast);
                File["Modbus"].AddData("RemoveGuide_MainTitle", Modbus.Remove.MainTitle);
                File["Modbus"].AddData("RemoveGuide_SubTitle", Modbus.Remove.SubTitle);
                File["Modbus"].AddData("PlugInGuide_MainTitle", Modbus.PlugIn.MainTitle);
                File["Modbus"].AddData("PlugInGuide_SubTitle", Modbus.PlugIn.SubTitle);
                File["Modbus"].AddData("PlugInGuide_Caution", Modbus.PlugIn.Caution);

                File.AddList("I2C");
                File["I2C"].AddData("Podcast", I2C.Podcast);
                File["I2C"].AddData("Scan", I2C.Scan);
                File["I2C"].AddData("ReScan", I2C.ReScan);
                File["I2C"].AddData("Address", I2C.Address);
                File["I2C"].AddData("Measurement", I2C.Measurement);
                File["I2C"].AddData("Display", I2C.Display);
                File["I2C"].AddData("Temperature", I2C.Temp);
                File["I2C"].AddData("ChangeTo", I2C.ChangeTo);
                File["I2C"].AddData("Current", I2C.Current);
                File["I2C"].AddData("Current2", I2C.Current2);
                File["I2C"].AddData("FactoryReset", I2C.FactoryReset);
                File["I2C"].AddData("Finished", I2C.Finished);
                File["I2C"].AddData("Next", I2C.Next);
                File["I2C"].AddData("Zeroing", I2C.Zeroing);
                File["I2C"].AddData("MessageBox_FactoryReset", I2C.MessageBox.FactoryReset);
                File["I2C"].AddData("Zeroing_Popup", I2C.PopUp.Zeroing);
                File["I2C"].AddData("ChangeTo_Popup", I2C.PopUp.ChangeTo);
                File["I2C"].AddData("FactoryReset_Popup", I2C.PopUp.FactoryReset);
                File["I2C"].AddData("Rescan_Popup", I2C.PopUp.ReScan);
                File["I2C"].AddData("Address_Popup", I2C.PopUp.Address);
                File["I2C"].AddData("Color_Popup", I2C.PopUp.Color);
                File["I2C"].AddData("Setting_Popup", I2C.PopUp.Setting);
                File["I2C"].AddData("Expend_Popup", I2C.PopUp.Expend);
                File["I2C"].AddData("Podcast_Popup", I2C.PopUp.Podcast);
                File["I2C"].AddData("RemoveGuide_MainTitle", I2C.Remove.MainTitle);
                File["I2C"].AddData("RemoveGuide_SubTitle", I2C.Remove.SubTitle);
                File["I2C"].AddData("PlugInGuide_MainTitle", I2C.PlugIn.MainTitle);
                File["I2C"].AddData("PlugInGuide_SubTitle", I2C.PlugIn.SubTitle);
                File["I2C"].AddData("PlugInGuide_Caution", I2C.PlugIn.Caution);
                File["I2C"].AddData("DemoBoardDetection_MainTitle", I2C.DemoBoardDetection.MainTitle);
                File["I2C"].AddData("DemoBoardDetection_SubTitle", I2C.DemoBoardDetection.SubTitle);

                File.AddList("AT");
                File["AT"].AddData("MainTitle", AT.MainTitle);
                File["AT"].AddData("Reset", AT.Reset);
                File["AT"].AddData("Trigger", AT.Trigger);
                File["AT"].AddData("BaudRate", AT.BaudRate);
                File["AT"].AddData("SaveData", AT.SaveData);
                File["AT"].AddData("PopUp_Record", AT.PopUp.Record);
                File["AT"].AddData("PopUp_Reset", AT.PopUp.Reset);
                File["AT"].AddData("PopUp_SaveData", AT.PopUp.SaveData);
                File["AT"].AddData("PopUp_Trigger", AT.PopUp.Trigger);
                File["AT"].AddData("PopUp_BaudRate", AT.PopUp.BaudRate);
                File["AT"].AddData("PopUp_Mode", AT.PopUp.Mode);
                File["AT"].AddData("Repower", AT.Repower);

                File.AddList("Continuous");
                File["Continuous"].AddData("MainTitle", Continuous.MainTitle);
                File["Continuous"].AddData("Reset", Continuous.Reset);
                File["Continuous"].AddData("PopUp_Record", Continuous.PopUp.Record);
                File["Continuous"].AddData("PopUp_Reset", Continuous.PopUp.Reset);

                File.AddList("MainWindow");
                File["MainWindow"].AddData("MainTitle", MainWindow.MainTitle);
                File["MainWindow"].AddData("button_Continuous", MainWindow.Button.Continuous);
                File["MainWindow"].AddData("button_ATCommand", MainWindow.Button.AT);
                File["MainWindow"].AddData("button_Modbus", MainWindow.Button.Modbus);
                File["MainWindow"].AddData("button_I2C", MainWindow.Button.I2C);
                File["MainWindow"].AddData("button_Setting", MainWindow.Button.Setting);
                File["MainWindow"].AddData("button_Web", MainWindow.Button.Web);
                File["MainWindow"].AddData("button_Guide", MainWindow.Button.Guide);
                File["MainWindow"].AddData("MessageBox_COMERR_Title", MainWindow.MessageBox.COMErr_Title);
                File["MainWindow"].AddData("MessageBox_COMERR_Discription", MainWindow.MessageBox.COMErr_Discription);
                File["MainWindow"].AddData("MainWindow_COMDectection_button_Skip", MainWindow.COMDectection.button_Skip);
                File["MainWindow"].AddData("MainWindow_COMDectection_button_Retry", MainWindow.COMDectection.button_Retry);
                File["MainWindow"].AddData("MainWindow_COMDectection_FailDiscription", MainWindow.COMDectection.FailDiscription);
                File["MainWindow"].AddData("COMDectection_MainTitle", MainWindow.COMDectection.MainTitle);
                // Saved only after all six lists have been filled.
                File.SaveFile(FileName);
            }
        }

        #region "Methods"
        /// <summary>
        /// Matches received bytes against the reply expected for i2C_Masterbox, using SlaveCheck as
        /// the state. State 0 waits for 0x01, and states 1 to 4 require the stored function,
        /// address, start index and data count. State 5 collects dataCount bytes of a read, state 6
        /// checks that a write echoes the sent data, and states 8 and 9 compare the CRC low and
        /// high bytes. SlaveCheck, CrcCal and i2creadI are fields, so a frame split across several
        /// receive chunks continues on the next call. Returns null unless a whole valid frame ends
        /// in this chunk.
        /// </summary>
        private object I2C_dataRecieveFunc()
        {
            try
            {


                // Holds only the bytes delivered by this call; earlier bytes of the frame are kept
                // in the state fields.
                byte[] RxByte = port.BytesRecieved;
                for (int I = 0; I < RxByte.Length; I++)
                {
                    switch (SlaveCheck)
                    {
                        case 0:
                            // Any mismatched byte sends the parser back to this state, so it
                            // resynchronizes on the next 0x01.
                            if (RxByte[I] == 0x01)
                            {
                                SlaveCheck = 1;
                                // The CRC starts at 65535 (0xFFFF) and folds in every frame byte
                                // except the two CRC bytes, the same way I2C_write and I2C_read
                                // compute it for sending.
                                this.CrcCal = CRC(65535, RxByte[I]);
                                timer.Start();
                            }
                            else
                            {
                                SlaveCheck = 0;
                            }
                            break;
                        case 1:
                            // For a write to address 0, I2C_write stores function 0x01 and address
                            // 0x04, so the reply is expected to carry those two values here.
                            if (RxByte[I] == this.i2C_Masterbox.func)
                            {
                                SlaveCheck = 2;
                                this.CrcCal = CRC(this.CrcCal, RxByte[I]);
                            }
                            else
                            {
                                SlaveCheck = 0;
                            }
                            break;
                        case 2:
                            if (RxByte[I] == this.i2C_Masterbox.addr)
                            {
                                SlaveCheck = 3;
                                this.CrcCal = CRC(this.CrcCal, RxByte[I]);
                            }
                            else
                            {
                                SlaveCheck = 0;
                            }
                            break;
                        case 3:
                            if (RxByte[I] == this.i2C_Masterbox.startIndex)
                            {
                                SlaveCheck = 4;
                                this.CrcCal = CRC(this.CrcCal, RxByte[I]);
                            }
                            else
                            {
                                SlaveCheck = 0;
                            }
                            break;

                        case 4:
                            if (RxByte[I] == this.i2C_Masterbox.dataCount)
                            {
                                i2creadI = 0;
                                // The stored function decides the payload handling. A 0x03 read
                                // reply carries new data, while 0x06 and 0x01 write replies echo
                                // the sent bytes; any other function abandons the frame.
                                if (this.i2C_Masterbox.func == 0x03)
                                {
                                    SlaveCheck = 5;
                                }
                                else if (this.i2C_Masterbox.func == 0x06 || this.i2C_Masterbox.func == 0x01)
                                {
                                    SlaveCheck = 6;
                                }
                                else
                                {
                                    SlaveCheck = 0;
                                }
                                this.CrcCal = CRC(this.CrcCal, RxByte[I]);
                            }
                            else
                            {
                                SlaveCheck = 0;
                            }
                            break;
                        // Example: I2CReadMeasure stores dataCount 0x0C, so 12 payload bytes are
                        // appended here before the state moves to 8. The whole reply is 01 03 addr
                        // 04 0C, then 12 data bytes and two CRC bytes, 19 bytes in all.
                        case 5:
                            if (this.i2creadI < this.i2C_Masterbox.dataCount)
                            {
                                this.CrcCal = CRC(this.CrcCal, RxByte[I]);
                                this.i2C_Masterbox.data.AddLast(RxByte[I]);
                            }
                            this.i2creadI++;
                            if (this.i2creadI >= this.i2C_Masterbox.dataCount)
                            {
                                SlaveCheck = 8;
                            }
                            break;

                        case 6:
                            if (this.i2creadI < this.i2C_Masterbox.dataCount)
                            {
                                // A differing echo byte drops the frame. This break leaves only
                                // the switch, so the loop goes on with the next byte in state 0.
                                if (this.i2C_Masterbox.data.ElementAt(this.i2creadI) != RxByte[I])
                                {
                                    SlaveCheck = 0;
                                    break;
                                }

                                this.CrcCal = CRC(this.CrcCal, RxByte[I]);
                            }
                            this.i2creadI++;
                            if (this.i2creadI >= this.i2C_Masterbox.dataCount)
                            {
                                SlaveCheck = 8;
                            }
                            break;
                        case 8:
                            // GetBytes gives the CRC in machine byte order. I2C_write and I2C_read
                            // append index 0 then index 1 the same way, so the sent and checked
                            // orders agree.
                            this.i2cCalByte = BitConverter.GetBytes(CrcCal);
                            if (this.i2cCalByte[0] == RxByte[I])
                            {
                                SlaveCheck = 9;
                            }
                            else
                            {
                                SlaveCheck = 0;
                            }
                            break;
                        case 9:
                            if (this.i2cCalByte[1] == RxByte[I])
                            {
                                SlaveCheck = 0;
                                // Every fully valid reply sets the demo board flag. Returning here
                                // ends the loop, so bytes after the CRC in the same chunk are not
                                // examined in this call.
                                _DemoBoardDetectionFlag.Object = true;
                                return new I2C_Master_T(this.i2C_Masterbox);
                            }
                            else
                            {
                                SlaveCheck = 0;
                            }
                            break;
                        default:
                            break;
                    }
                }
                return null;
            }
            catch (Exception E)
            {
                // Errors are logged and reported like an incomplete frame, as null.
                WriteError("I2C Data Recieved Func => " + E.ToString());
                return null;
            }
        }
        /// <summary>
        /// Applies a parsed reply. During a rescan or auto plug-in, a reply whose first data byte
        /// equals its address registers a new unit. The reply is then read according to
        /// RecievedCommandMode, which the request method that sent it has set. Exceptions are
        /// logged rather than thrown.
        /// </summary>
        private void I2C_CMD(I2C_Master_T data)
        {
            try
            {


                byte[] DataArray = data.data.ToArray();
                // A rescan only collects units; it returns before any command-mode handling.
                if (_I2CRescanFlag.Object == true)
                {
                    if (DataArray[0] == data.addr)
                    {
                        ModbusUnit NewUnit = new ModbusUnit(data.addr);
                        // An address already in I2CUnits leaves the list unchanged and ends the
                        // call.
                        foreach (var item in this.I2CUnits)
                        {
                            if (item.Addr == NewUnit.Addr)
                            {
                                return;
                            }
                        }
                        this.I2CUnits.AddLast(NewUnit);
                        OnModbusUnitListPropertyChanged(NewUnit, "");
                        NewUnit.Prototype = Prototype_t.DWCS_Sonix;
                    }
                    return;
                }
                else if (this.AutoPlugInFlag == true)
                {
                    // Unlike the rescan branch, auto plug-in falls through, so the same reply is
                    // also handled by command mode below.
                    if (DataArray[0] == data.addr)
                    {
                        ModbusUnit NewUnit = new ModbusUnit(data.addr);
                        foreach (var item in this.I2CUnits)
                        {
                            if (item.Addr == NewUnit.Addr)
                            {
                                return;
                            }
                        }
                        // Collects the addresses in use before the new unit is added. The first
                        // AddrCombo entry not among them is queued as the target of a
                        // ChangeAddress mission.
                        HashSet<byte> addresses = new HashSet<byte>(this.I2CUnits.Select(existing => existing.Addr));
                        foreach (var item in AddrCombo)
                        {
                            if (addresses.Contains(item) == false)
                            {
                                this.cmdFlags.AddMisson(0x53, CommandMode_t.ChangeAddress, item);
                                break;
                            }
                        }
                        this.I2CUnits.AddLast(NewUnit);
                        OnModbusUnitListPropertyChanged(NewUnit, "");
                        NewUnit.Prototype = Prototype_t.DWCS_Sonix;
                    }
                }
                // Replies from addresses not in the unit list are ignored.
                ModbusUnit unit = this.FindUnit(data.addr);
                if (unit == null)
                {
                    return;
                }

                // RecievedCommandMode is set by the public I2C_* method just before its request
                // goes out, so it describes the last request, not anything carried in the reply.
                switch (this.RecievedCommandMode)
                {
                    case CommandMode_t.Current:
                        double[] TempVal = new double[3];
                        // Only a full 12-byte reply of three 4-byte values is accepted, matching
                        // the 0x0C count sent by I2CReadMeasure.
                        if (DataArray.Length != 12) return;
                        for (int I = 0; I < 3; I++)
                        {
                            byte[] tempArray = new byte[4];
                            Array.Copy(DataArray, I * 4, tempArray, 0, 4);
                            TempVal[I] = ByteArrayToDouble(tempArray, 1.0);
                        }
                        // Scaling example: if the first value decodes to 253 it becomes 25.3 for
                        // temperature, and a second value of 1500 becomes 1.5 for DC current. The
                        // third value is AC current with the same 0.001 factor.
                        TempVal[0] *= 0.1;
                        TempVal[1] *= 0.001;
                        TempVal[2] *= 0.001;
                        // Value1 gets DC current, Value2 AC current and Value3 temperature, the
                        // order I2CRecordFunction writes them in.
                        unit.Value3.Object = new SignedCurrent(SignedCurrent.Sign_t.TEMP, TempVal[0]);
                        unit.Value2.Object = new SignedCurrent(SignedCurrent.Sign_t.ACA, TempVal[2]);
                        unit.Value1.Object = new SignedCurrent(SignedCurrent.Sign_t.DCA, TempVal[1]);
                        this.I2CRecordFunction(unit);
                        break;
                    case CommandMode_t.ReadState:
                        unit.Prototype = Prototype_t.DWCS_Sonix;
                        // A state byte of 1 or 3 switches the unit to measuring, and 0 switches it
                        // to WriteState; both mark it connected. A value of 2 changes nothing, and
                        // any other value marks the unit timed out.
                        if (DataArray[0] == 1 || DataArray[0] == 3)
                        {
                            unit.CommandMode = CommandMode_t.Current;
                            unit.IsConnected.Object = SenserUnit.Status_t.Connected;
                        }
                        else if (DataArray[0] == 0)
                        {
                            unit.CommandMode = CommandMode_t.WriteState;
                            unit.IsConnected.Object = SenserUnit.Status_t.Connected;
                        }
                        else if (DataArray[0] != 2)
                        {
                            unit.TimeOutFlag = true;
                        }
                        break;
                    case CommandMode_t.ChangeAddress:
                        if (DataArray.Length != 0)
                        {
                            // The reply's first byte is the new address. The event receives a
                            // two-byte array of the old address then the new one as its sender.
                            unit.Addr = DataArray[0];
                        }
                        if (this.I2CSlaveAddressChanged != null)
                        {
                            this.I2CSlaveAddressChanged(new byte[2] { data.addr, DataArray[0] }, EventArgs.Empty);
                        }
                        break;
                    case CommandMode_t.Reset:
                        break;
                    case CommandMode_t.WriteState:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception E)
            {
                WriteError("I2C CMD => " + E.ToString());
            }
        }
        /// <summary>
        /// Writes one record line for the unit when its RecordFlag is set, but only if all three
        /// values are finite. A NaN or infinite value returns early and leaves the flag set for a
        /// later reading.
        /// </summary>
        private void I2CRecordFunction(ModbusUnit unit)
        {
            if (Double.IsNaN(unit.Value1.Object.Current) || Double.IsInfinity(unit.Value1.Object.Current))
                return;
            if (Double.IsNaN(unit.Value2.Object.Current) || Double.IsInfinity(unit.Value2.Object.Current))
                return;
            if (Double.IsNaN(unit.Value3.Object.Current) || Double.IsInfinity(unit.Value3.Object.Current))
                return;
            if (unit.RecordFlag == true)
            {
                // Cleared before writing, so one set flag produces at most one line, even if the
                // write throws.
                unit.RecordFlag = false;
                try
                {
                    // The yyy specifier prints the year with at least three digits. The full line
                    // is time, address, DC and AC current with three decimals, then temperature
                    // with one.
                    Record_Write(DateTime.Now.ToString("yyy/MM/dd HH:mm:ss.ff") + ",");
                    Record_WriteLine(unit.AddrText + "," + unit.Value1.Object.ToString("F3") + "," + unit.Value2.Object.ToString("F3") + "," + unit.Value3.Object.ToString("F1"));

                }
                catch (Exception E)
                {
                    WriteError("I2C Record => " + E.ToString());
                }
            }


        }
        /// <summary>
        /// Folds one byte into a running CRC-16 using the reflected 0xA001 polynomial, which is the
        /// Modbus RTU CRC when started at 0xFFFF. The byte is XORed into the low bits, then eight
        /// times the value shifts right and is XORed with 0xA001 whenever the bit shifted out was
        /// 1. For inputs below 0x10000 the result also stays below 0x10000.
        /// </summary>
        private uint CRC(uint a_temp_crc, byte Buff)
        {
            a_temp_crc = a_temp_crc ^ Buff;
            for (byte J = 0; J < 8; J++)
            {
                if ((a_temp_crc & 0x1) == 0x01)
                {
                    a_temp_crc = (a_temp_crc >> 1);
                    a_temp_crc = a_temp_crc ^ 0xA001;
                }
                else
                {
                    a_temp_crc = (a_temp_crc >> 1);
                }
            }
            return a_temp_crc;
        }
        /// <summary>
        /// Builds and sends a write frame: 0x01, function, address, start index, count, the count
        /// data bytes, then the CRC low byte first. data must hold at least dataCount bytes.
        /// Address 0 is sent as function 0x01 with 0x04 in the address byte, and any other address
        /// as function 0x06.
        /// </summary>
        private void I2C_write(byte addr, byte startIndex, byte dataCount, byte[] data)
        {
            uint CrcCal = 65535;
            if (addr == 0x00)
            {
                CrcCal = CRC(CrcCal, 0x01);
                CrcCal = CRC(CrcCal, 0x01);
                CrcCal = CRC(CrcCal, 0x04);
                CrcCal = CRC(CrcCal, startIndex);
                CrcCal = CRC(CrcCal, dataCount);
                for (int I = 0; I < dataCount; I++)
                {
                    CrcCal = CRC(CrcCal, data[I]);
                }
                // The expected reply is stored before the port write, so the receive parser can
                // match an echo that arrives at once.
                this.i2C_Masterbox = new I2C_Master_T(
                    0x01,
                    0x04,
                    startIndex,
                    dataCount,
                    data,
                    CrcCal);
                LinkedList<Byte> buffer = new LinkedList<Byte>();
                buffer.AddLast(0x01);
                buffer.AddLast(0x01);
                buffer.AddLast(0x04);
                buffer.AddLast(startIndex);
                buffer.AddLast(dataCount);
                for (int I = 0; I < dataCount; I++)
                {
                    buffer.AddLast(data[I]);
                }
                byte[] CrcCalByte = BitConverter.GetBytes(CrcCal);

                buffer.AddLast(CrcCalByte[0]);
                buffer.AddLast(CrcCalByte[1]);
                // _start is stamped just before each send.
                this._start = DateTime.Now;
                this.port.Write(buffer.ToArray());
                return;
            }



            // Example: I2C_WriteState(0x10) sends 01 06 10 03 01 02 followed by the two CRC bytes.
            CrcCal = CRC(CrcCal, 0x01);
            CrcCal = CRC(CrcCal, 0x06);
            CrcCal = CRC(CrcCal, addr);
            CrcCal = CRC(CrcCal, startIndex);
            CrcCal = CRC(CrcCal, dataCount);
            for (int I = 0; I < dataCount; I++)
            {
                CrcCal = CRC(CrcCal, data[I]);
            }
            this.i2C_Masterbox = new I2C_Master_T(
                0x06,
                addr,
                startIndex,
                dataCount,
                data,
                CrcCal);
            LinkedList<Byte> frame = new LinkedList<Byte>();
            frame.AddLast(0x01);
            frame.AddLast(0x06);
            frame.AddLast(addr);
            frame.AddLast(startIndex);
            frame.AddLast(dataCount);
            for (int I = 0; I < dataCount; I++)
            {
                frame.AddLast(data[I]);
            }
            byte[] crcBytes = BitConverter.GetBytes(CrcCal);

            frame.AddLast(crcBytes[0]);
            frame.AddLast(crcBytes[1]);
            this._start = DateTime.Now;
            this.port.Write(frame.ToArray());
        }
        /// <summary>
        /// Builds a seven-byte read request, 01 03 addr start count then the CRC low and high
        /// bytes. Address 0 sends nothing and leaves i2C_Masterbox as it was.
        /// </summary>
        private void I2C_read(byte addr, byte startIndex, byte dataCount)
        {
            uint CrcCal = 65535;
            if (addr == 0x00)
            {
                return;
            }

            CrcCal = CRC(CrcCal, 0x01);
            CrcCal = CRC(CrcCal, 0x03);
            CrcCal = CRC(CrcCal, addr);
            CrcCal = CRC(CrcCal, startIndex);
            CrcCal = CRC(CrcCal, dataCount);
            this.i2C_Masterbox = new I2C_Master_T(
                0x03,
                addr,
                startIndex,
                dataCount,
                CrcCal);
            LinkedList<Byte> buffer = new LinkedList<Byte>();
            buffer.AddLast(0x01);
            buffer.AddLast(0x03);
            buffer.AddLast(addr);
            buffer.AddLast(startIndex);
            buffer.AddLast(dataCount);
            byte[] CrcCalByte = BitConverter.GetBytes(CrcCal);

            buffer.AddLast(CrcCalByte[0]);
            buffer.AddLast(CrcCalByte[1]);
            this._start = DateTime.Now;
            this.port.Write(buffer.ToArray());
        }
        /// <summary>
        /// Each public request resets RxIf and sets RecievedCommandMode before sending, so I2C_CMD
        /// reads the reply in the right mode. This one writes 0x02 at start index 0x03, the index
        /// I2C_ReadState reads.
        /// </summary>
        public void I2C_WriteState(byte addr)
        {
            this.RxIf = false;
            this.RecievedCommandMode = CommandMode_t.WriteState;
            I2C_write(addr,
                0x03,
                0x01,
                new byte[1]
                {
                    0x02
                });
        }
        /// <summary>
        /// Writes Newaddr at start index 0x01; with addr 0 it goes out as the function 0x01 frame.
        /// </summary>
        public void I2C_WriteAddr(byte addr, byte Newaddr)
        {
            this.RxIf = false;
            this.RecievedCommandMode = CommandMode_t.ChangeAddress;
            I2C_write(addr,
                0x01,
                0x01,
                new byte[1]
                {
                    Newaddr
                });
        }
        /// <summary>
        /// Writes 0x01 at start index 0x02.
        /// </summary>
        public void I2C_Reset(byte addr)
        {
            this.RxIf = false;
            this.RecievedCommandMode = CommandMode_t.Reset;
            I2C_write(addr,
                0x02,
                0x01,
                new byte[1]
                {
                    0x01,
                });
        }
        /// <summary>
        /// Reads one byte at start index 0x03, which the ReadState case of I2C_CMD maps to a
        /// command mode.
        /// </summary>
        public void I2C_ReadState(byte addr)
        {
            this.RxIf = false;
            this.RecievedCommandMode = CommandMode_t.ReadState;
            I2C_read(addr,
                0x03,
                0x01);
        }
        /// <summary>
        /// Reads 12 bytes from start index 0x04: the three 4-byte values decoded in the Current
        /// case of I2C_CMD.
        /// </summary>
        public void I2CReadMeasure(byte addr)
        {
            this.RxIf = false;
            this.RecievedCommandMode = CommandMode_t.Current;
            I2C_read(addr,
                0x04,
                0x0C);
        }
        #endregion
    }
}
