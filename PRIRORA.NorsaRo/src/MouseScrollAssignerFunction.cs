/*
 * Turns scroll input into mouse wheel movement. Input ignores anything other than
 * ScrollValueEventArgs. It builds a state with no X or Y movement, no buttons and the scroll value
 * as the wheel, and hands that state to the callback. CollatePrepareData makes sure the prepare
 * data is ScrollPrepareEventArgs before the base class collates it.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.NorsaRo
{
    public class MouseScrollAssignerFunction : AssignerFunction
    {
        public MouseScrollAssignerFunction(Action<PriroraDeviceMouseState> sendMouseStateAction) : base(
            "MouseScrollAssignerFunction",
            AssignerRegularity.Permanent,
            0,
            0,
            DisplayAs.VolumeSwitchesType, s_initialArgs, InputValidity.Valid,
            OutputValidity.Valid, DisplayUnits.Binary)
        {
            AddLegends(s_legends);
            m_sendMouseStateAction = sendMouseStateAction;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            ScrollValueEventArgs deltaArgs = e as ScrollValueEventArgs;
            if (deltaArgs == null)
            {
                return;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, $"Input deltaArgs = {deltaArgs.ScrollValue}");
            // The sbyte wheel field holds -128..127, so the scroll value must fit that range to
            // keep its meaning.
            PriroraDeviceMouseState mouseState = new PriroraDeviceMouseState(0, 0, 0, (sbyte)deltaArgs.ScrollValue);
            m_sendMouseStateAction(mouseState);
        }

        protected override void CollatePrepareData()
        {
            // Any prepare data of another type, including null, is replaced with a fresh
            // ScrollPrepareEventArgs.
            if (!(PrepareData is ScrollPrepareEventArgs))
            {
                PrepareData = new ScrollPrepareEventArgs();
            }
            base.CollatePrepareData();
        }

        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("MouseScrollAssignerFunction");

        private static readonly string[] s_legends = new[] {"Mous", "Mouse Scroll"};
        /// <summary>
        /// The initial value reports zero scroll.
        /// </summary>
        private static readonly ScrollValueEventArgs s_initialArgs = new ScrollValueEventArgs(0);

        private readonly Action<PriroraDeviceMouseState> m_sendMouseStateAction;
    }
}
