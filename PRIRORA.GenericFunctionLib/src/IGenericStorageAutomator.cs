/*
 * Contract deciding which regularities and auto sections are automated by default, building an
 * automated entity per snapshot storage, and optionally giving a playback thread id.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib.GenericStorageLib;

namespace PRIRORA.GenericFunctionLib
{
    public interface IGenericStorageAutomator
    {
        bool RegularityShouldBeAutomatedByDefault(AssignerRegularity regularity);

        bool AutoSectionShouldBeAutomatedByDefault(AutoSection autoSection);

        IAutomatedEntity BuildAutomatedEntity(SnapshotStorageGenericStorage snapshotStorageGenericStorage);

        int? PlaybackThreadId { get; }
    }
}
