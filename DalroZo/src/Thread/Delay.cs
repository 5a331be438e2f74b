/*
 * Holds two UI-thread timing helpers built on the WPF dispatcher. Delaym waits a given number of
 * milliseconds while repeatedly pumping queued dispatcher work through DispatcherHelper.DoEvents,
 * so input and rendering keep running during the wait. Timer wraps a private DispatcherTimer and
 * re-raises each Tick as TimerTickEvent through Timer_Code. Initial replaces the inner timer,
 * SetTicks retunes the current one and records values for GetTicksSetting, and Start and Stop
 * toggle isStart.
 */
using System;
using System.Windows.Threading;
using System.Security.Permissions;

namespace Thread
{
    public class Delay
    {
        public static void Delaym(int mm)
        {
            DateTime current = DateTime.Now;
            // The deadline is fixed at the start time and checked against the wall clock, so the
            // wait lasts at least mm milliseconds however long each pump takes; when mm is zero or
            // negative the body never runs.
            while (current.AddMilliseconds(mm) > DateTime.Now)
            {
                DispatcherHelper.DoEvents();
            }
        }

        public static class DispatcherHelper
        {
            [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            public static void DoEvents()
            {
                DispatcherFrame frame = new DispatcherFrame();
                // ExitFrames is queued at Background priority, below input and rendering, so the
                // nested frame handles that more urgent work before it reaches this operation and
                // ends.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
                // PushFrame runs a nested message loop until ExitFrames clears Continue; an
                // InvalidOperationException from it is swallowed and the call just returns.
                try { Dispatcher.PushFrame(frame); }
                catch (InvalidOperationException) { }
            }

            private static object ExitFrames(object frame)
            {
                ((DispatcherFrame)frame).Continue = false;

                return null;
            }
        }
    }

    public class Timer
    {
        private bool _isStart;

        private DispatcherTimer dispatcherTimer = new DispatcherTimer();

        public bool isStart
        {
            get { return _isStart; }
        }

        struct TicksSetting
        {
            public int minutes;
            public int seconds;
            public int miliseconds;
        }

        private TicksSetting ticksSet;

        /// <summary>
        /// Tick is wired here, but the interval stays at the DispatcherTimer default of zero until
        /// SetTicks or Initial sets one.
        /// </summary>
        public Timer()
        {
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += Timer_Code;
            _isStart = false;
        }

        public Timer(int seconds)
        {
            dispatcherTimer = new DispatcherTimer();
            // Initial drops the timer created on the line above and builds the one that is kept,
            // with Tick already wired.
            Initial(seconds);
            _isStart = false;
        }

        public Timer(int minutes, int seconds)
        {
            dispatcherTimer = new DispatcherTimer();
            Initial(minutes, seconds);
            _isStart = false;
        }

        public Timer(int minutes, int seconds, int milliseconds)
        {
            dispatcherTimer = new DispatcherTimer();
            Initial(minutes, seconds, milliseconds);
            _isStart = false;
        }


        /// <summary>
        /// Each Initial overload stops the current DispatcherTimer and builds a fresh one wired to
        /// Timer_Code, so each timer instance gets the handler only once.
        /// </summary>
        public void Initial(int seconds)
        {
            Stop();
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += Timer_Code;
            dispatcherTimer.Interval = new TimeSpan(0, 0, seconds);
        }

        public void Initial(int minutes, int seconds)
        {
            Stop();
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += Timer_Code;
            dispatcherTimer.Interval = new TimeSpan(0, minutes, seconds);
        }

        public void Initial(int minutes, int seconds, int milliseconds)
        {
            Stop();
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += Timer_Code;
            // This TimeSpan overload takes days, hours, minutes, seconds and milliseconds, so
            // Initial(1, 30, 500) gives 90,500 ms.
            dispatcherTimer.Interval = new TimeSpan(0, 0, minutes, seconds, milliseconds);
        }


        /// <summary>
        /// Keeps the same DispatcherTimer and its handler and changes only the interval; minutes
        /// and milliseconds are stored as 0.
        /// </summary>
        public void SetTicks(int seconds)
        {
            dispatcherTimer.Interval = new TimeSpan(0, 0, seconds);
            SetTicksSetting(0, seconds, 0);
        }

        public void SetTicks(int minutes, int seconds)
        {
            dispatcherTimer.Interval = new TimeSpan(0, minutes, seconds);
            SetTicksSetting(minutes, seconds, 0);
        }

        public void SetTicks(int minutes, int seconds, int milliseconds)
        {
            dispatcherTimer.Interval = new TimeSpan(0, 0, minutes, seconds, milliseconds);
            SetTicksSetting(minutes, seconds, milliseconds);
        }

        private void SetTicksSetting(int minutes, int seconds, int milliseconds)
        {
            ticksSet.miliseconds = milliseconds;
            ticksSet.seconds = seconds;
            ticksSet.minutes = minutes;
        }

        /// <summary>
        /// Returns minutes, seconds and milliseconds in that order, as last stored by SetTicks; the
        /// Initial overloads leave these values unchanged.
        /// </summary>
        public int[] GetTicksSetting()
        {
            System.Collections.Generic.List<int> ticks = new System.Collections.Generic.List<int>();

            ticks.Add(ticksSet.minutes);
            ticks.Add(ticksSet.seconds);
            ticks.Add(ticksSet.miliseconds);

            return ticks.ToArray();
        }

        public void Start()
        {
            dispatcherTimer.Start();
            _isStart = true;
        }

        public void Stop()
        {
            dispatcherTimer.Stop();
            _isStart = false;
        }

        public event EventHandler TimerTickEvent;
        /// <summary>
        /// The sender passed on is this Timer rather than the inner DispatcherTimer, and the tick
        /// is dropped when nothing is subscribed.
        /// </summary>
        private void Timer_Code(object sender, EventArgs e)
        {
            TimerTickEvent?.Invoke(this,e);
        }
    }
}
