namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Keeps the process responsive while input is flowing through the Assigner.
    /// </summary>
    public interface IAssignerLatencyManager
    {
        void LowLatency(string requester);

        void SetAssignerLatencyMode(AssignerLatencyMode latencyMode);

        AssignerLatencyMode GetAssignerLatencyMode();

        void Show(string preamble);
    }
}
