/*
 * Models a Modbus frame as an address, function code, separately set DataLength and a growable
 * list of data bytes that AddData appends. FuncCode classifies the raw function code. CRC runs the
 * reflected CRC-16 byte step over the address, function code, DataLength and each data byte in
 * that order, starting from 0xFFFF. AddData does not update DataLength. The copy constructor
 * builds a new data list, so the copy and the source can be appended to independently.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static MelteTia.Models.TerminalCore;

namespace MelteTia.Models
{
    /// <summary>
    /// 命令結構
    /// </summary>
    public class ModbusCmd_t
    {
        public enum FunctionCode_t
        {//命令分類
            Read,//讀取
            Write,//寫入
            Other,//其他
            Error //錯誤
        }

        private LinkedList<Byte> _data;
        public Byte Addr { get; set; }
        public BaudRate_t BaudRateMode { get; set; }
        public Byte FunctionCode { get; set; }
        public FunctionCode_t FuncCode
        {
            get
            {
                // 0x03 maps to Read and 0x06 to Write, a code from 0x80 to 0x8F such as 0x83 maps
                // to Error, and any other code maps to Other.
                switch (FunctionCode)
                {
                    case 0x03:
                        return FunctionCode_t.Read;

                    case 0x06:
                        return FunctionCode_t.Write;

                    default:
                        if (FunctionCode >= 0x80 & FunctionCode <= 0x8F)
                        {
                            return FunctionCode_t.Error;
                        }
                        else
                        {
                            return FunctionCode_t.Other;
                        }
                }

            }
        }
        public Byte DataLength { get; set; }
        public Byte[] Data{
            get{
                // Builds a fresh array on each read, so editing it leaves the stored bytes
                // unchanged.
                return _data.ToArray();
             }
        }
        public UInt32 CRC 
        { 
            get {
                Byte[] Data = this._data.ToArray();

                // DataLength is fed into the checksum as stored, even if it differs from the real
                // byte count.
                UInt32 crc = CRC_Cal(0xFFFF, Addr);
                crc = CRC_Cal(crc, FunctionCode);
                crc = CRC_Cal(crc, DataLength);
                for (int i = 0; i < Data.Length; i++)
                {
                    crc = CRC_Cal(crc, Data[i]);
                }
                // Stays within 16 bits: the start value is 0xFFFF and each step only XORs in a
                // byte or 0xA001 and shifts right.
                return crc;
            }
        }



        public ModbusCmd_t(Byte Addr)
        {
            this.Addr = Addr;
            _data = new LinkedList<Byte>();
        }

        /// <summary>
        /// Addr remains 0 until it is set.
        /// </summary>
        public ModbusCmd_t()
        {
            _data = new LinkedList<Byte>();
        }




        public ModbusCmd_t(ModbusCmd_t d)
        {
            this.Addr = d.Addr;
            this.BaudRateMode = d.BaudRateMode;
            this.DataLength = d.DataLength;
            this._data = new LinkedList<Byte>(d._data);
            this.FunctionCode = d.FunctionCode;
        }

        public void AddData(Byte data)
        {
            _data.AddLast(data);
        }


        /// <summary>
        /// Processes one byte of CRC-16 with the reflected polynomial 0xA001. It XORs the byte into
        /// the low bits, then eight times shifts right, XORing in 0xA001 whenever the bit shifted
        /// out was 1. For example, crc 0xFFFF with byte 0x01 gives 0xFFFE, and the first round then
        /// yields 0x7FFF.
        /// </summary>
        public static UInt32 CRC_Cal(UInt32 a_temp_crc, Byte Buff)
        {
            a_temp_crc ^= Buff;
            for (Byte i = 0; i < 8; i++)
            {
                if ((a_temp_crc & 0x01) == 0x01)
                {
                    a_temp_crc >>= 1;
                    a_temp_crc ^= 0xA001;
                }
                else
                {
                    a_temp_crc >>= 1;
                }
            }
            return a_temp_crc;
        }
    }
}
