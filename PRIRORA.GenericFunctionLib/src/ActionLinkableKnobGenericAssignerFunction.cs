using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A KnobGenericAssignerFunction that implements IActionLinkable
    /// </summary>
    public class ActionLinkableKnobGenericAssignerFunction : KnobGenericAssignerFunction, IActionLinkable
    {
        /// <summary>
        /// Creates an ActionLinkableKnobGenericAssignerFunction
        /// </summary>
        public ActionLinkableKnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends, RealGenericFunction genFunc, bool inverted = false, ScaleType scale = ScaleType.Linear, double travelMultiplier = 1, DisplayUnits displayUnits = DisplayUnits.Differential) : base(functionId, displayAs, legends, genFunc, inverted, scale, double.NaN, double.NaN, travelMultiplier, displayUnits) { }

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
