/*
 * Holds MIDI value limits, random-value helpers and the encoder for channel-message bytes. A
 * static constructor fixes, once per process, which MIDI protocol version and byte order apply:
 * macOS 11 or later gets version two with the machine's byte order, and every other case gets
 * version one. MakeChannelMessageByteArray then lays out a plain message for version one or a
 * four-byte packet for version two.
 */
using System;
using System.Collections.Generic;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;


namespace PRIRORA.MidiUtilsLib
{
  public static class MidiUtils
  {  
    public enum MidiProtocolVersion
    {
      Unknown = 0,
      VersionOne = 1,
      VersionTwo = 2,
      MidiProtocol2 = VersionTwo,
    }

    public const int MinimumMidiCcNumber = 0;
    public const int MaximumMidiCcNumber = 127;

    public const int MinimumMidiCcValue = 0;
    public const int MaximumMidiCcValue = 127;
    
    public const int MinimumMidiChannelNumber = 1;
    public const int MaximumMidiChannelNumber = 16;

    public const int InitialProgramChangeMidiCcNumber = 0x00;
    public const int FollowUpProgramChangeMidiCcNumber = 0x20;

    public const int UmpWordSize = 4;
    public const int UmpSysExSize = 8;

    static MidiUtils()
    {
      s_rnd = new Random();
      if (TalbeVik.ProcessUtil.SoftwarePlatform == TalbeVik.SoftwarePlatform.MacOs)
      {
        //MacOS bytes order setting is runtime dependent
        IsUmpLittleEndian = BitConverter.IsLittleEndian;
        MidiVersion = UtilsLib.ProcessUtil.OSVersion.Version.Major >= 11 ? MidiProtocolVersion.VersionTwo : MidiProtocolVersion.VersionOne;
      }
      else
      {
        IsUmpLittleEndian = false;
        MidiVersion = MidiProtocolVersion.VersionOne;
      }
    }

    /// <summary>
    /// Set only by the static constructor, and false everywhere except macOS.
    /// </summary>
    public static bool IsUmpLittleEndian { get; }

    public static MidiProtocolVersion MidiVersion { get; }

    public static byte RandomMidiValue()
    {
      // The upper bound is exclusive, so values run 0–127; RandomHexDigit likewise gives 0–15, and
      // RandomPositiveInteger gives 0 to Int32.MaxValue − 1.
      return (byte)s_rnd.Next(0, 128);
    }

    public static int RandomPositiveInteger()
    {
      return s_rnd.Next(0, Int32.MaxValue);
    }

    public static byte RandomHexDigit()
    {
      return (byte)s_rnd.Next(0, 16);
    }
    
    public static bool ValidMidiValue(int n)
    {
      return (n >= 0 && n < 128);
    }
    
    public static byte[] MakeChannelMessageByteArray(int msgId, int data1, int? nullableData2 = null )
    {
      const int EmptyData = 0;
      int data2 = nullableData2 ?? EmptyData;


      // Version one: status 0x90 with data 60 and 100 gives {0x90, 0x3C, 0x64}, or only two bytes
      // when the second data value is omitted.
      if (MidiVersion == MidiProtocolVersion.VersionOne)
      {
        return (nullableData2 == null)
              ? new byte[] { (byte)msgId, (byte)data1 }
              : new byte[] { (byte)msgId, (byte)data1, (byte)data2 };
      }
      else if (MidiVersion == MidiProtocolVersion.VersionTwo)
      {
        // Message type 2 in the high nibble is the UMP type for MIDI 1.0 channel voice messages,
        // with group 0 in the low nibble, giving a first byte of 0x20; the same note becomes
        // {0x20, 0x90, 0x3C, 0x64}, reversed when little-endian.
        const int MessageType = 2;
        const int MessageGroup = 0;

        var firstByte = MakeOneByteFromTwoNibbles(MessageType, MessageGroup);

        return (MidiUtils.IsUmpLittleEndian)
               ? new byte[] { (byte)data2, (byte)data1, (byte)msgId, firstByte }
               : new byte[] { firstByte, (byte)msgId, (byte)data1, (byte)data2 };

      }
      else
      {
        throw new InvalidOperationException("Unhandled MIDIVersion.");
      }
    }

    public static byte[] MidiMsgsToBinary(List<MidiMessage> midiMsgs)
    {
      // A single message's array is returned as is, and an empty list yields an empty array.
      if(midiMsgs.Count == 1)
      {
        return midiMsgs[0].ToBinary();
      }

      var batchMsgs = new List<byte>();

      foreach(var curMidiMsg in midiMsgs)
      {
        batchMsgs.AddRange(curMidiMsg.ToBinary());
      }

      return batchMsgs.ToArray();
    }

    public static byte MakeOneByteFromTwoNibbles(int highOrderNibble, int lowOrderNibble)
    {
      PriroraAssert.Assert(IsValidNibble(highOrderNibble) && IsValidNibble(lowOrderNibble),
        "Either highOrderNibble or lowOrderNibble not in valid 4 bit range.");

      // (2, 0) gives 0x20.
      return (byte)((highOrderNibble << 4) | lowOrderNibble);
    }

    static bool IsValidNibble(int nibble)
    {
      const int MaxNibbleValue = 0x0F;    // 00001111

      return nibble >= 0 && nibble <= MaxNibbleValue;
    }

    static readonly Random s_rnd;
  }
}
