/*
 * Controls a test source over a serial port that is driven by numbered stored files and steps.
 * Each command method waits while CMDStart is set, claims it, and writes one line. It then polls
 * PowerReadCheck until the receive handler has collected a line-feed-terminated reply or
 * CommandWaitTime milliseconds pass, and releases CMDStart. The receive handler discards data
 * whenever CMDStart is clear. APPLY(byte, int) picks a file by current range and frequency and
 * then a step. APPLY(double, uint) loads file 5 and sends a parameter line. ReadCurrent parses the
 * fourth comma field of a reply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IO.PowerSupply.EX_Teck
{
    public class AC7742 : BaseSerialPort
    {
        private bool _isPowerOn;
        private string _Recieved = "";
        private string _COM = "";
        public string ProtoTypeName { get { return _prototype; } }
        public bool isPowerOn { get { return _isPowerOn; } }
        public string Recieved { get { return _Recieved; } }
        public string COM { get { return _COM; } }
        public KeyValuePair<double, double> ApplyValue { get { return _VISet; } }
        private KeyValuePair<double, double> _VISet = new KeyValuePair<double, double>(0,0);
        /// <summary>
        /// 通訊名稱
        /// </summary>
        protected string _prototype = "N/A";
        //options
        public int CommandWaitTime = 5000;
        public RichTextBox CMD_Out;
        protected string Buffer = "";
        /// <summary>
        /// recieved string
        /// </summary>
        protected string Powerstr = "";
        protected bool PowerReadCheck = false;
        /// <summary>
        /// Busy marker shared by the command methods and the receive handler; the command methods
        /// spin on it before sending and clear it before their normal returns.
        /// </summary>
        private bool CMDStart = false;
        public AC7742()
        {
            this.DataRecieved += SerialPort_DataRecieved;
        }
        /// <summary>
        /// 接收到信號時的動作，可override
        /// </summary>
        protected virtual void SerialPort_DataRecieved(object sender, EventArgs e)
        {
            // Outside a command, incoming data and any partial line are dropped, so a late reply
            // cannot answer the next command. A reply ends at a line feed.
            if (CMDStart)
            {
                // Keeps appending until a line feed arrives; the whole buffer, including anything
                // after the line feed in that chunk, becomes the reply.
                Buffer += this.ReadExisting;
                if (Buffer.Contains('\n'))
                {
                    Powerstr = Buffer; _Recieved = Buffer; Buffer = "";
                    PowerReadCheck = true;
                }
            }
            else { Buffer = ""; _ = this.BytesRecieved; }
        }
        //
        //功能
        //
        /// <summary>
        /// 開啟指定的通訊Port 成功回傳True
        /// </summary>
        public virtual bool OpenPort(string Com)
        {
            // Already-open ports return false untouched; a port whose identity check fails or
            // throws is closed before returning false.
            try
            {
                if (!this.IsOpen)
                {
                    if (Initial(Com))
                    {
                        if (SignalTest())
                        {
                            _COM = Com;
                            return (true);
                        }
                        else
                        {
                            Close();
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else { return false; }
            }
            catch (Exception)
            {
                Close();
                return false;
            }
        }
        public virtual bool AutoConnect(System.Windows.Controls.Label show)
        {
            // Tries each port not yet open at 9600 baud, showing each candidate on the label, and
            // keeps the first that identifies itself; if none does, the port ends closed.
            foreach (var comPort in getUnOpenedPortsName())
            {
                if (this != null && this.IsOpen) { this.Close(); }
                if (Initial(comPort, 9600))
                {
                    show.Content = comPort;
                    if (SignalTest()) { _COM = comPort; return true; }
                }
            }
            if (this != null && this.IsOpen) { this.Close(); }
            return false;
        }
        /// <summary>
        /// 檔案直接下載
        /// </summary>
        public bool FileLoad(byte fileNum)
        {
            while (this.CMDStart) ;
            PowerReadCheck = false;
            CMDStart = true;
            // File numbers are sent as two digits: 7 becomes FL 07 and 25 stays FL 25; numbers
            // above 50 are refused with a message box and nothing is written.
            if (fileNum < 10) { Write("FL 0" + fileNum + "\r\n"); }
            else if (fileNum >= 10 && fileNum <= 50) { Write("FL " + fileNum + "\r\n"); }
            else
            {
                CMDStart = false;
                MessageBox.Show("File is out of limit!!");
                return false;
            }
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                // Any reply ends the wait with success; its text is not examined.
                if (PowerReadCheck)
                {
                    PowerReadCheck = false;
                    CMDStart = false;
                    return true;
                }
            }
            PowerReadCheck = false;
            CMDStart = false;
            return false;
        }
        /// <summary>
        /// 檔案下載
        /// </summary>
        public void APPLY(byte Current, int Frequency)
        {
            // Steps run 1 to 30 within each file, so currents 31 to 40 map to steps 1 to 10 of the
            // higher-range file: 35 A becomes step 5.
            Action<byte> downFile = (current) =>
            {
                byte cS = current;
                if (cS > 30) { cS = (byte)(cS - 30); }
                this.SetStep(cS);
            };
            // Currents 1 to 30 A use file 1 at 60 Hz or file 2 at 50 Hz; 31 to 40 A use file 3 or
            // 4. For example, 12 A at 50 Hz loads file 2 then step 12, and 38 A at 60 Hz loads
            // file 3 then step 8. Other frequencies and out-of-range currents get a message box
            // and send nothing.
            if (Current < 1) { MessageBox.Show("Min Current is 1A"); return; }
            if (Current >= 0 && Current <= 30)
            {
                if (Frequency == 60) { this.FileLoad(1); downFile(Current); return; }
                else if (Frequency == 50) { this.FileLoad(2); downFile(Current); return; }
                else { MessageBox.Show("Frequency isn't 60Hz or 50Hz"); return; }
            }
            if (Current > 30 && Current <= 40)
            {
                if (Frequency == 60) { this.FileLoad(3); downFile(Current); return; }
                else if (Frequency == 50) { this.FileLoad(4); downFile(Current); return; }
                else { MessageBox.Show("Frequency isn't 60Hz or 50Hz"); return; }
            }
            else { MessageBox.Show("Max Current is 40A"); return; }
        }
        public bool APPLY(double Current, uint Frequency)
        {
            // Loads file 5 first and waits for its reply or timeout before sending the parameter
            // line.
            FileLoad(5);
            while (this.CMDStart) ;
            PowerReadCheck = false;
            CMDStart = true;
            // The sign of Current is dropped and the magnitude is clamped to 1..40, then formatted
            // with two decimals: -0.4 gives 1.00 and 52.3 gives 40.00, so 12.5 A at 60 Hz sends
            // add gnd,12.50,5,150,0,500,78,60.
            double amp = Math.Abs(Current);
            if (amp > 40) { amp = 40; }
            else if (amp < 1) { amp = 1; }
            CMDStart = true;
            Write("add gnd," + amp.ToString("F2", CultureInfo.InvariantCulture)+",5,150,0,500,78,"+ Frequency + "\r\n");
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    CMDStart = false;
                    PowerReadCheck = false;
                    return true;
                }
            }
            CMDStart = false;
            return false;
        }
        public bool SetStep(byte Step)
        {
            while (this.CMDStart) ;
            PowerReadCheck = false;
            CMDStart = true;
            // Steps 1 to 9 are padded to two digits, so 3 becomes SS 03; steps 10 to 30 are sent
            // as they are.
            if (Step < 10) { Write("SS 0" + Step + "\r\n"); }
            else if (Step >= 10 && Step <= 30) { Write("SS " + Step + "\r\n"); }
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {

                    CMDStart = false;
                    PowerReadCheck = false;
                    return true;
                }
            }
            CMDStart = false;
            return false;
        }
        /// <summary>
        /// 電源開關
        /// </summary>
        public bool Output(bool status)
        {
            while (this.CMDStart) ;
            PowerReadCheck = false;
            CMDStart = true;
            // Sends TEST for true and RESET for false; a write that throws releases CMDStart and
            // returns false.
            if (status)
            {
                try { Write("TEST\r\n"); }
                catch (Exception) { CMDStart = false; return false; }
            }
            else
            {
                try { Write("RESET\r\n"); }
                catch (Exception) { CMDStart = false; return false; }
            }
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    CMDStart = false;
                    PowerReadCheck = false;
                    // isPowerOn follows the request once the device has replied, whatever the
                    // reply says.
                    _isPowerOn = status;
                    return true;
                }
            }
            CMDStart = false;
            return false;
        }
        public double ReadCurrent()
        {
            while (this.CMDStart) ;
            PowerReadCheck = false;
            CMDStart = true;
            Write("TD?\r\n");
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    double amp = double.NaN;
                    PowerReadCheck = false;
                    try
                    {
                        // The reply's CRLF is removed before parsing. DataToDouble returns 0 after
                        // its own message box on a malformed reply, so NaN here means no reply
                        // arrived in time.
                        amp = DataToDouble(Powerstr.Replace("\r\n", ""));
                    }
                    catch (Exception) { }
                    CMDStart = false;
                    return amp;
                }
            }
            CMDStart = false;
            PowerReadCheck = false;
            return double.NaN;
        }
        private double DataToDouble(string s)
        {
            try
            {
                // Takes the fourth comma-separated field: for a,b,c,1.5 it returns 1.5. Fewer
                // fields or a non-number show Data Error and return 0.
                string[] sArr = s.Split(',');
                return Convert.ToDouble(sArr[3], CultureInfo.InvariantCulture);
            }
            catch (Exception) { MessageBox.Show("Data Error");return 0; }
        }
        /// <summary>
        /// 測試是否是正確的電源
        /// </summary>
        public bool SignalTest()
        {
            while (this.CMDStart) ;
            PowerReadCheck = false;
            CMDStart = true;
            Write("*IDN?\r\n");
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    PowerReadCheck = false;
                    // Any reply containing 7742 is accepted, and its second comma field becomes
                    // ProtoTypeName; any other reply returns false at once.
                    if (Powerstr.Contains("7742"))
                    {
                        CMDStart = false;
                        string[] sArr = Powerstr.Split(',');
                        _prototype = sArr[1];

                        return true;
                    }
                    else
                    {
                        CMDStart = false;
                        return (false);
                    }

                }
            }
            CMDStart = false;
            return false;
        }

    }
}
