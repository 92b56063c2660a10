/*
 * Holds the group of intercancelling switch functions. When one member is pressed, every other
 * member that reports itself pressed receives an injected release.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class MomentarySwitchLedDawAssignerFunctionIntercancelSet
    {
        public MomentarySwitchLedDawAssignerFunctionIntercancelSet()
        {
            m_functionsToIntercancel = new List<IntercancellingSwitchLedDawAssignerFunction>();
        }

        public void AddSwitchFunction(IntercancellingSwitchLedDawAssignerFunction functionToAdd)
        {
            // No duplicate check is made, and a function added twice is simply visited twice.
            m_functionsToIntercancel.Add(functionToAdd);
        }

        public void ActOnFunctionPress(IntercancellingSwitchLedDawAssignerFunction pressedFunction)
        {
            foreach (IntercancellingSwitchLedDawAssignerFunction containedFunction in m_functionsToIntercancel)
            {
                // The reference comparison skips the function being pressed, so only the other
                // members are released.
                if (containedFunction != pressedFunction && containedFunction.IsPressed())
                {
                    containedFunction.InjectRelease();
                }
            }
        }
        
        private readonly List<IntercancellingSwitchLedDawAssignerFunction> m_functionsToIntercancel;
    }
}
