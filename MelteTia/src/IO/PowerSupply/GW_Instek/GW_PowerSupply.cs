/*
 * Drives a family of power supplies over a serial port. GW_PowerSupply holds the shared logic: its
 * receive handler assembles a line-feed-terminated reply into Powerstr and sets PowerReadCheck.
 * Each command clears the flag, writes, then polls it for up to CommandWaitTime milliseconds.
 * Output and APPLY pair each setting with a query in the same line and succeed only when the
 * read-back matches. PSW30_60, PSU6_200 and PSB1800L override only SignalTest, so OpenPort and
 * AutoConnect accept a port only when the identity reply names that model, and ProtoTypeName is
 * then fixed to it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IO.PowerSupply.GW_Instek
{
    public class PSW30_60 : GW_PowerSupply
    {
        /// <summary>
        /// The first complete reply decides: if it contains the model text, ProtoTypeName is set to
        /// that text and the method returns true; anything else returns false without waiting
        /// further.
        /// </summary>
        public override bool SignalTest()
        {
            PowerReadCheck = false;
            this.Write("*IDN?\r\n");
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    PowerReadCheck = false;
                    if (Powerstr.Contains("PSW30-60"))
                    {
                        _prototype = "PSW30-60";
                        return true;
                    }
                    else
                    {
                        return (false);
                    }

                }
            }
            PowerReadCheck = false;
            return false;
        }
    }
    public class PSU6_200 : GW_PowerSupply
    {
        /// <summary>
        /// Same flow as PSW30_60, matching PSU6-200 instead.
        /// </summary>
        public override bool SignalTest()
        {
            PowerReadCheck = false;
            this.Write("*IDN?\r\n");
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    PowerReadCheck = false;
                    if (Powerstr.Contains("PSU6-200"))
                    {
                        _prototype = "PSU6-200";
                        return true;
                    }
                    else
                    {
                        return (false);
                    }

                }
            }
            PowerReadCheck = false;
            return false;
        }


    }
    public class PSB1800L : GW_PowerSupply
    {
        public override bool SignalTest()
        {
            PowerReadCheck = false;
             this.Write("*IDN?\r\n");
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    PowerReadCheck = false;

                    if (Powerstr.Contains("PSB-1800L"))
                    {
                        _prototype = "PSB-1800L";
                        return true;
                    }
                    else
                    {
                        return (false);
                    }
                }
            }
            PowerReadCheck = false;
            return false;
        }
    }
    public class GW_PowerSupply : BaseSerialPort
    {
        private bool _isPowerOn;
        private string _Recieved = "";
        private string _COM = "";
        public string ProtoTypeName { get { return _prototype; } }
        public bool isPowerOn { get { return _isPowerOn; } }
        public string Recieved { get { return _Recieved; } }
        public string COM { get { return _COM; } }
        public KeyValuePair<double, double> ApplyValue { get { return _VISet; } }
        /// <summary>
        /// Holds the last voltage and current pair that APPLY saw confirmed by the supply; it stays
        /// (0, 0) until then.
        /// </summary>
        private KeyValuePair<double, double> _VISet=new KeyValuePair<double, double> (0,0);
        /// <summary>
        /// 通訊名稱
        /// </summary>
        protected string _prototype = "N/A";
        //options
        public int CommandWaitTime = 200;
        protected string Buffer = "";
        /// <summary>
        /// recieved string
        /// </summary>
        protected string Powerstr = "";
        /// <summary>
        /// Raised by the receive handler when a line is ready and cleared by each command before
        /// writing, so a reply is taken only if it arrives after that command's request.
        /// </summary>
        protected bool PowerReadCheck = false;
        public GW_PowerSupply()
        {
            this.DataRecieved += SerialPort_DataRecieved;
        }
        /// <summary>
        /// 接收到信號時的動作，可override
        /// </summary>
        protected virtual void SerialPort_DataRecieved(object sender, EventArgs e)
        {
            // Chunks are appended until one contains a line feed; NUL characters are removed and
            // the whole buffer, line feed included, becomes the reply.
            if ((Buffer += this.ReadExisting).Contains("\n")) { if (Buffer.Contains('\0')) { Buffer = Buffer.Replace("\0", ""); }Powerstr = Buffer; _Recieved = Buffer; Buffer = ""; PowerReadCheck = true; }
        }
        /// <summary>
        /// Parses a reading by stripping sign characters and applying a minus again: -1.250 gives
        /// 1.250, negated to -1.25, and +0.5 gives 0.5. A minus is looked for only when no plus
        /// sign is present. An unparsable reading returns 9999 rather than NaN.
        /// </summary>
        private double DCData_ToFloat(string data)
        {
            double s = 0;
            bool negitive = false; ;
            try
            {
                if (data.Contains('+')) { data = data.Replace("+", ""); }
                else if (data.Contains('-')) { negitive = true; data = data.Replace("-", ""); }
                s = Convert.ToDouble(data.Replace("\r\n", ""), CultureInfo.InvariantCulture);
                if (negitive) { s = -s; }
                return s;
            }
            catch (Exception) { return 9999; }
        }
        //
        //功能
        //
        /// <summary>
        /// 開啟指定的通訊Port 成功回傳True
        /// </summary>
        public virtual bool OpenPort(string Com)
        {
            // Already-open ports return false untouched; a failed identity check or any exception
            // closes the port and returns false.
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
        /// <summary>
        /// 電源開關
        /// </summary>
        public virtual bool Output(bool status)
        {
            // Sets the output and asks for its state in one line. The first reply line must be
            // exactly 1 or 0 and equal the requested state, so a reply of 1 after Output(false)
            // returns false and leaves isPowerOn unchanged.
            PowerReadCheck = false;
            if (status)
            {
                this.Write("OUTP 1;OUTP?\r\n");
            }
            else
            {
                this.Write("OUTP 0;OUTP?\r\n");
            }
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    PowerReadCheck = false;
                    bool reportedOn = false;
                    if (Powerstr.Split('\n')[0] == "1") { reportedOn = true; }
                    else if (Powerstr.Split('\n')[0] == "0") { reportedOn = false; }
                    else { return false; }
                    if (reportedOn == status) { _isPowerOn = status; return true; }
                    else { return false; }
                }
            }
            PowerReadCheck = false;
            return false;
        }

        public virtual bool AutoConnect(System.Windows.Controls.Label show)
        {
            // Probes each port not yet open at 9600 baud, showing it on the label, and keeps the
            // first one that passes the SignalTest of the actual subclass.
            foreach (var comPort in getUnOpenedPortsName())
            {
                if (this != null && this.IsOpen) { this.Close(); }
                if(Initial(comPort,9600))
                {
                    show.Content = comPort;
                    if (SignalTest()) { _COM = comPort; return true; }
                }
            }
            if (this != null && this.IsOpen) { this.Close(); }
            return false;
        }
        /// <summary>
        /// 測試是否是正確的電源
        /// </summary>
        public virtual bool SignalTest()
        {
            PowerReadCheck = false;
            this.Write("*IDN?\r\n");
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    PowerReadCheck = false;

                    // A reply containing GW-INSTEK is accepted, and its second comma field becomes
                    // ProtoTypeName: a reply A,B,C stores B.
                    if (Powerstr.Contains("GW-INSTEK"))
                    {
                        string[] sArr = Powerstr.Split(',');
                        _prototype = sArr[1];

                        return true;
                    }
                    else
                    {
                        return (false);
                    }

                }
            }
            PowerReadCheck = false;
            return false;
        }

        public virtual bool APPLY(double Voltage,double Current)
        {
            // Current is clamped to 0..75 A before sending. The clamped value is what ApplyValue
            // stores; the readback is compared with the values as sent. Voltage is sent as given.
            if (Current > 75) { Current = 75; }
            else if(Current<0) { Current = 0; }
            // Both values go out with three decimals in the invariant culture: 12 V and 80 A send
            // APPL 12.000,75.000;APPL?.
            string VSet = Voltage.ToString("F3", CultureInfo.InvariantCulture);string ISet = Current.ToString("F3", CultureInfo.InvariantCulture);
            PowerReadCheck = false;
            this.Write("APPL "+ VSet+ "," + ISet + ";APPL?\r\n");
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    PowerReadCheck = false;
                    try
                    {
                        // Line feeds at either end of the read-back are trimmed, and its first two
                        // comma fields are compared as numbers with the strings sent, so 12.000
                        // and 12.0 match. ApplyValue changes only on a match, and a short or
                        // non-numeric reply returns false.
                        string[] arr = Powerstr.Trim('\n').Split(',');
                        if (Convert.ToDouble(arr[0], CultureInfo.InvariantCulture) == Convert.ToDouble(VSet, CultureInfo.InvariantCulture)
                            && Convert.ToDouble(arr[1], CultureInfo.InvariantCulture) == Convert.ToDouble(ISet, CultureInfo.InvariantCulture))
                        { _VISet = new KeyValuePair<double, double>(Voltage, Current); return true; }
                        else { return false; }
                    }
                    catch (Exception) { return false; }
                }
            }
            PowerReadCheck = false;
            return false;
        }
        public virtual double ReadCurrent()
        {
            PowerReadCheck = false;
            // A reading that arrives in time is converted by DCData_ToFloat, which yields 9999 if
            // it cannot parse; NaN is returned only on timeout.
            this.Write("MEAS:CURR?\r\n");
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    double amp = double.NaN;
                    PowerReadCheck = false;
                    try
                    {
                        amp = DCData_ToFloat(Powerstr.Replace("\r\n", ""));
                    }
                    catch (Exception) { }

                    return amp;
                }
            }
            PowerReadCheck = false;
            return double.NaN;
        }
    }
}
