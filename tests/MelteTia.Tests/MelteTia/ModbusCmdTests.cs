/*
 * Checks ModbusCmd_t: the CRC computed over the address, function code, length and data, and how
 * FuncCode sorts raw function codes into kinds.
 */
using MelteTia.Models;
using Xunit;

namespace MelteTia.Tests.MelteTia
{
    public class ModbusCmdTests
    {
        [Fact]
        public void CrcOfAReadReplyMatchesTheFrameTrailer()
        {
            // Reply 01 03 02 00 01 79 84: one register holding 1, CRC low byte first.
            var cmd = new ModbusCmd_t(0x01) { FunctionCode = 0x03, DataLength = 0x02 };
            cmd.AddData(0x00);
            cmd.AddData(0x01);

            // The trailer bytes 79 84, read low byte first, give the value 0x8479.
            Assert.Equal(0x8479u, cmd.CRC);
            Assert.Equal(ModbusCmd_t.FunctionCode_t.Read, cmd.FuncCode);
        }

        [Fact]
        public void FunctionCodesAreClassified()
        {
            var cmd = new ModbusCmd_t(0x01) { FunctionCode = 0x06 };
            Assert.Equal(ModbusCmd_t.FunctionCode_t.Write, cmd.FuncCode);
            cmd.FunctionCode = 0x83;
            // Modbus exception replies set the high bit of the function code, so 0x83 counts as an
            // error.
            Assert.Equal(ModbusCmd_t.FunctionCode_t.Error, cmd.FuncCode);
            cmd.FunctionCode = 0x10;
            Assert.Equal(ModbusCmd_t.FunctionCode_t.Other, cmd.FuncCode);
        }
    }
}
