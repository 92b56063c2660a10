/*
 * Gives controls added to the group by name a fixed control location.
 * ControlGroup.AddControl(string, ...) builds each id through the overridden
 * GetDefaultControlIdToAdd, which returns a NetworkControlId carrying that location. A ready-made
 * ControlId passed to AddControl skips this hook and keeps its own location.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// A control group which adds controls to use a given default control location.
    /// </summary>
    public class ControlGroupWithDefaultControlLocation : ControlGroup
    {
        public ControlGroupWithDefaultControlLocation(ControlGroupId controlGroupId, AssignerControlLocation defaultLocation)
            : base(controlGroupId)
        {
            m_defaultControlLocation = defaultLocation;
        }

        public ControlGroupWithDefaultControlLocation(string name, AssignerRegularity regularity, int regular, int index, AssignerControlLocation defaultLocation)
            : this(new ControlGroupId(name, regularity, regular, index), defaultLocation)
        {
        }

        /// <summary>
        /// Use our default control location when adding controls
        /// </summary>
        protected override ControlId GetDefaultControlIdToAdd(string controlName, AssignerRegularity regularity, int regular, int index)
        {
            // Control1 takes the base path and yields a plain ControlId, so no NetworkControlId is
            // made for that location.
            if (m_defaultControlLocation == AssignerControlLocation.Control1)
            {
                return base.GetDefaultControlIdToAdd(controlName, regularity, regular, index);
            }
            else
            {
                return new NetworkControlId(controlName, regularity, regular, index, m_defaultControlLocation);
            }
        }

        /// <summary>
        /// Set once in the constructor and read on every add by name.
        /// </summary>
        private readonly AssignerControlLocation m_defaultControlLocation;
    }
}
