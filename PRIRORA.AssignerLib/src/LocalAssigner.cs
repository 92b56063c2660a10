using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// The Assigner of a program whose functions all live in it: a function is found by its id,
    /// wherever its location says it is.
    /// </summary>
    public class LocalAssigner : Assigner
    {
        public LocalAssigner(int controlDictionarySize, int functionDictionarySize, IAssignerLatencyManager latencyManager = null, bool singleThreadInput = false)
            : base(controlDictionarySize, functionDictionarySize, latencyManager, singleThreadInput)
        {
        }

        public override ServerLocation Location => ServerLocation.ControlSurface;

        protected internal override AssignableFunction FindFunction(FunctionId functionId)
        {
            return ((IAssignerInternals)this).FindFunctionLocally(functionId);
        }
    }
}
