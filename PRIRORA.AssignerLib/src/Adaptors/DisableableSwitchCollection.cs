/*
 * Wraps each switch function in a DisableableSwitch adaptor and keeps only the first N wrappers
 * enabled, where N is the integer last displayed on a count control. All wrappers start disabled.
 * The count control is either supplied or created, and it is assigned to a count function only
 * when an id for one is given.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class DisableableSwitchCollection
    {
        private readonly DisableableSwitch[] m_disableableSwitches;

        public DisableableSwitchCollection(IEnumerable<FunctionId> switchFunctionIds, EventAssignerControl numEnabledCtrl = null, FunctionId numEnabledFnId = null, string wrappedSwitchFnNameSuffix = ".Disableable")
        {
            m_disableableSwitches = MakeDisableableSwitches(switchFunctionIds, wrappedSwitchFnNameSuffix);
            SetNumEnabledSwitches(0);
            if (numEnabledCtrl == null)
            {
                numEnabledCtrl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Special, 0, 0);
            }
            numEnabledCtrl.DisplayChanged += OnNumEnabledCtrlDisplayed;
            if (numEnabledFnId != null)
            {
                Assigner.TheAssigner.AssignById(numEnabledCtrl, numEnabledFnId);
            }
        }

        private DisableableSwitch[] MakeDisableableSwitches(IEnumerable<FunctionId> switchFunctionIds, string wrappedSwitchFnNameSuffix)
        {
            // Each wrapper is named after its switch plus the suffix; for example, "Rec" becomes
            // "Rec.Disableable".
            return switchFunctionIds.Select(id => new DisableableSwitch(id, id.Name + wrappedSwitchFnNameSuffix)).ToArray();
        }


        private void OnNumEnabledCtrlDisplayed(object sender, ValueEventArgs e)
        {
            // Display values that are not integers leave the enabled count unchanged.
            var intVal = e as IntValueEventArgs;
            if (intVal != null)
            {
                SetNumEnabledSwitches(intVal.IntValue);
            }
        }

        /// <summary>
        /// With four switches and numEnabled 2, indices 0 and 1 are enabled and 2 and 3 are
        /// disabled; zero or a negative value disables all of them, and a value above the count
        /// enables all of them.
        /// </summary>
        private void SetNumEnabledSwitches(int numEnabled)
        {
            for (int i = 0; i < m_disableableSwitches.Length; ++i)
            {
                m_disableableSwitches[i].SetAdaptorFunctionDisable(i >= numEnabled);
            }
        }
    }
}
