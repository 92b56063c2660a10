/*
 * Turns each scroll input into repeated press and release pairs sent from one of two controls,
 * which are assigned by id to the up and down switch functions. Scroll input reaches
 * ScrollFunction.Input, which calls back into the adaptor's Scroll. Any other input type is traced
 * as an error and does nothing. Prepare data arriving at the up control is passed on to the scroll
 * function, while the down control's prepare data is not followed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Makes one scroll function out of an up switch and a down switch: each step scrolled up
    /// presses and releases the up switch, each step down the down switch. The scroll function
    /// takes input while the up switch does.
    /// </summary>
    public class SwitchesToScroll
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SwitchesToScroll");

        private readonly AutoEventAssignerControl m_upControl;
        private readonly AutoEventAssignerControl m_downControl;
        private readonly ScrollFunction m_scrollFunction;

        public SwitchesToScroll(FunctionId upSwitchFunctionId, FunctionId downSwitchFunctionId, string scrollFunctionName, IReadOnlyList<string> legends = null)
        {
            // The new id takes its regularity, regular and index from the up switch. For example,
            // up ("Up", Global, 2, 5) with name "Scroll" gives ("Scroll", Global, 2, 5).
            m_scrollFunction = new ScrollFunction(new FunctionId(scrollFunctionName, upSwitchFunctionId.Regularity, upSwitchFunctionId.Regular, upSwitchFunctionId.Index), this, legends);
            m_upControl = new AutoEventAssignerControl();
            m_downControl = new AutoEventAssignerControl();
            m_upControl.PrepareChanged += (sender, e) => HelperFunctions.PassOnPrepareData(e, m_scrollFunction, false, true, true, true);
            Assigner.TheAssigner.AssignById(m_upControl, upSwitchFunctionId);
            Assigner.TheAssigner.AssignById(m_downControl, downSwitchFunctionId);
        }

        public FunctionId ScrollFunctionId => m_scrollFunction.Id;

        private void Scroll(int steps, short surfaceId)
        {
            // The sign picks the switch: +3 sends three up pairs, -2 sends two down pairs, and 0
            // sends nothing, because the loop runs Math.Abs(0) = 0 times.
            var control = steps > 0 ? m_upControl : m_downControl;
            for (var step = 0; step < Math.Abs(steps); step++)
            {
                // Press then release for every step, so the switch is never left held down between
                // steps.
                control.Send(new SwitchValueEventArgs(SwitchEventType.Press, surfaceId));
                control.Send(new SwitchValueEventArgs(SwitchEventType.Release, surfaceId));
            }
        }

        private class ScrollFunction : AssignerFunction
        {
            private readonly SwitchesToScroll m_adaptor;

            /// <summary>
            /// It starts at scroll value 0, with output valid and input invalid.
            /// </summary>
            public ScrollFunction(FunctionId functionId, SwitchesToScroll adaptor, IReadOnlyList<string> legends)
                : base(functionId, DisplayAs.None, new ScrollValueEventArgs(0), InputValidity.Invalid, OutputValidity.Valid, DisplayUnits.NoUnits)
            {
                m_adaptor = adaptor;
                if (legends != null)
                {
                    AddLegends(legends);
                }
            }

            protected internal override void Input(ValueEventArgs e)
            {
                if (e is ScrollValueEventArgs scroll)
                {
                    m_adaptor.Scroll(scroll.ScrollValue, scroll.SurfaceId);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "{0} expected ScrollValueEventArgs but got {1}", Id, e?.GetType());
                }
            }

            protected override void CollatePrepareData()
            {
                // Prepare data of any other type, or null, is replaced by a fresh
                // ScrollPrepareEventArgs before the base collates it.
                if (!(PrepareData is ScrollPrepareEventArgs))
                {
                    PrepareData = new ScrollPrepareEventArgs();
                }

                base.CollatePrepareData();
            }
        }
    }
}
