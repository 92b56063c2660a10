using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A SwitchGenericAssignerFunction that implements IActionLinkable
    /// </summary>
    public class ActionLinkableSwitchGenericAssignerFunction : SwitchGenericAssignerFunction, IActionLinkable
    {
        /// <summary>
        /// Create an ActionLinkableSwitchGenericAssignerFunction
        /// </summary>
        /// <param name="functionId"></param>
        /// <param name="legends"></param>
        /// <param name="genFunc"></param>
        public ActionLinkableSwitchGenericAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, GenericFunction genFunc) : base(functionId, legends, genFunc){ }

        /// <summary>
        /// The linked action partner
        /// </summary>
        public GenericAssignerFunction LinkedPartner { get; set; }

        /// <summary>
        /// Handles the AssignerAction call, passing data on to a linked assigner function
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // Forwarding only happens when the base accepts the action.
            var valueToOutput = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
            if (ignoreAction == false)
            {
                var linkedPart = LinkedPartner;
                // The partner is read into a local once so it cannot change between the check and
                // the call. Using SetValue avoids the partner's Input path, so the value does not
                // bounce back.
                linkedPart?.GenericFunction.SetValue(valueToOutput);
            }
            return valueToOutput;
        }
    }
}
