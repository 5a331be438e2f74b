/*
 * Backs a settings screen that picks the serial port, the language and the defaults, working
 * through the shared TerminalCore instance. Opening the port drop-down rebuilds the list only if
 * the system's port names differ from it. Closing the drop-down reopens the port on the chosen
 * name and saves it to the settings file. The status text is re-read from the current language
 * pack after each connection, language or default change. A size-changed command turns the
 * control's size into two pairs of scale factors for the bindings.
 */
using MVVM.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using DalroZo.Libraries.ObservableClass;
using IO;
using MelteTia.Models;

namespace MelteTia.ViewModels
{
    public class SettingViewModel : INotifyPropertyChanged
    {
        #region ICommand Method
        #region COM
        /// <summary>
        /// Each entry pairs a descriptive key with the port name held in Value. The comparisons and
        /// the selection lookup all match on Value.
        /// </summary>
        private ObservableList<KeyValuePair<string, string>> _comlist = new ObservableList<KeyValuePair<string, string>>();
        public BindingObject<bool> ResetFlag = new BindingObject<bool>(false);
        #endregion
        #endregion
        /// <summary>
        /// Replaced in the constructor by the language pack's select-COM text.
        /// </summary>
        private string _VerifyText = "Please Select COM";
        #region Binding
        #region COM
        /// <summary>
        /// 紀錄選取的com port名稱
        /// </summary>
        private string _SelectCOM;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public string SelectCOM
        {
            get
            {
                return _SelectCOM;

            }
            set
            {

                _SelectCOM = value;
                OnPropertyChanged("SelectCOM");
            }
        }
        /// <summary>
        /// ComBox現在選擇的com port
        /// </summary>
        private int _SelectCOMIndex;
        public int SelectCOMIndex
        {
            get
            {
                return _SelectCOMIndex;
            }
            set
            {
                _SelectCOMIndex = value;
                OnPropertyChanged("SelectCOMIndex");
            }
        }
        public RelayCommand COMDropDownClosedCommand { get; set; }
        public RelayCommand COMDropDownOpenedCommand { get; set; }
        /// <summary>
        /// Returns true when the count differs or any current port name is missing from the list's
        /// Values. It does not notice names that were only reordered.
        /// </summary>
        public bool CheckCOMChange()
        {
            string[] comlist = SerialPort.GetPortNames();
            if (comlist.Length != _comlist.Count) return true;
            Func<string, bool> Find = (string s) =>
            {
                foreach (var i in _comlist)
                {
                    if (i.Value == s) return true;
                }
                return false;
            };
            foreach (var i in comlist)
            {
                if (!Find(i)) return true;
            }
            return false;
        }
        /// <summary>
        /// For each port name, it adds every information entry whose Value equals it. A name with
        /// no match is added as a pair of the name with itself, so every present port appears at
        /// least once.
        /// </summary>
        public void RefreshCOMList()
        {
            string[] comlist = SerialPort.GetPortNames();
            // Gives the descriptive key/port-name pairs that the plain port names are matched
            // against below.
            var r = IO.BaseSerialPort.GetPortsInfomation();
            // The list is cleared in place rather than replaced, so bindings to ComList keep the
            // same object.
            ComList.Clear();
            bool found;
            foreach (var i in comlist)
            {
                found = false;
                foreach (var j in r)
                {
                    if (j.Value == i)
                    {
                        ComList.Add(j);
                        found = true;
                    }
                }
                if (!found)
                {
                    ComList.Add(new KeyValuePair<string, string>(i, i));
                }
            }
        }
        public ObservableList<KeyValuePair<string, string>> ComList
        {
            get
            {
                return _comlist;
            }
            set
            {
                // Notifies only when a different list instance is assigned. Changes inside the
                // list are left to ObservableList.
                if (_comlist != value)
                {
                    _comlist = value;
                    OnPropertyChanged("ComList");
                }
            }
        }
        #endregion
        public string VerifyText
        {
            get { return _VerifyText; }
            set
            {
                if (_VerifyText != value)
                {
                    _VerifyText = value;
                    OnPropertyChanged("VerifyText");
                }
            }
        }
        #region UI Resize
        private double _scaleX = 1;

        public double ScaleX
        {
            get { return _scaleX; }
            set
            {
                _scaleX = value;
                OnPropertyChanged("ScaleX");
            }
        }
        private double _scaleY = 1;

        public double ScaleY
        {
            get { return _scaleY; }
            set
            {
                _scaleY = value;
                OnPropertyChanged("ScaleY");
            }
        }
        private double _scaleX2 = 1;

        public double ScaleX2
        {
            get { return _scaleX2; }
            set
            {
                _scaleX2 = value;
                OnPropertyChanged("ScaleX2");
            }
        }
        private double _scaleY2 = 1;

