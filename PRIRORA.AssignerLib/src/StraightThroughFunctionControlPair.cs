/*
 * Pairs a newly created EventAssignerControl with a StraightThroughFunction built around it,
 * exposing their ids. The first constructor only creates the two objects. The other two also
 * derive the control id from the function id, then assign the control to an existing function
 * through the shared Assigner. AssignToFunction can be called again later to point the same
 * control at another function.
 */
using System;

using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Provides basic management for a Control and Function that presents one to one through
    /// the Assigner. This can be extended to other classes outside this project.
    /// </summary>
    /// <seealso cref="AssignableFunction"/>
    /// <seealso cref="AssignableControl"/>
    public class StraightThroughFunctionControlPair
    {
        /// <summary>
        /// Created and owned by this pair, and passed into the function it wraps.
        /// </summary>
        private readonly EventAssignerControl m_control;
        public FunctionId FunctionId => Function.Id;
        public ControlId ControlId => m_control.Id;
        protected StraightThroughFunction Function { get; private set; }

        public StraightThroughFunctionControlPair(FunctionId functionId, ControlId controlId, LedColourType? overrideColour = null, string[] overrideLegends = null, bool preserveBlankLegends = true)
        {
            m_control = new EventAssignerControl(controlId);
            Function = new StraightThroughFunction(functionId, m_control, overrideColour, overrideLegends, preserveBlankLegends);
        }

        /// <summary>
        /// The control id keeps the function id's regularity, regular flag and index and appends
        /// "_control" to its name, so a function named "Mute" gets a control named "Mute_control".
        /// </summary>
        public StraightThroughFunctionControlPair(FunctionId functionId, FunctionId originalFunctionId, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.LocationMaster, LedColourType? overrideColour = null, string[] overrideLegends = null, bool preserveBlankLegends = true)
            : this(functionId, new ControlId($"{functionId.Name}_control", functionId.Regularity, functionId.Regular, functionId.Index), overrideColour, overrideLegends, preserveBlankLegends)
        {
            // Runs after the chained constructor, so m_control already exists when it is assigned.
            AssignToFunction(originalFunctionId, originalFunctionLocation);
        }

        /// <summary>
        /// The location is read from the network id itself rather than passed in.
        /// </summary>
        public StraightThroughFunctionControlPair(FunctionId functionId, NetworkFunctionId originalFunctionId, LedColourType? overrideColour = null, string[] overrideLegends = null, bool preserveBlankLegends = true)
            : this(functionId, originalFunctionId, originalFunctionId.Location, overrideColour, overrideLegends, preserveBlankLegends)
        {
        }

        public void AssignToFunction(FunctionId functionId, AssignerFunctionLocation functionLocation = AssignerFunctionLocation.LocationMaster)
        {
            // Goes through the single static Assigner instance.
            Assigner.TheAssigner.AssignById(m_control, functionId, functionLocation);
        }
    }
}
