/*
 * Lists the DAW hosts a plugin can report, with an extension that flags the three hosts commented
 * as needing special tracks.
 */
namespace PRIRORA.NetworkTypes.Enums.DawControl
{
    public static class PluginDawHostEx
    {
        /// <summary>
        /// Returns true only for Cubase, StudioOne and Reaper; every other value, including
        /// DawNotSet and GenericDawHost, gives false.
        /// </summary>
        public static bool IsVst3WithUnNumberedSpecialTracks(this PluginDawHost host)
        {
            switch (host)
            {
                case PluginDawHost.Cubase:
                case PluginDawHost.StudioOne:
                case PluginDawHost.Reaper:
                    return true;
                default:
                    return false;
            }
        }
    }

    public enum PluginDawHost
    {
        DawNotSet = 0,
        /// <summary>
        /// Later members count up from here, so LogicPro is 2 and GenericDawHost is 13.
        /// </summary>
        ProTools = 1,
        LogicPro,
        Cubase, // Steinberg: Requires Special Tracks
        AbletonLive,
        StudioOne, // Requires Special Tracks
        BitwigStudio,
        Reason,
        Reaper, // Requires Special Tracks
        FruityLoops, // FL Studio
        Cakewalk, // Cakewalk By Bandlab
        DigitalPerformer,
        Ardour,
        GenericDawHost
    };
}
