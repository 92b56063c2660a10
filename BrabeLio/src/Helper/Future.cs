/*
 * Runs an action once, after a delay, through a DispatcherTimer: Delay gives a fresh Future its
 * action and interval and starts the timer.
 */
using System;
using System.Windows.Threading;

namespace BrabeLio.Helper
{
    /// <summary>
    /// Wraps a DispatcherTimer to run an action once after a delay.
    /// </summary>
    public class Future
    {
        DispatcherTimer timer { get; set; } = new DispatcherTimer();

        private Action Action { get; set; }

        public Future()
        {
            timer.Tick += Timer_Tick;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps the action to one run.
            this.timer.Stop();
            this.Action?.Invoke();
        }

        public static void Delay(TimeSpan duration, Action act)
        {
            Future fm = new Future();
            fm.Action = act;
            fm.timer.Interval = duration;
            fm.timer.Start();
        }
    }
}
