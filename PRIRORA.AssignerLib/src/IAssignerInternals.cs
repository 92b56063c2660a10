using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// What functions and the library's own helpers ask of the Assigner, kept off its public face.
    /// </summary>
    internal interface IAssignerInternals
    {
        void RegisterFunction(AssignableFunction assignerFunction);

        AssignableFunction FindFunctionLocally(string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex);

        AssignableFunction FindFunctionLocally(FunctionId functionId);

        int GetControlDictionarySize();

        int GetFunctionDictionarySize();

        void SetAssignerLatencyMode(AssignerLatencyMode latencyMode);

        AssignerLatencyMode GetAssignerLatencyMode();
    }
}
