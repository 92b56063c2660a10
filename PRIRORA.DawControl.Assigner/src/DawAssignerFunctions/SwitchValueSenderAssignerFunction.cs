/*
 * An internal LED function that only carries values outward to displays, driven by a notifier
 * manager through SendToDisplays.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class SwitchValueSenderAssignerFunction : AssignerFunction
    {
        public SwitchValueSenderAssignerFunction(FunctionId functionId) 
            : base(functionId, DisplayAs.Led, null, InputValidity.Internal, OutputValidity.Internal)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
            // Direct input is rejected with an exception, so this function must only be used as a
            // sender.
            throw new NotImplementedException("This function does not accept input");
        }
    }
}
