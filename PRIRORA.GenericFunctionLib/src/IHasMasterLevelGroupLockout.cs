/*
 * Exposes the MasterLevelGroupLockout held by the implementing object.
 */
namespace PRIRORA.GenericFunctionLib
{
    public interface IHasMasterLevelGroupLockout
    {
        MasterLevelGroupLockout MasterLevelGroupLockout { get; }
    }
}
