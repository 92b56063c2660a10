/*
 * Control group id: a distinct GroupId type, so it never equals a FunctionGroupId with matching
 * fields.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public class ControlGroupId : GroupId
    {
        public ControlGroupId(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index)
        {
        }
    }
}
