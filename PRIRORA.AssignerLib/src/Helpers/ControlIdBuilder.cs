using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Helpers
{
    /// <summary>
    /// A scope (name, regularity, regular, index) under which controls are named: each control's
    /// name is the scope's name, a dot, and the control's own name.
    /// </summary>
    public class ControlIdBuilder
    {
        public ControlIdBuilder(string name, AssignerRegularity regularity, int regular = 0, int index = 0)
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

        public ControlId ToControlId(string controlName) => new ControlId(Name + "." + controlName, Regularity, Regular, Index);
    }
}
