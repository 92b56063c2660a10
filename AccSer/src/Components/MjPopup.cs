/*
 * Popup that ignores outside clicks for its first half second after opening, can close itself when
 * clicked, and can fade out and close after a set time. Opened starts the 500 ms timer, whose tick
 * sets StaysOpen to false so later outside clicks close it; Closed puts StaysOpen back to true so
 * each opening gets the same delay. When CloseDuration holds a TimeSpan, Opened also starts a
 * one-shot timer whose tick begins a two-second opacity fade, and the fade's completion closes the
 * popup and removes the animation.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace AccSer.Components
{
    public class MjPopup : System.Windows.Controls.Primitives.Popup
    {
        public bool CloseOnClick { get; set; }

        /// <summary>
        /// Shared for the control's lifetime and restarted on every Opened; its tick stops it, so
        /// it fires once per opening.
        /// </summary>
        private DispatcherTimer timerClose = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(500) };
        /// <summary>
        /// Replaced on each opening that has a TimeSpan duration; the old one is unhooked and
        /// stopped first so a stale tick cannot fade a later opening early.
        /// </summary>
        private DispatcherTimer timerCloseWithDuration;

        public MjPopup()
        {
            this.AllowsTransparency = true;
            this.StaysOpen = true;
            this.timerClose.Tick += TimerClose_Tick;
            this.Opened += MjPopup_Opened;
            this.Closed += MjPopup_Closed;
            this.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(MjPopup_MouseLeftButtonDown), true);
        }

        private void MjPopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.CloseOnClick) this.IsOpen = false;
        }

        private void MjPopup_Closed(object sender, EventArgs e)
        {
            if (this.timerCloseWithDuration != null)
            {
                this.timerCloseWithDuration.Tick -= this.TimerCloseWithDuration_Tick;
                this.timerCloseWithDuration.Stop();
            }
            this.StaysOpen = true;
        }

        public static readonly DependencyProperty CloseDurationProperty =
             DependencyProperty.Register("CloseDuration", typeof(Duration), typeof(MjPopup),
             new PropertyMetadata((PropertyChangedCallback)null));

        private void MjPopup_Opened(object sender, EventArgs e)
        {
            Duration t = this.CloseDuration;
            if (this.CloseDuration.HasTimeSpan)
            {
                // Removes any fade left from a previous opening so the popup starts at its base
                // opacity.
                this.BeginAnimation(UIElement.OpacityProperty, null);

                if (this.timerCloseWithDuration != null)
                {
                    this.timerCloseWithDuration.Tick -= this.TimerCloseWithDuration_Tick;
                    this.timerCloseWithDuration.Stop();
                }

                this.timerCloseWithDuration = new DispatcherTimer() { Interval = this.CloseDuration.TimeSpan };
                this.timerCloseWithDuration.Tick += TimerCloseWithDuration_Tick;
                this.timerCloseWithDuration.Start();
            }

            this.timerClose.Start();
        }

        /// <summary>
        /// Stopping first makes the timer one-shot; if the popup was already closed by then, no
        /// fade starts.
        /// </summary>
        private void TimerCloseWithDuration_Tick(object sender, EventArgs e)
        {
            this.timerCloseWithDuration.Stop();
            if (!this.IsOpen) return;
            DoubleAnimation anim = new DoubleAnimation() { From = 1, To = 0, Duration = new Duration(TimeSpan.FromSeconds(2)) };
            anim.Completed += new EventHandler(Anim_Completed);
            this.BeginAnimation(UIElement.OpacityProperty, anim);
        }

        /// <summary>
        /// Clearing the animation afterwards restores the base opacity, which would otherwise stay
        /// held at 0 for the next opening.
        /// </summary>
        private void Anim_Completed(object sender, EventArgs e)
        {
            if (this.IsOpen) this.IsOpen = false;
            this.BeginAnimation(UIElement.OpacityProperty, null);
        }

        private void TimerClose_Tick(object sender, EventArgs e)
        {
            this.timerClose.Stop();
            this.StaysOpen = false;
        }

        /// <summary>
        /// Mouse events are marked handled here, so clicks inside the popup do not bubble on to
        /// elements behind or around it. CloseOnClick still sees them because its handler is added
        /// for handled events too.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            base.OnMouseUp(e);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            base.OnMouseLeftButtonUp(e);
        }

        public Duration CloseDuration
        {
            get { return (Duration)GetValue(CloseDurationProperty); }
            set { SetValue(CloseDurationProperty, value); }
        }
    }
}
