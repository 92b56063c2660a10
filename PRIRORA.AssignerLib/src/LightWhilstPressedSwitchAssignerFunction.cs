/*
 * Trigger switch with no action of its own: only the pressed and released LED statuses given to
 * the base class have any effect. The optional initial LED status and the legends also go to
 * TriggerSwitchAssignerFunction.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class LightWhilstPressedSwitchAssignerFunction : TriggerSwitchAssignerFunction
    {
        /// <summary>
        /// The LED is on while pressed and off when released unless other statuses are given.
        /// </summary>
        public LightWhilstPressedSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            string[] legends, LedStatus pressedLedStatus = LedStatus.LedOn, LedStatus releasedLedStatus = LedStatus.LedOff, LedStatus? initialLedStatus = null,
            LedColourType baseColour = LedColourType.Green)
            : this(new FunctionId(name, regularity, regular, index), legends, pressedLedStatus,
                  releasedLedStatus, initialLedStatus, baseColour)
        {
        }

        /// <summary>
        /// Protected so that derived classes can pass their own FunctionId.
        /// </summary>
        protected LightWhilstPressedSwitchAssignerFunction(FunctionId functionId, string[] legends,
            LedStatus pressedLedStatus = LedStatus.LedOn, LedStatus releasedLedStatus = LedStatus.LedOff,
            LedStatus? initialLedStatus = null, LedColourType baseColour = LedColourType.Green)
            : base(functionId, pressedLedStatus, releasedLedStatus, initialLedStatus, baseColour, legends)
        {
        }

        /// <summary>
        /// Sealed and empty, so no derived class can attach an action to the trigger.
        /// </summary>
        protected sealed override void TriggerInput()
        {
        }
    }
}
