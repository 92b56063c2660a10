/*
 * Lists patch routing actions, numbered implicitly from Load as zero.
 */
namespace PRIRORA.NetworkTypes.PatchRoutingArgs
{
    public enum PatchRoutingCommand
    {
        Load,
        Save,
        SaveAs,
        SetNotes
    }
}
