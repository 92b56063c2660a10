using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// What a group is named by, as controls and functions are: name, regularity, regular and
    /// index. Two ids are equal when they are of the same kind and all four match.
    /// </summary>
    public abstract class GroupId : IEquatable<GroupId>
    {
        protected GroupId(string name, AssignerRegularity regularity, int regular, int index)
        {
            Name = name;
            Regularity = regularity;
            Regular = regular;
            Index = index;
        }

        public string Name { get; }
        public AssignerRegularity Regularity { get; }
        public int Regular { get; }
        public int Index { get; }

        public bool Equals(GroupId other)
        {
            return other != null && other.GetType() == GetType() && other.Name == Name && other.Regularity == Regularity
                   && other.Regular == Regular && other.Index == Index;
        }

        public override bool Equals(object obj) => Equals(obj as GroupId);

        public override int GetHashCode() => HashCode.Combine(GetType(), Name, Regularity, Regular, Index);

        public override string ToString() => $"Name:\"{Name}\" Regularity:{Regularity} Regular:{Regular} Index:{Index}";
    }
}
