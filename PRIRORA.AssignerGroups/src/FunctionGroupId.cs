/*
 * Function group id: a distinct GroupId type, so it never equals a ControlGroupId with matching
 * fields.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public class FunctionGroupId : GroupId
    {
        public FunctionGroupId(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index)
        {
        }
    }
}
