using System;
using System.Windows.Threading;

namespace AccSer.Helper
{
    /// <summary>
    /// Runs an action once after a delay, on the given dispatcher's thread.
    /// </summary>
    public class Future
    {
        private DispatcherTimer timer;
        private Action Action { get; set; }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopped before the action runs, so a slow action never causes a second tick.
            this.timer.Stop();
            this.Action?.Invoke();
        }

        public static void Delay(TimeSpan duration, Action act, Dispatcher dispatcher = null)
        {
            Future fm = new Future();
            fm.Action = act;
            fm.timer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher ?? Dispatcher.CurrentDispatcher) { Interval = duration };
            fm.timer.Tick += fm.Timer_Tick;
            fm.timer.Start();
        }
    }
}
