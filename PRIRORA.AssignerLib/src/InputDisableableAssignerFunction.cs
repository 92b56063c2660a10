/*
 * Adds an input-only enable to DisableableAssignerFunction. The effective input enable is Enabled
 * only when both this input enable and the overall enable are Enabled. Output validity still
 * follows the overall enable alone.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public abstract class InputDisableableAssignerFunction : DisableableAssignerFunction
    {
        private FunctionEnableState m_functionInputEnable;

        /// <summary>
        /// For example, input enable Disabled with overall Enabled gives Disabled, so
        /// UpdateInputValid pushes InputValidity.Invalid.
        /// </summary>
        protected override FunctionEnableState FunctionInputEnable
        {
            get
            {
                if (m_functionInputEnable != FunctionEnableState.Enabled ||
                    Enable != FunctionEnableState.Enabled)
                {
                    return FunctionEnableState.Disabled;
                }

                return FunctionEnableState.Enabled;
            }
        }

        protected InputDisableableAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs, ValueEventArgs initialValue = null, InputValidity inputValid = InputValidity.Valid,
            OutputValidity outputValid = OutputValidity.Valid, DisplayUnits displayUnits = DisplayUnits.None,
            LedColourType baseColour = LedColourType.Green)
            : this(new FunctionId(name, regularity, regular, index), displayAs, initialValue, inputValid,
                  outputValid, displayUnits, baseColour)
        {
        }

        protected InputDisableableAssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs initialValue = null,
            InputValidity inputValid = InputValidity.Valid, OutputValidity outputValid = OutputValidity.Valid,
            DisplayUnits displayUnits = DisplayUnits.None, LedColourType baseColour = LedColourType.Green) : 
            base(functionId, displayAs, initialValue, inputValid, outputValid, displayUnits, baseColour)
        {
            // Starts enabled, so by default only the overall enable matters.
            m_functionInputEnable = FunctionEnableState.Enabled;
        }

        public void SetInputEnable(FunctionEnableState inputEnableState)
        {
            m_functionInputEnable = inputEnableState;

            // Only input validity is recomputed. Preparing again happens only if the effective
            // input validity changed.
            if (UpdateInputValid(false))
            {
                PrepareAgain();
            }
        }
    }
}
