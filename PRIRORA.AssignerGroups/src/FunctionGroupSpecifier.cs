/*
 * Holds a regularity, regular number and index with no name, and builds FunctionGroupIds from them
 * by adding a name, optionally overriding the index. The extension method extracts the same three
 * values from an existing id, dropping its name. Equality and hashing use only those three values.
 */
using System;
using System.Globalization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public class FunctionGroupSpecifier : IConvertsToFunctionGroupId
    {
        public FunctionGroupSpecifier(AssignerRegularity regularity, int regular, int index)
        {
            Regularity = regularity;
            Regular = regular;
            Index = index;
        }

        public AssignerRegularity Regularity { get; }

        public int Regular { get; }

        public int Index { get; }

        public FunctionGroupId ToFunctionGroupId(string functionGroupName)
        {
            return new FunctionGroupId(functionGroupName, Regularity, Regular, Index);
        }

        /// <summary>
        /// groupIndex replaces the stored Index; Regularity and Regular are kept.
        /// </summary>
        public FunctionGroupId ToFunctionGroupId(string functionGroupName, int groupIndex)
        {
            return new FunctionGroupId(functionGroupName, Regularity, Regular, groupIndex);
        }

        public bool Equals(FunctionGroupSpecifier other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Requires the exact same runtime type, so a derived instance never equals a base one
            // with the same values.
            if (other.GetType() != GetType())
            {
                return false;
            }

            return Regularity == other.Regularity && Regular == other.Regular && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FunctionGroupSpecifier);
        }

        public override int GetHashCode()
        {
            // XOR of the three values; for example, if Regularity converts to 1 with Regular 3 and
            // Index 5, then 1^3 is 2 and 2^5 is 7. Swapping Regular and Index gives the same hash.
            return Convert.ToInt32( Regularity, CultureInfo.InvariantCulture ) ^ Regular ^ Index;
        }
    }

    public static class FunctionGroupSpecifierHelpers
    {
        public static FunctionGroupSpecifier GetFunctionGroupSpecifier(this FunctionGroupId functionGroupId)
        {
            return new FunctionGroupSpecifier(functionGroupId.Regularity, functionGroupId.Regular, functionGroupId.Index);
        }
    }
}
