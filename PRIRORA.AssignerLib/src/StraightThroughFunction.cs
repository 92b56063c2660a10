using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A function that presents another function one to one through a control assigned to it:
    /// input goes on to the original, and the original's prepare data and values come back, with
    /// the legends and base colour optionally overridden. With preserveBlankLegends, an original
    /// with blank legends keeps them blank whatever the override.
    /// </summary>
    public class StraightThroughFunction : AssignerFunction
    {
        private readonly EventAssignerControl m_control;
        private readonly LedColourType? m_overrideColour;
        private readonly bool m_preserveBlankLegends;
        private IReadOnlyList<string> m_overrideLegends;
        private PrepareEventArgs m_originalPrepare;

        public StraightThroughFunction(FunctionId functionId, EventAssignerControl control, LedColourType? overrideColour = null,
            IReadOnlyList<string> overrideLegends = null, bool preserveBlankLegends = true)
            : base(functionId, DisplayAs.None, null, InputValidity.Invalid, OutputValidity.Invalid)
        {
            m_overrideColour = overrideColour;
            m_overrideLegends = overrideLegends;
            m_preserveBlankLegends = preserveBlankLegends;
            m_control = control;
            m_control.PrepareChanged += ControlPrepareChanged;
            m_control.DisplayChanged += ControlDisplayChanged;
        }

        /// <summary>
        /// Makes its own control and assigns it to the original function.
        /// </summary>
        public StraightThroughFunction(FunctionId functionId, FunctionId originalFunctionId, LedColourType? overrideColour = null,
            IReadOnlyList<string> overrideLegends = null, bool preserveBlankLegends = true)
            : this(functionId, new EventAssignerControl(new ControlId(functionId.Name + ".StraightThroughControl", functionId.Regularity, functionId.Regular, functionId.Index)),
                overrideColour, overrideLegends, preserveBlankLegends)
        {
            Assigner.TheAssigner.AssignById(m_control, originalFunctionId);
        }

        /// <summary>
        /// Null shows the original function's legends.
        /// </summary>
        protected void SetOverrideLegends(IReadOnlyList<string> overrideLegends)
        {
            m_overrideLegends = overrideLegends;
            PrepareAgain();
        }

        protected static bool LegendsAreBlank(IReadOnlyList<string> legends)
        {
            return legends == null || legends.All(string.IsNullOrWhiteSpace);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            m_control.Send(e);
        }

        protected override void CollatePrepareData()
        {
            var original = m_originalPrepare;
            if (original == null)
            {
                base.CollatePrepareData();
                return;
            }

            var prepare = (PrepareEventArgs)original.Clone();
            if (m_overrideColour.HasValue)
            {
                prepare.BaseColour = m_overrideColour.Value;
            }

            if (m_overrideLegends != null && !(m_preserveBlankLegends && LegendsAreBlank(original.Legends)))
            {
                prepare.Legends = m_overrideLegends;
            }

            PrepareData = prepare;
        }

        private void ControlPrepareChanged(object sender, PrepareEventArgs e)
        {
            m_originalPrepare = e;
            PrepareAgainNoDisplay();
        }

        private void ControlDisplayChanged(object sender, ValueEventArgs e)
        {
            SendToDisplays(e);
        }
    }
}
