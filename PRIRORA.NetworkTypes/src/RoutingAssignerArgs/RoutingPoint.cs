/*
 * Names routing attachment points, with Invalid taking implicit value zero.
 */
namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    public enum RoutingPoint
    {
        Invalid,
        Input,
        Input2,
        DefaultInput,
        KeyInput,
        Record,
        Insert,
        Insert2,
        CompSC,
        GateSC,
        Dyn1SC,
        Dyn2SC,
        Output,
        /// <summary>
        /// Input3 onward sit after Output, because inserting a member earlier would renumber every
        /// member after it.
        /// </summary>
        Input3,
        Input4,
        Input5,
        Input6,
        MonitorOutput,
        CueInput,
        LocalTalkback
    }
}