        public double ScaleY2
        {
            get { return _scaleY2; }
            set
            {
                _scaleY2 = value;
                OnPropertyChanged("ScaleY2");
            }
        }
        #endregion
        #endregion
        public SettingViewModel()
        {
            SizeChangedCommand = new RelayCommand((object o) =>
            {
                var control = o as UserControl;
                if (control != null)
                {
                    if (control != null)
                    {
                        // The smaller ratio wins so both axes keep the same factor. For example, a
                        // 1160×675 control gives sx 2 and sy 1.5. So ScaleX2 and ScaleY2 become
                        // 1.5, and ScaleX and ScaleY become max(1, 1.05) = 1.05.
                        double sx = control.ActualWidth / 580;
                        double sy = control.ActualHeight / 450;
                        if (sx > sy)
                        {
                            ScaleX2 = sy;
                            ScaleY2 = sy;

                            // ScaleX and ScaleY grow at 70% of the rate and never go below 1, even
                            // when the control is small.
                            ScaleX = Math.Max(1, sy * 0.7);
                            ScaleY = Math.Max(1, sy * 0.7);
                        }
                        else
                        {
                            ScaleX2 = sx;
                            ScaleY2 = sx;
                            ScaleX = Math.Max(1, sx * 0.7);
                            ScaleY = Math.Max(1, sx * 0.7);
                        }
                    }
                }
            });
            LoadedCommand = new RelayCommand((object o) =>
           {
               // Selects the combo-box entry whose Value matches the open port. If none matches,
               // SelectCOMIndex keeps its previous value.
               if (core.IsOpen)
               {
                   for (int i = 0; i < ComList.Count(); i++)
                   {
                       if (core.PortName == ComList.ElementAt(i).Value)
                       {
                           SelectCOMIndex = i;
                           break;
                       }
                   }
                   VerifyText = TerminalCore.language.Setting.COMVerifyText.Connected;
               }
               else
               {
                   // With no open port, -1 leaves the combo box without a selection.
                   SelectCOMIndex = -1;
                   VerifyText = TerminalCore.language.Setting.COMVerifyText.SelectCOM;
               }
           });
            VerifyText = TerminalCore.language.Setting.COMVerifyText.SelectCOM;
            COMDropDownClosedCommand = new RelayCommand((object o) =>
            {
                // Nothing happens if the drop-down closed without a choice.
                if (SelectCOM != null)
                {
                    try
                    {
                        // Any open port is closed first, so the chosen name is opened fresh even
                        // if it is the same one.
                        if (core.IsOpen)
                        {
                            core.ClosePort();
                        }
                        if (core.OpenPort(SelectCOM))
                        {
                            VerifyText = TerminalCore.language.Setting.COMVerifyText.Connected;
                            // The port name is saved only after a successful open, so a failed
                            // attempt keeps the last working port in the settings file.
                            TerminalCore.SettingFile["Connection"]["COM"].Value = core.PortName;
                            TerminalCore.SettingFile.SaveFile();
                            // Clearing this shared flag tells the core that a port has now been
                            // chosen by hand.
                            TerminalCore.Instance._DemoBoardDetectionFlag.Object = false;
                        }
                        else
                        {
                            VerifyText = TerminalCore.language.Setting.COMVerifyText.ConnectFail;
                        }
                    }
                    catch(Exception e)
                    {
                        // Any exception from closing, opening or saving is shown to the user
                        // rather than passed to the binding.
                        MessageBox.Show(e.Message);
                    }
                }
            });

            COMDropDownOpenedCommand = new RelayCommand((object o) =>
            {
                // This avoids clearing and rebuilding the list, and so resetting the combo box,
                // when the ports have not changed.
                if (CheckCOMChange())
                {
                    RefreshCOMList();
                }
            });
            // Fills the list once at construction so the first drop-down already has entries.
            RefreshCOMList();
            #region 語言
            PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
            {
                // Re-reads the status text so it appears in the newly chosen language, then saves
                // the settings.
                if (e.PropertyName == "SelectedLanguage")
                {
                    if (core.IsOpen)
                    {
                        VerifyText = TerminalCore.language.Setting.COMVerifyText.Connected;
                    }
                    else
                    {
                        VerifyText = TerminalCore.language.Setting.COMVerifyText.SelectCOM;
                    }
                    core.SaveFile();
                }
            };
            LanguageBox_DropDownClosedCommand = new RelayCommand((object o) =>
            {
                // A SelectedLanguage of -1 is treated as a failed language-pack load. In that case
                // the status text is left alone and nothing is saved.
                if (core.SelectedLanguage != -1)
                {
                    if (core.IsOpen)
                    {
                        VerifyText = TerminalCore.language.Setting.COMVerifyText.Connected;
                    }
                    else
                    {
                        VerifyText = TerminalCore.language.Setting.COMVerifyText.SelectCOM;
                    }
                    core.SaveFile();
                }
                else
                {
                    MessageBox.Show("Fail To open Language Pack");
                }
            });
            #endregion
            #region 一鍵預設
            // The language is reset before the status text is read, so the text comes from the
            // default language pack. The settings file is written once, after every field is
            // reset.
            DefaultCommand = new RelayCommand((object o) =>
            {
                core.RecordLocation = "Record";
                core.RecordPeriodIndex = 0;
                core.SelectedLanguage = core.DefaultLanguage;
                if (core.IsOpen)
                {
                    VerifyText = TerminalCore.language.Setting.COMVerifyText.Connected;
                }
                else
                {
                    VerifyText = TerminalCore.language.Setting.COMVerifyText.SelectCOM;
                }
                core.EnTemp = true;
                core.EnAutoPlugInDetect = true;
                core.AutoPlugInBaudRateMode = 0;
                core.MaxAddressMode = 0;
                core.SaveFile();
            });
            #endregion
        }
        /// <summary>
        /// Property initializers run before the constructor body, so core is set before the command
        /// lambdas and the PropertyChanged handler are created. The instance is shared, not owned
        /// by this view model.
        /// </summary>
        public TerminalCore core { get; set; } = TerminalCore.Instance;
        public RelayCommand LanguageBox_DropDownClosedCommand { get; set; }
        public RelayCommand DefaultCommand { get; set; }
        public RelayCommand SizeChangedCommand { get; set; }
        public RelayCommand LoadedCommand { get; set; }
    }
}
