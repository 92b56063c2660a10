/*
 * Splits one switch into a single-press function and a long-press function by timing.
 * SwitchFunction.Input maps press to Pressed and release to Released. These share m_pressed,
 * m_longPressSent and the timer under m_lock with LongPressTimeout, which a one-shot
 * System.Threading.Timer runs on a thread-pool thread. Three controls are assigned by id: two send
 * the decided events, and the LED control only receives display values for the switch. Every Send
 * happens after m_lock is released.
 */
using System.Collections.Generic;
using System.Threading;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// One switch for two functions: a press released within longPressMs goes to the single-press
    /// function (press and release together, on release); a press held longer goes to the
    /// long-press function (press once held that long, release on release). The switch shows the
    /// LED function's values and the single-press function's prepare data.
    /// </summary>
    public class TwoToOneSwitch
    {
        public enum FunctionType
        {
            /// <summary>
            /// Switch values are forwarded to the function's input as they are decided.
            /// </summary>
            ForwardValuesToInputOutput,
        }

        private readonly AutoEventAssignerControl m_singlePressControl = new AutoEventAssignerControl();
        private readonly AutoEventAssignerControl m_longPressControl = new AutoEventAssignerControl();
        private readonly AutoEventAssignerControl m_ledControl = new AutoEventAssignerControl();
        private readonly SwitchFunction m_switchFunction;
        /// <summary>
        /// Defaults to 500 ms. A release before this counts as a single press.
        /// </summary>
        private readonly int m_longPressMs;
        private readonly object m_lock = new object();
        /// <summary>
        /// Null when no press is in progress. It is replaced on each press and disposed on release.
        /// </summary>
        private Timer m_longPressTimer;
        private bool m_pressed;
        /// <summary>
        /// Set once the timeout has sent the long press, so Released sends only the long-press
        /// release.
        /// </summary>
        private bool m_longPressSent;

        public TwoToOneSwitch(FunctionId singlePressFunctionId, FunctionId ledFunctionId, FunctionId switchFunctionId, FunctionId longPressFunctionId,
            FunctionType singlePressFunctionType = FunctionType.ForwardValuesToInputOutput, FunctionType longPressFunctionType = FunctionType.ForwardValuesToInputOutput,
            IReadOnlyList<string> legends = null, int longPressMs = 500)
        {
            m_longPressMs = longPressMs;
            m_switchFunction = new SwitchFunction(switchFunctionId, this, legends);
            // Prepare data is taken only from the single-press function, not from the long-press
            // one.
            m_singlePressControl.PrepareChanged += (sender, e) => HelperFunctions.PassOnPrepareData(e, m_switchFunction, legends == null, true, true, true);
            m_ledControl.DisplayChanged += (sender, e) => m_switchFunction.SendToDisplays(e);
            Assigner.TheAssigner.AssignById(m_singlePressControl, singlePressFunctionId);
            Assigner.TheAssigner.AssignById(m_longPressControl, longPressFunctionId);
            Assigner.TheAssigner.AssignById(m_ledControl, ledFunctionId);
        }

        public FunctionId SwitchFunctionId => m_switchFunction.Id;

        private void Pressed(short surfaceId)
        {
            lock (m_lock)
            {
                m_pressed = true;
                m_longPressSent = false;
                // A second press without a release disposes the pending timer and restarts the
                // count, so timing runs from the latest press.
                m_longPressTimer?.Dispose();
                // One-shot: due after m_longPressMs with period Timeout.Infinite. surfaceId is
                // captured so the long press carries the pressing surface.
                m_longPressTimer = new Timer(_ => LongPressTimeout(surfaceId), null, m_longPressMs, Timeout.Infinite);
            }
        }

        private void LongPressTimeout(short surfaceId)
        {
            lock (m_lock)
            {
                // A callback already running when Released disposed the timer finds m_pressed
                // false here and sends nothing.
                if (!m_pressed || m_longPressSent)
                {
                    return;
                }

                m_longPressSent = true;
            }

            // Sent outside the lock, so the long-press function's handling does not hold m_lock
            // against Pressed and Released.
            m_longPressControl.Send(new SwitchValueEventArgs(SwitchEventType.Press, surfaceId));
        }

        private void Released(short surfaceId)
        {
            bool longPress;
            lock (m_lock)
            {
                // A release with no recorded press, such as a second release in a row, is ignored.
                if (!m_pressed)
                {
                    return;
                }

                m_pressed = false;
                m_longPressTimer?.Dispose();
                m_longPressTimer = null;
                // With 500 ms: a release at 300 ms finds false and sends press plus release to the
                // single-press function. A release at 800 ms finds true and sends only the
                // long-press release.
                longPress = m_longPressSent;
            }

            if (longPress)
            {
                m_longPressControl.Send(new SwitchValueEventArgs(SwitchEventType.Release, surfaceId));
            }
            else
            {
                m_singlePressControl.Send(new SwitchValueEventArgs(SwitchEventType.Press, surfaceId));
                m_singlePressControl.Send(new SwitchValueEventArgs(SwitchEventType.Release, surfaceId));
            }
        }

        private class SwitchFunction : AssignerFunction
        {
            private readonly TwoToOneSwitch m_adaptor;

            public SwitchFunction(FunctionId functionId, TwoToOneSwitch adaptor, IReadOnlyList<string> legends)
                : base(functionId, DisplayAs.Switch, null, InputValidity.Invalid, OutputValidity.Invalid, DisplayUnits.Invalid)
            {
                m_adaptor = adaptor;
                if (legends != null)
                {
                    AddLegends(legends);
                }
            }

            protected internal override void Input(ValueEventArgs e)
            {
                // Non-switch input casts to null and matches no case. That input, like any switch
                // value other than Press or Release, is dropped.
                switch ((e as SwitchValueEventArgs)?.SwitchValue)
                {
                    case SwitchEventType.Press:
                        m_adaptor.Pressed(e.SurfaceId);
                        break;
                    case SwitchEventType.Release:
                        m_adaptor.Released(e.SurfaceId);
                        break;
                }
            }
        }
    }
}
