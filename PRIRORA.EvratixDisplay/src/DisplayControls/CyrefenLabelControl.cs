/*
 * Turns value updates into label text events, and can split a dB unit out onto a separate LED
 * flag. Prepare records the latest prepare arguments and, when output is not receiving, blanks the
 * text. Display formats values only while those recorded arguments say receiving. The dB flag
 * state is cached so that DbFlagUpdated fires only when the flag changes.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.DisplayStrings;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public class CyrefenLabelControl : EventAssignerControl
    {
        #region Events
        public event EventHandler<TextValueEventArgs>? TextValueUpdated;
        public event EventHandler<LedValueEventArgs>? DbFlagUpdated;
        #endregion

        #region Fields

        private PrepareEventArgs? m_prepareArgs;

        private readonly ValueDisplayStringGenerator m_valueDisplayStringGenerator;

        private readonly bool m_splitOutDbUnits;

        private readonly int? m_desiredMaxChars;

        /// <summary>
        /// Starts false, so a first SetDbUnitsFlag(false) from Prepare raises nothing.
        /// </summary>
        private bool m_dbUnitsFlagState;
        #endregion

        #region Constructors
        public CyrefenLabelControl(String name, AssignerRegularity regularity, int regular, int index, bool splitOutDbUnits = false, int? desiredMaxChars = null) :
                               base(name, regularity, regular, index)
        {
            m_splitOutDbUnits = splitOutDbUnits;
            m_desiredMaxChars = desiredMaxChars;
            m_valueDisplayStringGenerator = new ValueDisplayStringGenerator(this, false);
        }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// One shared instance is reused for every blanking, so Prepare does not allocate on each
        /// call.
        /// </summary>
        private static readonly TextValueEventArgs s_emptyTextArgs = new TextValueEventArgs(String.Empty);

        public override void Prepare(PrepareEventArgs e)
        {
            m_prepareArgs = e;

            base.Prepare(e);

            if (e.OutputValid != OutputValidity.Receiving)
            {
                TextValueUpdated?.Invoke(this, s_emptyTextArgs);

                if (m_splitOutDbUnits)
                {
                    SetDbUnitsFlag(false);
                }
            }

            return;
        }

        public override void Display(ValueEventArgs e)
        {
            base.Display(e);

            // Relies on Prepare having run first, because m_prepareArgs is dereferenced here
            // without a null check.
            if (m_prepareArgs!.OutputValid == OutputValidity.Receiving)
            {
                // A null desired length means no limit, which is passed on as int.MaxValue.
                ValueDisplayText valueDisplayText = m_valueDisplayStringGenerator.BuildValueDisplayString(e, m_prepareArgs, m_desiredMaxChars ?? int.MaxValue, null, false);

                var valueTextToShow = false;
                String valueText;

                if (m_splitOutDbUnits)
                {
                    // For example, units of "dB" turn the flag on and show only the number. Any
                    // other units, including empty, turn the flag off and show the full ToString
                    // text.
                    var dbUnitsFlagState = valueDisplayText.Units == "dB";

                    SetDbUnitsFlag(dbUnitsFlagState);

                    if (dbUnitsFlagState)
                    {
                        valueTextToShow = true;
                    }
                }

                valueText = valueTextToShow ? valueDisplayText.Value : valueDisplayText.ToString();

                TextValueUpdated?.Invoke(this, new TextValueEventArgs(valueText));
            }

            return;
        }

        #endregion

        #region Private Methods

        private void SetDbUnitsFlag(bool dbUnitsFlagState)
        {
            // Skipping unchanged states means listeners do not see repeated On or Off events.
            if (dbUnitsFlagState != m_dbUnitsFlagState)
            {
                DbFlagUpdated?.Invoke(this, dbUnitsFlagState ? LedValueEventArgs.On : LedValueEventArgs.Off);

                m_dbUnitsFlagState = dbUnitsFlagState;
            }
            return;
        }
        #endregion
    }
}
