namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Messages a UF1 screen shows in its message layout (sub-mode numbers, as NcGraphicsMessageLayoutSubMode).
    /// </summary>
    public enum Uf1DisplayMessageNo : byte
    {
        ShowNoDaw = NcGraphicsMessageLayoutSubMode.WaitingForDaw,
        ShowDawDisconnected = NcGraphicsMessageLayoutSubMode.Disconnected,
        ShowEngineInfo = 7,
    }
}
