using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// An EnumGenericAssignerFunction that implements IActionLinkable
    /// </summary>
    /// <typeparam name="TEnum"></typeparam>
    public class ActionLinkableEnumGenericAssignerFunction<TEnum> : EnumGenericAssignerFunction<TEnum>, IActionLinkable where TEnum:struct
    {
        /// <summary>
        /// Creates an ActionLinkableEnumGenericAssignerFunction
        /// </summary>
        /// <param name="functionId"></param>
        /// <param name="legends"></param>
        /// <param name="genFunc"></param>
        /// <param name="displayAs"></param>
        public ActionLinkableEnumGenericAssignerFunction(FunctionId functionId, string[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.Colour) : base(functionId, legends, genFunc, displayAs) {}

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
                // the call. SetValue goes to the partner's function, not its Input, so the partner
                // does not forward the value back.
                linkedPart?.GenericFunction.SetValue(valueToOutput);
            }
            return valueToOutput;
        }
    }
}
