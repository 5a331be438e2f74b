/*
 * Checks that CMDFlagList returns missions first in, first out, and that each Dequeue sets
 * CommmadWaitTime from the mission it just removed.
 */
using MelteTia.Models;
using Xunit;
using static MelteTia.Models.TerminalCore;

namespace MelteTia.Tests.MelteTia
{
    public class CMDFlagListTests
    {
        [Fact]
        public void MissionsLeaveInOrderAddedAndSetTheirWaitTime()
        {
            var list = new CMDFlagList();
            Assert.False(list.IsContainMisson);

            list.AddMisson(3, BaudRate_t.BR19200, CommandMode_t.Reset, null, 1500);
            // This overload takes no baud rate or wait time, so the asserts below expect
            // BaudRate_t.Default and a wait of 200.
            list.AddMisson(5, CommandMode_t.Mode, 1);

            Assert.True(list.IsContainMisson);
            CmdFlag_t first = list.Dequeue();
            Assert.Equal(3, first.Target);
            Assert.Equal(BaudRate_t.BR19200, first.BaudRate);
            Assert.Equal(CommandMode_t.Reset, first.CMD);
            // The wait time follows the mission just dequeued, so it reads 1500 here until the
            // second Dequeue.
            Assert.Equal(1500, list.CommmadWaitTime);

            CmdFlag_t second = list.Dequeue();
            Assert.Equal(5, second.Target);
            Assert.Equal(BaudRate_t.Default, second.BaudRate);
            Assert.Equal(1, second.Value);
            Assert.Equal(200, list.CommmadWaitTime);
            Assert.False(list.IsContainMisson);
        }
    }
}
