/*
 * Fills the nested LanguageClass's display strings from a language file by reading two-level
 * entries, a section name ("Setting", "Modbus", "I2C", "AT", "Continuous" or "MainWindow")
 * followed by an entry name, through the File object's indexer. OpenFile first asks File to open
 * the given name and only then copies the entries, one by one and in a fixed order, inside a
 * single try block. The result is a bool: false if the open fails or any read or cast throws, true
 * when every assignment completes. A failure part-way leaves the properties assigned before it
 * holding the new text and the rest holding their previous values.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;
using System.Windows.Media;
using System.Windows;
using System.Windows.Forms;
using DalroZo;

namespace MelteTia.Models
{
    public partial class TerminalCore : INotifyPropertyChanged
    {
        public partial class LanguageClass
        {
            /// <summary>
            /// Returns true only when File.OpenFile(FileName) returns true and every lookup below
            /// completes; on any failure it returns false and lets no exception escape from the
            /// copying block.
            /// </summary>
            public bool OpenFile(string FileName)
            {
                // This call sits outside the try, so an exception thrown while opening is not
                // caught here and reaches the caller, while a false result skips all assignments
                // and leaves every property untouched.
                if (File.OpenFile(FileName))
                {
                    // One try covers every assignment, so the first entry that cannot be read or
                    // cast ends the whole load at that point.
                    try
                    {
                        // The Setting group takes its texts from the "Setting" section, with group
                        // titles read from entries named after the group, e.g. "Connection" and
                        // "DataRecord".
                        this.Setting.MainTitle = (string)File["Setting"]["MainTitle"].Value;
                        
                        this.Setting.Connection.MainTitle = (string)File["Setting"]["Connection"].Value;

                        this.Setting.DataRecord.MainTitle = (string)File["Setting"]["DataRecord"].Value;
                        // Record-related entries carry a "Record" prefix in the file while the
                        // properties drop it, e.g. "RecordPeriod" goes to DataRecord.Period.
                        this.Setting.DataRecord.Period = (string)File["Setting"]["RecordPeriod"].Value;
                        this.Setting.DataRecord.Location = (string)File["Setting"]["RecordLocation"].Value;
                        this.Setting.DataRecord.Edit = (string)File["Setting"]["RecordEdit"].Value;
                        this.Setting.DataRecord.OpenFilePopup = (string)File["Setting"]["RecordOpenFilePopup"].Value;

                        this.Setting.Display.MainTitle = (string)File["Setting"]["Display"].Value;
                        // "DisplayLanguage" is read as text like every other entry here; it is
                        // stored as a string, not interpreted.
                        this.Setting.Display.Language = (string)File["Setting"]["DisplayLanguage"].Value;

                        this.Setting.Modbus.MainTitle = (string)File["Setting"]["Modbus"].Value;

                        // The key names differ from the property names here:
                        // "ModbusDetectionBaudRate" fills DetectBaudRate, and the others keep
                        // their name after the "Modbus" prefix.
                        this.Setting.Modbus.EnTemp = (string)File["Setting"]["ModbusEnTemp"].Value;
                        this.Setting.Modbus.AutoPlugIn = (string)File["Setting"]["ModbusAutoPlugIn"].Value;
                        this.Setting.Modbus.DetectBaudRate = (string)File["Setting"]["ModbusDetectionBaudRate"].Value;
                        this.Setting.Modbus.MaxAddress = (string)File["Setting"]["ModbusMaxAddress"].Value;

                        // Pop-up texts use the "Modbus_PopUp_" prefix in the file but go into
                        // Setting.Modbus.PopUp, a separate group from the plain labels above.
                        this.Setting.Modbus.PopUp.EnTemp = (string)File["Setting"]["Modbus_PopUp_EnTemp"].Value;
                        this.Setting.Modbus.PopUp.EnAutoPlugIn = (string)File["Setting"]["Modbus_PopUp_EnAutoPlugIn"].Value;
                        this.Setting.Modbus.PopUp.DetectBaudRate = (string)File["Setting"]["Modbus_PopUp_DetectBaudRate"].Value;
                        this.Setting.Modbus.PopUp.MaxAddress = (string)File["Setting"]["Modbus_PopUp_MaxAddress"].Value;

                        // "DefaultPopUp" has no "Button" prefix in the file although it fills
                        // Setting.Button.DefaultPopUp.
                        this.Setting.Button.Default = (string)File["Setting"]["ButtonDefault"].Value;
                        this.Setting.Button.DefaultPopUp = (string)File["Setting"]["DefaultPopUp"].Value;

                        // Key names repeat the property path with an underscore, e.g.
                        // "COMVerifyText_Connected" goes to Setting.COMVerifyText.Connected.
                        this.Setting.COMVerifyText.Connected = (string)File["Setting"]["COMVerifyText_Connected"].Value;
                        this.Setting.COMVerifyText.ConnectFail = (string)File["Setting"]["COMVerifyText_ConnectFail"].Value;
                        this.Setting.COMVerifyText.SelectCOM = (string)File["Setting"]["COMVerifyText_SelectCOM"].Value;

                        // From here the "Modbus" section fills the Modbus screen group; most keys
                        // match the property name exactly.
                        this.Modbus.Podcast= (string)File["Modbus"]["Podcast"].Value;
                        this.Modbus.Scan = (string)File["Modbus"]["Scan"].Value;
                        this.Modbus.ReScan = (string)File["Modbus"]["ReScan"].Value;
                        this.Modbus.Address = (string)File["Modbus"]["Address"].Value;
                        this.Modbus.Measurement = (string)File["Modbus"]["Measurement"].Value;
                        this.Modbus.Display = (string)File["Modbus"]["Display"].Value;
                        this.Modbus.BaudRate = (string)File["Modbus"]["BaudRate"].Value;
                        // The key is "Temperature" but the property is Temp, so renaming either
                        // side needs both to be kept in step.
                        this.Modbus.Temp = (string)File["Modbus"]["Temperature"].Value;
                        this.Modbus.AC = (string)File["Modbus"]["AC"].Value;
                        this.Modbus.DC = (string)File["Modbus"]["DC"].Value;
                        this.Modbus.ChangeTo = (string)File["Modbus"]["ChangeTo"].Value;
                        this.Modbus.Current = (string)File["Modbus"]["Current"].Value;
                        this.Modbus.FactoryReset = (string)File["Modbus"]["FactoryReset"].Value;
                        this.Modbus.Finished = (string)File["Modbus"]["Finished"].Value;
                        this.Modbus.Next = (string)File["Modbus"]["Next"].Value;
                        this.Modbus.Zeroing = (string)File["Modbus"]["Zeroing"].Value;

                        // "Repower" comes after the message-box entry, so it is assigned only if
                        // "MessageBox_FactoryReset" was read without error.
                        this.Modbus.MessageBox.FactoryReset = (string)File["Modbus"]["MessageBox_FactoryReset"].Value;
                        this.Modbus.Repower = (string)File["Modbus"]["Repower"].Value;

                        // Pop-up entries use a "_Popup" suffix in this section, unlike the
                        // "Modbus_PopUp_" prefix used in "Setting", e.g. "AC_Popup" goes to
                        // Modbus.PopUp.AC.
                        this.Modbus.PopUp.AC = (string)File["Modbus"]["AC_Popup"].Value;
                        this.Modbus.PopUp.DC = (string)File["Modbus"]["DC_Popup"].Value;
                        this.Modbus.PopUp.Zeroing = (string)File["Modbus"]["Zeroing_Popup"].Value;
                        this.Modbus.PopUp.ChangeTo = (string)File["Modbus"]["ChangeTo_Popup"].Value;
                        this.Modbus.PopUp.FactoryReset = (string)File["Modbus"]["FactoryReset_Popup"].Value;
                        // The key text is "Rescan_Popup" while the property is ReScan; lookups use
                        // the text exactly as written here.
                        this.Modbus.PopUp.ReScan = (string)File["Modbus"]["Rescan_Popup"].Value;
                        this.Modbus.PopUp.Address = (string)File["Modbus"]["Address_Popup"].Value;
                        this.Modbus.PopUp.Color = (string)File["Modbus"]["Color_Popup"].Value;
                        this.Modbus.PopUp.Setting = (string)File["Modbus"]["Setting_Popup"].Value;
                        this.Modbus.PopUp.Expend = (string)File["Modbus"]["Expend_Popup"].Value;
                        this.Modbus.PopUp.Podcast = (string)File["Modbus"]["Podcast_Popup"].Value;

                        // The guide titles are flat entries whose prefix picks the group:
                        // "RemoveGuide_" fills Modbus.Remove and "PlugInGuide_" fills
                        // Modbus.PlugIn.
                        this.Modbus.Remove.MainTitle = (string)File["Modbus"]["RemoveGuide_MainTitle"].Value;
                        this.Modbus.Remove.SubTitle = (string)File["Modbus"]["RemoveGuide_SubTitle"].Value;

                        this.Modbus.PlugIn.MainTitle = (string)File["Modbus"]["PlugInGuide_MainTitle"].Value;
                        this.Modbus.PlugIn.SubTitle = (string)File["Modbus"]["PlugInGuide_SubTitle"].Value;
                        this.Modbus.PlugIn.Caution = (string)File["Modbus"]["PlugInGuide_Caution"].Value;

                        // The "I2C" section mirrors the Modbus keys but has no BaudRate, AC, DC or
                        // Repower entries and adds Current2 and DemoBoardDetection.
                        this.I2C.Podcast = (string)File["I2C"]["Podcast"].Value;
                        this.I2C.Scan = (string)File["I2C"]["Scan"].Value;
                        this.I2C.ReScan = (string)File["I2C"]["ReScan"].Value;
                        this.I2C.Address = (string)File["I2C"]["Address"].Value;
                        this.I2C.Measurement = (string)File["I2C"]["Measurement"].Value;
                        this.I2C.Display = (string)File["I2C"]["Display"].Value;
                        this.I2C.Temp = (string)File["I2C"]["Temperature"].Value;
                        this.I2C.ChangeTo = (string)File["I2C"]["ChangeTo"].Value;
                        this.I2C.Current = (string)File["I2C"]["Current"].Value;
                        // "Current2" is a separate entry from "Current", and each fills its own
                        // property.
                        this.I2C.Current2 = (string)File["I2C"]["Current2"].Value;
                        this.I2C.FactoryReset = (string)File["I2C"]["FactoryReset"].Value;
                        this.I2C.Finished = (string)File["I2C"]["Finished"].Value;
                        this.I2C.Next = (string)File["I2C"]["Next"].Value;
                        this.I2C.Zeroing = (string)File["I2C"]["Zeroing"].Value;

                        // The I2C pop-up group has no AC or DC entries, unlike the Modbus pop-up
                        // group.
                        this.I2C.MessageBox.FactoryReset = (string)File["I2C"]["MessageBox_FactoryReset"].Value;

                        this.I2C.PopUp.Zeroing = (string)File["I2C"]["Zeroing_Popup"].Value;
                        this.I2C.PopUp.ChangeTo = (string)File["I2C"]["ChangeTo_Popup"].Value;
                        this.I2C.PopUp.FactoryReset = (string)File["I2C"]["FactoryReset_Popup"].Value;
                        this.I2C.PopUp.ReScan = (string)File["I2C"]["Rescan_Popup"].Value;
                        this.I2C.PopUp.Address = (string)File["I2C"]["Address_Popup"].Value;
                        this.I2C.PopUp.Color = (string)File["I2C"]["Color_Popup"].Value;
                        this.I2C.PopUp.Setting = (string)File["I2C"]["Setting_Popup"].Value;
                        this.I2C.PopUp.Expend = (string)File["I2C"]["Expend_Popup"].Value;
                        this.I2C.PopUp.Podcast = (string)File["I2C"]["Podcast_Popup"].Value;

                        this.I2C.Remove.MainTitle = (string)File["I2C"]["RemoveGuide_MainTitle"].Value;
                        this.I2C.Remove.SubTitle = (string)File["I2C"]["RemoveGuide_SubTitle"].Value;

                        this.I2C.PlugIn.MainTitle = (string)File["I2C"]["PlugInGuide_MainTitle"].Value;
                        this.I2C.PlugIn.SubTitle = (string)File["I2C"]["PlugInGuide_SubTitle"].Value;
                        this.I2C.PlugIn.Caution = (string)File["I2C"]["PlugInGuide_Caution"].Value;

                        // These two entries are read with GetValue<string>() rather than by
                        // casting Value, so their conversion follows that method, and any
                        // exception it throws is still caught below.
                        this.I2C.DemoBoardDetection.MainTitle = File["I2C"]["DemoBoardDetection_MainTitle"].GetValue<string>();
                        this.I2C.DemoBoardDetection.SubTitle = File["I2C"]["DemoBoardDetection_SubTitle"].GetValue<string>();

                        // The "AT" section fills the AT group; its pop-up keys use a "PopUp_"
                        // prefix instead of the "_Popup" suffix used in the Modbus and I2C
                        // sections.
                        this.AT.MainTitle = (string)File["AT"]["MainTitle"].Value;
                        this.AT.Reset = (string)File["AT"]["Reset"].Value;
                        this.AT.Trigger = (string)File["AT"]["Trigger"].Value;
                        this.AT.BaudRate = (string)File["AT"]["BaudRate"].Value;
                        this.AT.SaveData = (string)File["AT"]["SaveData"].Value;

                        // "PopUp_Record" and "PopUp_Mode" have no plain label counterpart in this
                        // group; only the pop-up texts exist for them.
                        this.AT.PopUp.Record = (string)File["AT"]["PopUp_Record"].Value;
                        this.AT.PopUp.Reset = (string)File["AT"]["PopUp_Reset"].Value;
                        this.AT.PopUp.SaveData = (string)File["AT"]["PopUp_SaveData"].Value;
                        this.AT.PopUp.Trigger = (string)File["AT"]["PopUp_Trigger"].Value;
                        this.AT.PopUp.BaudRate = (string)File["AT"]["PopUp_BaudRate"].Value;
                        this.AT.PopUp.Mode = (string)File["AT"]["PopUp_Mode"].Value;

                        // AT.Repower is assigned after the pop-up texts, so a failure among them
                        // leaves it at its previous value.
                        this.AT.Repower = (string)File["AT"]["Repower"].Value;

                        // The "Continuous" section supplies only a title, a reset label and two
                        // pop-up texts.
                        this.Continuous.MainTitle = (string)File["Continuous"]["MainTitle"].Value;
                        this.Continuous.Reset = (string)File["Continuous"]["Reset"].Value;

                        this.Continuous.PopUp.Record = (string)File["Continuous"]["PopUp_Record"].Value;
                        this.Continuous.PopUp.Reset = (string)File["Continuous"]["PopUp_Reset"].Value;

                        // The MainWindow button keys use a "button_" prefix, and the key
                        // "button_ATCommand" fills Button.AT.
                        this.MainWindow.MainTitle = (string)File["MainWindow"]["MainTitle"].Value;
                        this.MainWindow.Button.Continuous = (string)File["MainWindow"]["button_Continuous"].Value;
                        this.MainWindow.Button.AT = (string)File["MainWindow"]["button_ATCommand"].Value;
                        this.MainWindow.Button.Modbus = (string)File["MainWindow"]["button_Modbus"].Value;
                        this.MainWindow.Button.I2C = (string)File["MainWindow"]["button_I2C"].Value;
                        this.MainWindow.Button.Setting = (string)File["MainWindow"]["button_Setting"].Value;
                        this.MainWindow.Button.Web = (string)File["MainWindow"]["button_Web"].Value;
                        this.MainWindow.Button.Guide = (string)File["MainWindow"]["button_Guide"].Value;
                        // Message-box keys are written as "MessageBox_COMERR_..." in the file
                        // while the properties use COMErr_ in their names.
                        this.MainWindow.MessageBox.COMErr_Title = (string)File["MainWindow"]["MessageBox_COMERR_Title"].Value;
                        this.MainWindow.MessageBox.COMErr_Discription = (string)File["MainWindow"]["MessageBox_COMERR_Discription"].Value;
                        // The first three COMDectection keys carry a "MainWindow_" prefix but
                        // "COMDectection_MainTitle" does not, so each key must be matched as
                        // written.
                        this.MainWindow.COMDectection.button_Skip = (string)File["MainWindow"]["MainWindow_COMDectection_button_Skip"].Value;
                        this.MainWindow.COMDectection.button_Retry = (string)File["MainWindow"]["MainWindow_COMDectection_button_Retry"].Value;
                        this.MainWindow.COMDectection.FailDiscription = (string)File["MainWindow"]["MainWindow_COMDectection_FailDiscription"].Value;
                        this.MainWindow.COMDectection.MainTitle = (string)File["MainWindow"]["COMDectection_MainTitle"].Value;
                    }
                    catch (Exception)
                    {
                        // Every exception type is caught and discarded, so the caller receives
                        // only false and not which entry failed; assignments made before the
                        // failure are not rolled back.
                        return false;
                    }

                    // Reached only when every assignment above ran without throwing.
                    return true;
                }

                // Reached when File.OpenFile returned false; no property has been changed in this
                // case.
                return false;
            }
        }
    }
}
