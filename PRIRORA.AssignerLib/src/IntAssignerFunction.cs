/*
 * Integer function with an input range. Input clamps each int value into the range before passing
 * it to the abstract IntInput, and logs unsupported types as errors. CollatePrepareData sends the
 * range as TravelMin and TravelMax. SetRange changes the range and prepares again so the new
 * travel is sent.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public abstract class IntAssignerFunction : DisableableAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(IntAssignerFunction));

        /// <summary>
        /// The range defaults to int.MinValue and int.MaxValue, which means no clamping.
        /// </summary>
        private int m_rangeMin;
        private int m_rangeMax;

        /// <summary>
        /// Receives a new args object holding the value already clamped into the range.
        /// </summary>
        protected abstract void IntInput(IntValueEventArgs e);

        protected IntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs = DisplayAs.SimpleInt, IntValueEventArgs initVal = null,
            int min = Int32.MinValue, int max = Int32.MaxValue, InputValidity inputValid = InputValidity.Valid,
            OutputValidity outputValid = OutputValidity.Valid
            )
            : base(name, regularity, regular, index, displayAs, initVal, inputValid, outputValid)
        {
            m_rangeMin = min;
            m_rangeMax = max;
        }

        /// <summary>
        /// Sets a new input/travel range, then prepares again.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void SetRange(int min, int max)
        {
            m_rangeMin = min;
            m_rangeMax = max;
            // Prepares again so the new travel range is sent in the prepare data.
            PrepareAgain();
        }

        protected sealed override internal void Input(ValueEventArgs e)
        {
            IntValueEventArgs intArgs = e as IntValueEventArgs;
            if (intArgs != null)
            {
                // Clamping example with min 0 and max 100: -5 becomes 0, 150 becomes 100, and 42
                // is kept.
                int newVal;

                //Clamp to ranges.
                if (intArgs.IntValue < m_rangeMin)
                {
                    newVal = m_rangeMin;
                }
                else if (intArgs.IntValue > m_rangeMax)
                {
                    newVal = m_rangeMax;
                }
                else
                {
                    newVal = intArgs.IntValue;
                }

                IntInput(new IntValueEventArgs(newVal));
            }
            else if (!(e is TouchValueEventArgs))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "{0} Input received value of unsupported type {1}.", Id, e.GetType()); 
            }
        }

        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                PrepareData = new IntPrepareEventArgs();
            }

            var intArgs = PrepareData as IntPrepareEventArgs;
            // PrepareData must be an IntPrepareEventArgs or a subclass set by a derived class.
            PriroraAssert.Assert(intArgs != null);

            // The travel range is the same range that Input clamps to.
            intArgs.TravelMin = m_rangeMin;
            intArgs.TravelMax = m_rangeMax;

            base.CollatePrepareData();
        }

        public void SendIntValue(int intValue)
        {
            // Sent to the displays as given, without clamping to the range.
            SendToDisplays(new IntValueEventArgs(intValue));
        }
    }
}
