using System;
using System.Diagnostics;
using System.Windows.Threading;
using Xunit;

namespace MelteTia.Tests.DalroZo
{
    public class ThreadTests
    {
        [Fact]
        public void Delaym_WaitsAtLeastTheTimeWhilePumpingTheDispatcher()
        {
            bool ran = false;
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => ran = true));
            var watch = Stopwatch.StartNew();

            global::Thread.Delay.Delaym(100);

            Assert.True(watch.ElapsedMilliseconds >= 100);
            Assert.True(ran);
        }

        [Fact]
        public void Timer_RaisesTickAfterSetTicksAndStart()
        {
            var timer = new global::Thread.Timer();
            int ticks = 0;
            timer.TimerTickEvent += (s, e) => ticks++;
            timer.SetTicks(0, 0, 20);
            timer.Start();

            // Under Mono the thread pool behind DispatcherTimer can take most of a second to start,
            // so this pumps for up to 5 s until the first tick.
            for (int i = 0; i < 100 && ticks == 0; i++)
                global::Thread.Delay.Delaym(50);
            timer.Stop();

            Assert.True(ticks > 0);
        }
    }
}
