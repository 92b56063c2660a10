/*
 * Names a remote project operation, load or save, with None as zero.
 */
namespace PRIRORA.NetworkTypes.Project.Remote
{
    public enum RemoteOperationType
    {
        None = 0,
        Load = 1,
        Save = 2
    }
}
