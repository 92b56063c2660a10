/*
 * A display-only assigner function that shows switch values pushed to it through SendToDisplays,
 * for example by a notifier manager. It accepts no input, and any call to Input throws
 * NotImplementedException.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class SwitchValueSenderAssignerFunction : AssignerFunction
    {
        public SwitchValueSenderAssignerFunction(FunctionId functionId)
            : base(
                functionId,
                DisplayAs.DisplaysSwitchValue,
                null,
                InputValidity.Empty,
                OutputValidity.Empty,
                DisplayUnits.Value,
                default(LedColourType),
                true
            )
        {
        }

        protected internal override void Input(ValueEventArgs e)
        {
            throw new NotImplementedException("This function does not accept input");
        }
    }
}
