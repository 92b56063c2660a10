/*
 * Status codes 0 to 3 mark a UMP SysEx packet as complete, start, continue or end.
 */
namespace PRIRORA.MidiUtilsLib.MidiV2
{
    public enum UmpSysExStatus
    {
        Complete = 0x0,
        Start = 0x1,
        Continue = 0x2,
        End = 0x3
    }
}
