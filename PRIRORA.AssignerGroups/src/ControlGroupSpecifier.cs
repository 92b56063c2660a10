/*
 * Holds the regularity, regular and index shared by control group ids. ToControlGroupId pairs
 * these with a group name, and Equals and GetHashCode compare the three values, so specifiers can
 * serve as dictionary or set keys.
 */
using System;
using System.Globalization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public class ControlGroupSpecifier
    {
        public ControlGroupSpecifier(AssignerRegularity regularity, int regular, int index)
        {
            Regularity = regularity;
            Regular = regular;
            Index = index;
        }

        public AssignerRegularity Regularity { get; }
        public int Regular { get; }
        public int Index { get; }

        public ControlGroupId ToControlGroupId(string controlGroupName)
        {
            return new ControlGroupId(controlGroupName, Regularity, Regular, Index);
        }

        /// <summary>
        /// Replaces the stored Index with groupIndex, so a specifier with Index 0 gives an id with
        /// index 5 when passed 5.
        /// </summary>
        public ControlGroupId ToControlGroupId(string controlGroupName, int groupIndex)
        {
            return new ControlGroupId(controlGroupName, Regularity, Regular, groupIndex);
        }

        public bool Equals(ControlGroupSpecifier other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // The types must match exactly, so a derived instance never equals a base
            // ControlGroupSpecifier with the same values.
            if (other.GetType() != GetType()) return false;

            return Regularity == other.Regularity && Regular == other.Regular && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ControlGroupSpecifier);
        }

        public override int GetHashCode()
        {
            // Equal specifiers hash equally because the same three values are combined with XOR;
            // for example, enum value 0, Regular 2 and Index 3 give 0^2^3 = 1.
            return (Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) ^ Regular ^ Index);
        }
    }
}
