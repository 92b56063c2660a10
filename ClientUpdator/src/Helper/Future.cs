/*
 * Wraps a DispatcherTimer to run a callback either once after a delay or repeatedly at an
 * interval. The static factories fill in the private settings. Delay starts its one-shot timer
 * right away, while both Priodic forms return an unstarted Future that the caller must Start. On
 * each tick, a one-shot timer stops itself first. Then the Action and the Action<Future> callbacks
 * each run if set, Counter is incremented, and IsBusy is true around the work.
 */
using System;
using System.Windows.Threading;

namespace ClientUpdator.Helper
{
    public class Future : NotifyPropertyChangedHandler
    {
        /// <summary>
        /// A DispatcherTimer ticks on the dispatcher of the thread that created it, so a Future
        /// should be constructed on the thread whose work it drives.
        /// </summary>
        DispatcherTimer timer { get; set; } = new DispatcherTimer();

        public Future()
        {
            timer.Tick += Timer_Tick; 
        }

        private Dispatcher Dispatcher { get; set; }
        private TimeSpan Duration { get; set; }
        private Action Action { get; set; }
        private Action<Future> ActionFuture { get; set; }
        private bool IsPriodic { get; set; }
        public int Counter { get; set; }

        public bool IsBusy { get; set; }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // If a callback throws, the lines after it do not run, so IsBusy stays true and
            // Counter is not incremented.
            this.IsBusy = true;
            // Stopping before the callback runs means a one-shot fires only once, even if its
            // callback is slow.
            if (!IsPriodic)
            {
                this.Stop();
            }
            if (this.Action != null)
            {
                if (this.Dispatcher != null)
                {
                    this.Dispatcher.Invoke(this.Action);
                }
                else
                {
                    this.Action.Invoke();
                }
            }

            if (this.ActionFuture != null)
            {
                if (this.Dispatcher != null)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ActionFuture(this);
                    }));
                }
                else
                {
                    this.ActionFuture(this);
                }
            }
            // Counts completed ticks. A callback sees the value before this increment, so it reads
            // 0 on the first tick.
            this.Counter++;
            this.IsBusy = false;
        }

        private bool _IsStoping;

        public bool IsStoping
        {
            get { return _IsStoping; }
            set { _IsStoping = value;
                RaisePropertyChanged("IsStoping");
            }
        }


        public void Start()
        {
            // Interval is copied from Duration only at Start, so a new duration takes effect only
            // after a restart, as ChangeDurtion does.
            this.timer.Interval = this.Duration;
            this.timer.Start();
            this.IsStoping = false;
        }

        public void Stop()
        {
            this.timer.Stop();
            this.IsStoping = true;
        }

        public void ChangeDurtion(TimeSpan duration)
        {
            this.Stop();
            this.Duration = duration;
            this.Start();
        }

        public static void Delay(TimeSpan duration, Action act, Dispatcher dispatcher = null)
        {
            Future fm = new Future();
            fm.Duration = duration;
            fm.Action = act;
            fm.IsPriodic = false;
            fm.Start();
        }

        public static Future Priodic(TimeSpan duration, Action act, Dispatcher dispatcher = null)
        {
            Future fm = new Future();
            fm.Duration = duration;
            fm.Action = act;
            fm.IsPriodic = true;
            return fm;
        }

        public static Future Priodic(TimeSpan duration, Action<Future> act, Dispatcher dispatcher = null)
        {
            Future fm = new Future();
            fm.Duration = duration;
            fm.ActionFuture = act;
            fm.IsPriodic = true;
            return fm;
        }
    }

}
