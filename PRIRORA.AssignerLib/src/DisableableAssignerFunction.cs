/*
 * Adds an enable switch on top of the input and output validity held by the AssignerFunction base
 * class. The validity a caller asks for is stored here apart from the validity that is actually
 * pushed to the base class. While the relevant enable is not Enabled, Invalid is pushed in its
 * place. SetEnable and both validity setters recompute what is pushed through UpdateInputValid and
 * UpdateOutputValid. Derived classes can override FunctionInputEnable or FunctionOutputEnable to
 * add further conditions.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public abstract class DisableableAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// Overall enable state, set to Enabled by the constructor and changed afterwards by
        /// SetEnable.
        /// </summary>
        private FunctionEnableState m_functionEnable;
        /// <summary>
        /// Requested input validity, kept while disabled so that re-enabling restores it rather
        /// than leaving Invalid behind.
        /// </summary>
        private InputValidity m_functionInputValidity;
        /// <summary>
        /// Requested output validity, kept for the same reason as the input one.
        /// </summary>
        private OutputValidity m_functionOutputValidity;

        protected FunctionEnableState Enable => m_functionEnable;
        // Adding an extra level of "enable"ness so that extra InputEnable logic can be added in derived classes
        protected virtual FunctionEnableState FunctionInputEnable => m_functionEnable;
        protected virtual FunctionEnableState FunctionOutputEnable => m_functionEnable;

        protected DisableableAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs = DisplayAs.None, ValueEventArgs initialValue = null, InputValidity inputValid = InputValidity.Valid,
            OutputValidity outputValid = OutputValidity.Valid, DisplayUnits displayUnits = DisplayUnits.None,
            LedColourType baseColour = LedColourType.Green)
            : this(new FunctionId(name, regularity, regular, index), displayAs, initialValue, inputValid, 
                  outputValid, displayUnits, baseColour)
        {
        }

        protected DisableableAssignerFunction(FunctionId functionId, DisplayAs displayAs,
            ValueEventArgs initialValue = null, InputValidity inputValid = InputValidity.Valid,
            OutputValidity outputValid = OutputValidity.Valid, DisplayUnits displayUnits = DisplayUnits.None,
            LedColourType baseColour = LedColourType.Green)
            : base(functionId, displayAs, initialValue, inputValid, outputValid, displayUnits, baseColour, true)
        {
            m_functionInputValidity = inputValid;
            m_functionOutputValidity = outputValid;
            // Functions start enabled, so the requested validities passed to the constructor are
            // the effective ones at first.
            m_functionEnable = FunctionEnableState.Enabled;
        }



        public void SetEnable(FunctionEnableState enableState)
        {
            m_functionEnable = enableState;

            // The non-short-circuit | makes both updates run even when the first reports a change.
            // Both pass false so that PrepareAgain runs at most once, and only when either
            // validity changed.
            if (UpdateInputValid(false) | UpdateOutputValid(false))
            {
                PrepareAgain();
            }
        }

        public sealed override bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
        {
            bool inputValidityChanged = false;
            // A request equal to the stored one returns false without pushing anything to the base
            // class.
            if (validity != m_functionInputValidity)
            {
                m_functionInputValidity = validity;
                inputValidityChanged = UpdateInputValid(prepareAgain);
            }

            return inputValidityChanged;
        }

        public sealed override bool SetOutputValidity(OutputValidity validity, bool prepareAgain = true)
        {
            bool outputValidityChanged = false;
            if (validity != m_functionOutputValidity)
            {
                m_functionOutputValidity = validity;
                outputValidityChanged = UpdateOutputValid(prepareAgain);
            }

            return outputValidityChanged;
        }

        protected bool UpdateInputValid(bool prepareAgain = true)
        {
            // For example, when disabled with a requested validity of Valid, Invalid is pushed.
            // After SetEnable(Enabled), Valid is pushed again.
            var newValidity = FunctionInputEnable == FunctionEnableState.Enabled
                ? m_functionInputValidity
                : InputValidity.Invalid;
            // Returns the base class's change flag, which SetEnable and SetInputEnable use to
            // decide whether to prepare again.
            return base.SetInputValidity(newValidity, prepareAgain);
        }

        protected bool UpdateOutputValid(bool prepareAgain = true)
        {
            var newValidity = FunctionOutputEnable == FunctionEnableState.Enabled
                ? m_functionOutputValidity
                : OutputValidity.Invalid;
            return base.SetOutputValidity(newValidity, prepareAgain);
        }
    }
}
