/*
 * Groups intercancelling switch functions. When one member calls in, every other member that reads
 * as pressed is given an injected release. Members add themselves from their constructors. The
 * list only grows, and a function added twice is visited twice.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class MomentarySwitchLedDawAssignerFunctionIntercancelSet
    {
        private readonly List<IntercancellingSwitchLedDawAssignerFunction> m_functionsToIntercancel;

        public MomentarySwitchLedDawAssignerFunctionIntercancelSet()
        {
            m_functionsToIntercancel = new List<IntercancellingSwitchLedDawAssignerFunction>();
        }

        public void AddSwitchFunction(IntercancellingSwitchLedDawAssignerFunction functionToAdd)
        {
            m_functionsToIntercancel.Add(functionToAdd);
        }

        public void ActOnFunctionPress(IntercancellingSwitchLedDawAssignerFunction pressedFunction)
        {
            foreach (var functionToIntercancel in m_functionsToIntercancel)
            {
                // ReferenceEquals skips the calling function, so it is never released by its own
                // call.
                if (!ReferenceEquals(functionToIntercancel, pressedFunction) && functionToIntercancel.IsPressed())
                {
                    functionToIntercancel.InjectRelease();
                }
            }
        }
    }
}
