/*
 * Drives a bench meter over a serial port with a request-and-reply pattern. Each command method
 * clears PowerReadCheck, writes a line, then polls the flag until the receive handler has stored a
 * complete reply in Powerstr or CommandWaitTime milliseconds pass. OpenPort and AutoConnect keep a
 * port only if SignalTest gets the expected identity reply. SetMode sends a configuration command
 * and confirms it by reading the configuration back before caching the mode, and Read then returns
 * one reading in that mode. All methods share Buffer, Powerstr and the flag, so only one command
 * should be in flight at a time.
 */
using System;
using System.Globalization;
using System.Linq;
using IO;
using Thread;

namespace IO.Meter
{
    public class KEITHLEY2000 : BaseSerialPort
    {
        public enum Mode_t
        {
            NaN, VDC, VAC, IDC, IAC, R2Wire, R4Wire, Period, FREQ, Diode, Temp, Continuity
        }

        private bool _isPowerOn;
        /// <summary>
        /// Starts as NaN, the enum's first member, so the first SetMode call for any real mode
        /// always talks to the meter.
        /// </summary>
        private Mode_t _mode;
        private string _Recieved = "";
        private string _COM = "";
        protected string _prototype = "N/A";
        public string ProtoTypeName { get { return _prototype; } }
        public bool isPowerOn { get { return _isPowerOn; } }
        public string Recieved { get { return _Recieved; } }
        public string COM { get { return _COM; } }
        public Mode_t Mode { get { return _mode; } }
        /// <summary>
        /// Milliseconds each method polls for a reply before giving up; the polling loop keeps the
        /// calling thread busy for that whole time.
        /// </summary>
        public int CommandWaitTime = 1000;
        /// <summary>
        /// Set by the receive handler when a full line is in Powerstr; each command clears it
        /// before writing, so only a reply arriving after its own request is taken.
        /// </summary>
        protected bool PowerReadCheck = false;
        protected string Buffer = "";
        protected string Powerstr = "";
        public KEITHLEY2000()
        {
            this.DataRecieved += SerialPort_DataRecieved;
        }
        /// <summary>
        /// Collects bytes until a carriage return and drops NUL characters. It then publishes the
        /// whole line in Powerstr and Recieved and raises PowerReadCheck for the waiting method.
        /// </summary>
        protected virtual void SerialPort_DataRecieved(object sender, EventArgs e)
        {
            // Chunks are appended until one contains a carriage return; the stored reply keeps
            // that carriage return and anything received after it in the same chunk.
            if ((Buffer += ReadExisting).Contains('\r'))
            {
                if (Buffer.Contains('\0')) { Buffer = Buffer.Replace("\0", ""); }
                Powerstr = Buffer;
                _Recieved = Buffer;
                Buffer = "";
                PowerReadCheck = true;
            }
        }
        /// <summary>
        /// Returns false without touching the port if it is already open; if the port opens but the
        /// identity check fails or anything throws, the port is closed again.
        /// </summary>
        public virtual bool OpenPort(string Com)
        {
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
            // Probes each port not already open at 9600 baud and keeps the first one whose
            // SignalTest passes; the label shows the port being probed.
            foreach (var comPort in getUnOpenedPortsName())
            {
                // Closes the port left open by the previous failed probe before the next one is
                // tried.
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
        public virtual bool SignalTest()
        {
            PowerReadCheck = false;
            Write("*IDN?\r\n");
            DateTime st = DateTime.Now;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    PowerReadCheck = false;
                    // The first complete reply decides: one lacking either text returns false at
                    // once instead of waiting out the timeout.
                    if (Powerstr.Contains("KEITHLEY") && Powerstr.Contains("MODEL 2000"))
                    {
                        _prototype = "MODEL 2000";
                        return true;
                    }
                    return (false);
                }
            }
            PowerReadCheck = false;
            return false;
        }
        public bool SetMode(Mode_t mode)
        {
            // A cached match skips the meter; this check runs before the NaN case, so SetMode(NaN)
            // returns true while no mode has been set yet.
            if (Mode == mode) { return true; }
            switch (mode)
            {
                case Mode_t.IDC: this.Write(":CONF:CURR:DC\r\n"); break;
                case Mode_t.IAC: this.Write(":CONF:CURR:AC\r\n"); break;
                case Mode_t.VDC: this.Write(":CONF:VOLT:DC\r\n"); break;
                case Mode_t.VAC: this.Write(":CONF:VOLT:AC\r\n"); break;
                case Mode_t.R2Wire: this.Write(":CONF:RES\r\n"); break;
                case Mode_t.R4Wire: this.Write(":CONF:FRES\r\n"); break;
                case Mode_t.Period: this.Write(":CONF:PER\r\n"); break;
                case Mode_t.FREQ: this.Write(":CONF:FREQ\r\n"); break;
                case Mode_t.Temp: this.Write(":CONF:TEMP\r\n"); break;
                case Mode_t.Diode: this.Write(":CONF:DIOD\r\n"); break;
                case Mode_t.Continuity: this.Write(":CONF:CONT\r\n"); break;
                case Mode_t.NaN: return false;
            }
            // Waits one second after the configuration command before querying it back.
            Delay.Delaym(1000);
            PowerReadCheck = false;
            this.Write(":CONF?\r\n");
            DateTime st = DateTime.Now; _ = this.BytesRecieved;
            while ((DateTime.Now - st).TotalMilliseconds < this.CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    PowerReadCheck = false;
                    try
                    {
                        // The readback is expected to hold the function name in double quotes: a
                        // reply with VOLT:DC in quotes followed by a carriage return splits into
                        // an empty string, VOLT:DC and the tail, so arr[1] is VOLT:DC. A reply
                        // without any quote gives a one-element array, and the index error is
                        // caught and returns false.
                        var arr = Powerstr.Split('"');
                        switch (mode)
                        {
                            case Mode_t.IDC: if (arr[1] != "CURR:DC") { return false; } break;
                            case Mode_t.IAC: if (arr[1] != "CURR:AC") { return false; } break;
                            case Mode_t.VDC: if (arr[1] != "VOLT:DC") { return false; } break;
                            case Mode_t.VAC: if (arr[1] != "VOLT:AC") { return false; } break;
                            case Mode_t.R2Wire: if (arr[1] != "RES") { return false; } break;
                            case Mode_t.R4Wire: if (arr[1] != "FRES") { return false; } break;
                            case Mode_t.Period: if (arr[1] != "PER") { return false; } break;
                            case Mode_t.FREQ: if (arr[1] != "FREQ") { return false; } break;
                            case Mode_t.Temp: if (arr[1] != "TEMP") { return false; } break;
                            case Mode_t.Diode: if (arr[1] != "DIOD") { return false; } break;
                            case Mode_t.Continuity: if (arr[1] != "CONT") { return false; } break;
                        }
                        // The mode is cached only after the meter confirms it, so a failed or
                        // timed-out change leaves Mode at its previous value.
                        _mode = mode;
                        return true;
                    }
                    catch (Exception) { return false; }
                }
            }
            PowerReadCheck = false;
            return false;
        }
        public double Read()
        {
            PowerReadCheck = false;
            // The reading comes back in whatever function SetMode last configured on the meter.
            this.Write(":READ?\r\n");
            DateTime st = DateTime.Now;
            _ = this.BytesRecieved;
            while ((DateTime.Now - st).TotalMilliseconds < CommandWaitTime)
            {
                if (PowerReadCheck)
                {
                    PowerReadCheck = false;
                    // Parses the text before the first carriage return with the invariant culture.
                    // Returns NaN on a parse failure or a timeout.
                    try { return Convert.ToDouble(Powerstr.Split('\r')[0], CultureInfo.InvariantCulture); }
                    catch (Exception) { return double.NaN; }
                }
            }
            PowerReadCheck = false;
            return double.NaN;
        }
    }
}
