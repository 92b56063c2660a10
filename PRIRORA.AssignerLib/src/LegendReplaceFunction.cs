/*
 * Replaces a function's legends with override text. The text comes first from another function's
 * displayed value, if one is named, and otherwise from a manual list. The legend function is
 * watched through a DisplayIfValidEventAssignerControl assigned to it. Each change it reports
 * refreshes m_legendFunctionLegends and reruns UpdateLegends, as does SetManualOverrideLegends.
 * UpdateLegends picks one source and hands the result to SetOverrideLegends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class LegendReplaceFunction : StraightThroughFunction
    {
        static readonly IReadOnlyList<string> s_emptyStringList = Array.Empty<string>();
        IReadOnlyList<string> m_manualLegends;
        IReadOnlyList<string> m_legendFunctionLegends;

        readonly bool m_applyBlankOverrideLegends;
        

        /// <summary>
        /// Builds the new function's id from functionName plus the regularity, regular and index of
        /// originalFunctionId, then chains to the FunctionId constructor.
        /// </summary>
        public LegendReplaceFunction(string functionName, FunctionId originalFunctionId, IReadOnlyList<string> manualOverrideLegends = null, FunctionId legendFunctionId = null, bool preserveOriginalFunctionBlankLegends = true, bool applyBlankOverrideLegends = true, LedColourType? overrideColour = null)
            : this (new FunctionId(functionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index), originalFunctionId, manualOverrideLegends, legendFunctionId, preserveOriginalFunctionBlankLegends, applyBlankOverrideLegends, overrideColour)
        {
        }

        public LegendReplaceFunction(FunctionId functionId, FunctionId originalFunctionId, IReadOnlyList<string> manualOverrideLegends = null, FunctionId legendFunctionId = null, bool preserveOriginalFunctionBlankLegends = true, bool applyBlankOverrideLegends = true, LedColourType? overrideColour = null)
            : base (functionId, originalFunctionId, overrideColour, null, preserveOriginalFunctionBlankLegends)
        {
            m_applyBlankOverrideLegends = applyBlankOverrideLegends;
            m_manualLegends = manualOverrideLegends;
            // Null marks that no legend function is configured. The empty list marks one that is
            // configured but not yet heard from; with applyBlankOverrideLegends true, that empty
            // list already wins over the manual legends.
            m_legendFunctionLegends = legendFunctionId == null ? null : s_emptyStringList;

            if (legendFunctionId != null)
            {
                // The watching control carries this function's own name and position, not those of
                // the legend function.
                var displayIfValidControl = new DisplayIfValidEventAssignerControl(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index);
                displayIfValidControl.DisplayIfValidChanged += LegendFunctionDisplayIfValidChanged;
                Assigner.TheAssigner.AssignById(displayIfValidControl, legendFunctionId);
            }
            
            // Run once here so the chosen override is in place before any event or manual update
            // arrives.
            UpdateLegends();
        }

        void LegendFunctionDisplayIfValidChanged(object sender, ValueEventArgs e)
        {
            // A text event whose text is null, or any event that is neither text nor a string
            // list, resets to the empty list rather than to null. This keeps
            // m_legendFunctionLegends non-null, so UpdateLegends still treats a legend function as
            // configured.
            if (e is TextValueEventArgs txtEvent && txtEvent.TxtValue != null)
            {
                m_legendFunctionLegends = new string[] { txtEvent.TxtValue };
            }
            else if (e is StringListValueEventArgs stringEvent)
            {
                m_legendFunctionLegends = stringEvent.StringListValue;
            }
            else
            {
                m_legendFunctionLegends = s_emptyStringList;
            }
            
            UpdateLegends();
        }

        public void SetManualOverrideLegends(IReadOnlyList<string> manualOverrideLegends)
        {
            m_manualLegends = manualOverrideLegends;
            UpdateLegends();
        }

        /// <summary>
        /// Legend-function text wins over manual legends. A list that LegendsAreBlank reports as
        /// blank is skipped only when m_applyBlankOverrideLegends is false. For example, with blank
        /// application off, a blank legend-function list and usable manual legends, the manual
        /// legends are used; with neither usable, null is passed on.
        /// </summary>
        void UpdateLegends()
        {
            IReadOnlyList<string> newLegends = null;

            if (m_legendFunctionLegends != null)
            {
                if (m_applyBlankOverrideLegends || !LegendsAreBlank(m_legendFunctionLegends))
                {
                    newLegends = m_legendFunctionLegends;
                }
            }

            if (newLegends == null && m_manualLegends != null)
            {
                if (m_applyBlankOverrideLegends || !LegendsAreBlank(m_manualLegends))
                {
                    newLegends = m_manualLegends;
                }
            }

            SetOverrideLegends(newLegends);
        }
    }
}
