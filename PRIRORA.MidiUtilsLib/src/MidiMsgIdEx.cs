/*
 * Gives MidiMsgId values their numeric code, expected byte length and display name, and maps a raw
 * status byte back to an id. Unknown ids are traced as errors and answered with -1 or "Unknown"
 * rather than by throwing.
 */
using PRIRORA.Severity;

namespace PRIRORA.MidiUtilsLib
{
  public static class MidiMsgIdEx
  {
    // DEFINITIONS
    public const int StatusByteIndex = 0;
    /// <summary>
    /// Data bytes start right after the status byte at index 0.
    /// </summary>
    public const int DataStartIndex = StatusByteIndex + 1;
    public const byte SysexStatusByte = 0xF0;
    public const byte EndOfSysexByte = 0xF7;
    public const byte MidiCommandMask = 0xF0;
    public const byte MidiChannelMask = 0x0F;

    public static int MidiMsgCode(this MidiMsgId message)
    {
      return (int) message;
    }

    /// <summary>
    /// Keeps only the command nibble for channel messages, so 0x93 maps to 0x90; when that nibble
    /// equals the SysEx code, the whole byte is kept so that bytes sharing the SysEx high nibble
    /// keep their low nibble.
    /// </summary>
    public static MidiMsgId GetMidiMsgId(int msgCode)
    {
      int msgMask = msgCode & MidiCommandMask;

      MidiMsgId msgId = (msgMask == MidiMsgCode(MidiMsgId.Sysex))
                          ? (MidiMsgId) msgCode
                          : (MidiMsgId) msgMask;

      return msgId;
    }

    /// <summary>
    /// Gives the full message length including the status byte; -1 means variable or unknown, which
    /// MidiReceiver's too-short check never rejects because no array is shorter than -1.
    /// </summary>
    public static int Len(this MidiMsgId message)
    {
      switch(message)
      {
        case MidiMsgId.NoteOff:
        case MidiMsgId.NoteOn:
        case MidiMsgId.AfterTouch:
        case MidiMsgId.Controller:
        case MidiMsgId.PitchWheel:
          return 3;

        case MidiMsgId.ProgramChange:
        case MidiMsgId.ChannelPressure:
        case MidiMsgId.QuarterFrame:
          return 2;

        case MidiMsgId.SystemReset:
          // Real-time mesage (no data and can appear anywhere in the data stream).
          return 1;

        // Variable length message. 
        case MidiMsgId.Sysex:
          return -1;

        default:
          s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Unsupported MidiMsgId {message} in MidiMsgIdEx.Len()");
          return -1;
      }
    }

    public static string Desc(this MidiMsgId message)
    {
      switch(message)
      {
        case MidiMsgId.NoteOff: return "NoteOff";
        case MidiMsgId.NoteOn: return "NoteOn";
        case MidiMsgId.AfterTouch: return "AfterTouch";
        case MidiMsgId.Controller: return "Controller";
        case MidiMsgId.ProgramChange: return "ProgramChange";
        case MidiMsgId.PitchWheel: return "PitchWheel";
        case MidiMsgId.ChannelPressure: return "ChannelPressure";
        case MidiMsgId.QuarterFrame: return "QuarterFrame";
        case MidiMsgId.Sysex: return "SysEx";
        case MidiMsgId.SystemReset: return "SystemReset";

        default:
          s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Unsupported MidiMsgId {message} in MidiMsgIdEx.Desc()");
          return "Unknown";
      }
    }

    // PRIVATE
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MidiMsgIdEx", System.Diagnostics.SourceLevels.Warning);
  } // MidiMsgIdEx
} // PRIRORA.MidiUtilsLib
