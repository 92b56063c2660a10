/*
 * A switch assigner that keeps the SwitchGenericAssignerFunction behaviour but takes its default
 * LED states in swapped order. Both AssignerAction and GetLinkedInputValue turn GetOn and GetOff
 * requests into the concrete On and Off values before the base class sees them. Non-switch values
 * and other switch values pass through unchanged. For example, a raw GetOff reaches the base
 * AssignerAction as Off.
 */
namespace PRIRORA.GenericFunctionLib
{
    using NetworkTypes;

    public class InvertedSwitchGenericAssignerFunction : SwitchGenericAssignerFunction
    {
        #region Constructors 
        public InvertedSwitchGenericAssignerFunction(FunctionId functionId, string[] legends, GenericFunction genFunc)
            :
                base(functionId, legends, genFunc)
        {
            // Runs after the base constructor body: the default off LED value goes in the first
            // position and the default on value in the second, with null as the third argument.
            SetLedStates(s_defaultOffLedValue, s_defaultOnLedValue, null);
        }

        public InvertedSwitchGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, GenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
        {
        }
        #endregion Constructors 

        #region Methods 
        /// <summary>
        /// Only GetOff and GetOn are rewritten here; any other input, switch or not, goes to the
        /// base unchanged, and ignoreAction comes from the base call.
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            SwitchValueEventArgs swvea;
            ValueEventArgs rawValue = linkedRawInputVal;
            if ((swvea = linkedRawInputVal as SwitchValueEventArgs) != null)
            {
                if (swvea.SwitchValue == SwitchEventType.GetOff)
                {
                    rawValue = SwitchValueEventArgs.Off;
                }
                else
                {
                    if (swvea.SwitchValue == SwitchEventType.GetOn)
                    {
                        rawValue = SwitchValueEventArgs.On;
                    }
                }
            }

            return base.AssignerAction(currentDisplayValue, currentUngroupedValue, rawValue, out ignoreAction);
        }

        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
        {
            ValueEventArgs retVal;
            SwitchValueEventArgs swvea = rawInputValue as SwitchValueEventArgs;
            // A raw input that already equals On or Off (compared with ==) is used directly,
            // without consulting the base.
            if ((swvea != null) && ((swvea == SwitchValueEventArgs.On) || (swvea == SwitchValueEventArgs.Off)))
            {
                // This maps On to On and Off to Off, so the value handed on is always one of the
                // two shared instances.
                retVal = (swvea == SwitchValueEventArgs.On) ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off;
            }
            else
            {
                // For any other raw input the base decides the linked value; if that result is a
                // GetOn or GetOff request, it is replaced by On or Off. For example, a base result
                // of GetOn comes back as On.
                if ((swvea = (retVal = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue)) as SwitchValueEventArgs) != null)
                {
                    if (swvea.SwitchValue == SwitchEventType.GetOn)
                    {
                        retVal = SwitchValueEventArgs.On;
                    }
                    else
                    {
                        if (swvea.SwitchValue == SwitchEventType.GetOff)
                        {
                            retVal = SwitchValueEventArgs.Off;
                        }
                    }
                }
            }

            // A base result that is not a switch value, or a switch value other than GetOn or
            // GetOff, is returned as the base gave it.
            return retVal;
        }
        #endregion Methods 
    }
}
