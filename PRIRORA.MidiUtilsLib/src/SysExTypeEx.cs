namespace PRIRORA.MidiUtilsLib
{
  public static class SysExTypeEx
  {
    /// <summary>
    /// Must match the first-byte value that MidiReceiver routes to ReceivePriroraSystemExclusive.
    /// </summary>
    public const byte PriroraSysExId = 43;
    public const byte RealTimeSysExId = 127;	// (7F) real time universal sysex per MIDI 1.0 specification


    public static string Desc(this SysexType sysexType)
    {
      switch(sysexType)
      {
        case SysexType.DawSysex: 
          return "Daw";

        case SysexType.PriroraSysex: 
          return "Prirora";

        case SysexType.RealtimeSysex: 
          return "Realtime";
      }

      // Any value not listed, including new enum members, reads as NA.
      return "NA";
    }
  }
} // PRIRORA.MidiUtilsLib
