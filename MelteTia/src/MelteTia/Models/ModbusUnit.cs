/*
 * Holds the state of one Modbus device address so that a UI can bind to it: address, baud rate,
 * prototype, current mode, three measured values and a MAC, each wrapped in a BindingObject.
 * Changes to Value1, Value2 and Value3 are re-raised as PropertyChanged on the unit itself.
 * Passing true to TimeOutFlag counts timeouts and lowers IsConnected step by step, and IsConnected
 * becoming Connected resets that count. Setting Prototype also chooses CommandTimeOff.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Data;
using IO.Evnevio.DWCS;
using DalroZo.Graphic;
using DalroZo.Libraries.ObservableClass;
using static MelteTia.Models.TerminalCore;

namespace MelteTia.Models
{
    using UserControls;
    public class ModbusUnit : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool RecordFlag { get; set; } = false;
        /// <summary>
        /// Timeout count that the TimeOutFlag setter and the IsConnected handlers in both
        /// constructors share.
        /// </summary>
        private int _timeouttimes = 0;
        /// <summary>
        /// Write-only: false does nothing. Each true adds one. The 11th to 20th true each set
        /// Connecting, and the 21st sets DisConnected and resets the count to zero, so counting
        /// starts over.
        /// </summary>
        public bool TimeOutFlag { set
            {
                if (value)
                {
                    _timeouttimes++;
                    if (_timeouttimes > 20)
                    {
                        IsConnected.Object = SenserUnit.Status_t.DisConnected;
                        _timeouttimes = 0;
                    }
                    else if (_timeouttimes > 10)
                    {
                        IsConnected.Object = SenserUnit.Status_t.Connecting;
                    }
                }
            }
        }
        public BindingObject<SenserUnit.Status_t> IsConnected = new BindingObject<SenserUnit.Status_t>(SenserUnit.Status_t.DisConnected, BindingMode.TwoWay);
        public BindingObject<Prototype_t> _Prototype = new BindingObject<Prototype_t>(Prototype_t.NaN);
        public Prototype_t Prototype
        {
            get => _Prototype.Object;
            set
            {
                _Prototype.Object = value;
                // DWCS_Sonix gets 250 and every other prototype, NaN included, gets 1000. The
                // field starts at NaN without going through this setter, so CommandTimeOff stays 0
                // until Prototype is assigned.
                if (value != Prototype_t.DWCS_Sonix)
                {
                    this.CommandTimeOff = 1000;
                }
                else
                {
                    this.CommandTimeOff = 250;
                }
            }
        }

        public int CommandTimeOff { get; set; }
        public BindingObject<IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t> _currmode = new BindingObject<IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t>(IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t.NaN);
        public IO.Evnevio.DWCS.DWCS_S5762.CurrentMode_t CurrentMode { get => _currmode.Object; set => _currmode.Object = value; }
        public BindingObject<byte> _Addr = new BindingObject<byte>(0x01);
        public byte Addr { get => _Addr.Object; set => _Addr.Object = value; }

        public string AddrText
        {
            get
            {
                // Pads a single hex digit with a leading zero: 0x05 gives "05H", 0x0F gives "0FH"
                // and 0x1A gives "1AH". AddrText raises no change notice of its own when Addr
                // changes.
                if (Addr > 0x0F)
                    return $"{Addr:X}H";
                else
                    return $"0{Addr:X}H";
            }
        }

        public BindingObject<BaudRate_t> _baudrate_t = new BindingObject<BaudRate_t>(BaudRate_t.Default);
        public BaudRate_t BaudRateMode
        {
            get => _baudrate_t.Object;
            set
            {
                // The wrapped object is only written when the value actually differs.
                if (value != _baudrate_t.Object)
                {
                    _baudrate_t.Object = value;
                }
            }
        }
        public int BaudRate
        {
            get
            {
                // Default maps to 9600, the same as BR9600. Any enum value without a case here
                // yields 0.
                switch (BaudRateMode)
                {
                    case BaudRate_t.Default: return 9600;
                    case BaudRate_t.BR9600: return 9600;
                    case BaudRate_t.BR19200: return 19200;
                    case BaudRate_t.BR38400: return 38400;
                    case BaudRate_t.BR57600: return 57600;
                    case BaudRate_t.BR125000: return 125000;
                    case BaudRate_t.BR150000: return 150000;
                    default: return 0;
                }
            }
        }
        public CommandMode_t CommandMode { get; set; }
        /// <summary>
        /// Sample readings that remain in place until real values are written.
        /// </summary>
        public BindingObject<SignedCurrent> Value1 = new BindingObject<SignedCurrent>(new SignedCurrent(SignedCurrent.Sign_t.DCA, 1.234));
        public BindingObject<SignedCurrent> Value2 = new BindingObject<SignedCurrent>(new SignedCurrent(SignedCurrent.Sign_t.ACA, 1.234));
        public BindingObject<SignedCurrent> Value3 = new BindingObject<SignedCurrent>(new SignedCurrent(SignedCurrent.Sign_t.TEMP, 27.0));
        public BindingObject<MAC_Address_t> MAC = new BindingObject<MAC_Address_t>(new MAC_Address_t());

        public ModbusUnit(byte addr, BaudRate_t baudRateMode)
        {
            this.Addr = addr;
            this.BaudRateMode = baudRateMode;
            this.CommandMode = CommandMode_t.ReadState;
            // Forwards each inner change under the unit's own property name, so binders of the
            // unit see updates to the wrapped values.
            this.Value1.PropertyChanged += (sender, e) => OnPropertyChanged(nameof(Value1));
            this.Value2.PropertyChanged += (sender, e) => OnPropertyChanged(nameof(Value2));
            this.Value3.PropertyChanged += (sender, e) => OnPropertyChanged(nameof(Value3));
            this.IsConnected.PropertyChanged += (sender, e) =>
            {
                // The cast works because this handler is attached only to IsConnected. Reaching
                // Connected clears the timeout count.
                if ((sender as BindingObject<SenserUnit.Status_t>).Object == SenserUnit.Status_t.Connected)
                    _timeouttimes = 0;
            };
        }
        /// <summary>
        /// BaudRateMode is left at its field default, Default, so BaudRate reports 9600.
        /// </summary>
        public ModbusUnit(byte addr)
        {
            this.Addr = addr;
            this.CommandMode = CommandMode_t.ReadState;
            this.Value1.PropertyChanged += (sender, e) => OnPropertyChanged(nameof(Value1));
            this.Value2.PropertyChanged += (sender, e) => OnPropertyChanged(nameof(Value2));
            this.Value3.PropertyChanged += (sender, e) => OnPropertyChanged(nameof(Value3));
            this.IsConnected.PropertyChanged += (sender, e) =>
            {
                if ((sender as BindingObject<SenserUnit.Status_t>).Object == SenserUnit.Status_t.Connected)
                    _timeouttimes = 0;
            };
        }
    }
}
