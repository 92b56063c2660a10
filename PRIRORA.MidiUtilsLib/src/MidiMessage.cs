/*
 * Models outgoing MIDI messages as objects that turn themselves into bytes through ToBinary.
 * Channel messages merge their command code and channel into one status byte and pass it, with one
 * or two data bytes, to MidiUtils.MakeChannelMessageByteArray, so the byte layout follows the
 * protocol version MidiUtils picks at startup. Several types define value equality and hashing so
 * that sequences of them can be compared. PriroraMidiTxDelayMessage carries only a pause length,
 * which MidiHandler.TxMidiSequence reads instead of sending bytes.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.MidiUtilsLib
{
  public abstract class MidiMessage
  {
    public MidiMsgId MessageId { get; }

    protected MidiMessage(MidiMsgId messageId)
    {
      MessageId = messageId;
    }

    /// <summary>
    /// Each subclass builds its own wire bytes, and MidiHandler.TxMidiSequence appends them end to
    /// end into one batch.
    /// </summary>
    public abstract byte[] ToBinary();
  }

  public abstract class ChannelMessage : MidiMessage
  {
    protected int Channel { get; }

    /// <summary>
    /// The channel is ORed in without masking, so it must be 0–15 to leave the command bits alone;
    /// a command code of 0x90 with channel 3 gives status byte 0x93.
    /// </summary>
    protected int MsgIdPlusMidiChan => MidiMsgIdEx.MidiMsgCode(MessageId) | Channel;

    protected ChannelMessage(MidiMsgId messageId, int channel) : base(messageId)
    {
      Channel = channel;
    }
  }

  public class NoteOffMessage : ChannelMessage
  {
    public NoteOffMessage(int channel, int note, int velocity) : base(MidiMsgId.NoteOff, channel)
    {
      m_note = note;
      m_velocity = velocity;
    }

    public override byte[] ToBinary()
    {
      return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, m_note, m_velocity);
    }

    public override string ToString()
    {
      return $"Note Off: Chan {Channel} Note 0x{m_note:X} Velocity 0x{m_velocity:X}";
    }

    // Data
    private readonly int m_note;
    private readonly int m_velocity;
  }

  public class NoteOnMessage : ChannelMessage
  {
    public NoteOnMessage(int channel, int note, int velocity) : base(MidiMsgId.NoteOn, channel)
    {
      m_note = note;
      m_velocity = velocity;
    }

    public override byte[] ToBinary()
    {
      return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, m_note, m_velocity);
    }

    public override string ToString()
    {
      return $"Note On: Chan {Channel} Note 0x{m_note:X} Velocity 0x{m_velocity:X}";
    }

    // Data
    private readonly int m_note;
    private readonly int m_velocity;
  }

  public class AfterTouchMessage : ChannelMessage
  {
    public AfterTouchMessage(int channel, int note, int pressure) : base(MidiMsgId.AfterTouch, channel)
    {
      m_note = note;
      m_pressure = pressure;
    }

    public override byte[] ToBinary()
    {
      return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, m_note, m_pressure);
    }

    public override string ToString()
    {
      return $"AfterTouch: Chan {Channel} Note 0x{m_note:X} Pressure 0x{m_pressure:X}";
    }

    // Data
    private readonly int m_note;
    private readonly int m_pressure;
  }

  public class ControlChangeMessage : ChannelMessage
  {
    public ControlChangeMessage(int channel, int midiCcNumber, int midiCcValue) : base(MidiMsgId.Controller, channel)
    {
      m_midiCcNumber = midiCcNumber;
      m_midiCcValue = midiCcValue;
    }

    public override byte[] ToBinary()
    {
      return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, m_midiCcNumber, m_midiCcValue);
    }

    /// <summary>
    /// Requires the exact same runtime type, so an instance of a subclass never equals a plain
    /// ControlChangeMessage; after that the fields are compared one by one.
    /// </summary>
    public override bool Equals(object obj)
    {
      if(obj == null) { return false; }
      if(ReferenceEquals(this, obj)) { return true; }
      if(obj.GetType() != GetType()) { return false; }
      return Equals(obj as ControlChangeMessage);
    }

    public bool Equals(ControlChangeMessage other)
    {
      if(ReferenceEquals(null, other)) { return false; }

      return (m_midiCcNumber == other.m_midiCcNumber
              && m_midiCcValue == other.m_midiCcValue
              && Channel == other.Channel
             );
    }

    /// <summary>
    /// Mixes the three fields with the multiplier 397; for channel 1, number 7, value 100: 1*397 ^
    /// 7 = 394, then 394*397 = 156418, and 156418 ^ 100 = 156518.
    /// </summary>
    public override int GetHashCode()
    {
      int hashCode = Channel;
      hashCode = (hashCode * 397) ^ m_midiCcNumber;
      hashCode = (hashCode * 397) ^ m_midiCcValue;
      return hashCode;
    }

    /// <summary>
    /// Prints the values in hex; channel 1, number 7, value 100 gives "Controller: (chan: 0x1,
    /// number: 0x7, value: 0x64)".
    /// </summary>
    public override string ToString()
    {
      return ("Controller: (chan: 0x" + Channel.ToString("X", System.Globalization.CultureInfo.InvariantCulture)
        + ", number: 0x" + m_midiCcNumber.ToString("X", System.Globalization.CultureInfo.InvariantCulture)
        + ", value: 0x" + m_midiCcValue.ToString("X", System.Globalization.CultureInfo.InvariantCulture) + ")");
    }

    // Data
    private readonly int m_midiCcNumber;
    private readonly int m_midiCcValue;
  }

  public class ProgramChangeMessage : ChannelMessage
  {
    public ProgramChangeMessage(int channel, int programValue) : base(MidiMsgId.ProgramChange, channel)
    {
      m_programValue = programValue;
    }

    /// <summary>
    /// Passes a single data byte, so protocol version one yields two bytes, while version two fills
    /// the last data byte of the four-byte packet with zero.
    /// </summary>
    public override byte[] ToBinary()
    {
      return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, m_programValue);
    }

    public override bool Equals(object obj)
    {
      if(obj == null) { return false; }
      if(ReferenceEquals(this, obj)) { return true; }
      if(obj.GetType() != GetType()) { return false; }
      return Equals(obj as ProgramChangeMessage);
    }

    public bool Equals(ProgramChangeMessage other)
    {
      if(ReferenceEquals(null, other)) { return false; }

      return m_programValue == other.m_programValue && Channel == other.Channel;
    }

    public override int GetHashCode()
    {
      int hashCode = Channel;
      hashCode = (hashCode * 397) ^ m_programValue;
      return hashCode;
    }

    public override string ToString()
    {
      return $"Program Change: Chan {Channel} Value 0x{m_programValue:X}";
    }

    // Data
    private readonly int m_programValue;
  }

  public class ChannelPressureMessage : ChannelMessage
  {
    public ChannelPressureMessage(int channel, int value) : base(MidiMsgId.ChannelPressure, channel)
    {
      m_value = value;
    }

    public override byte[] ToBinary()
    {
      // Like ProgramChangeMessage, this sends only one data byte.
      return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, m_value);
    }

    public override bool Equals(object obj)
    {
      if(obj == null) { return false; }
      if(ReferenceEquals(this, obj)) { return true; }
      if(obj.GetType() != GetType()) { return false; }
      return Equals(obj as ChannelPressureMessage);
    }

    public bool Equals(ChannelPressureMessage other)
    {
      if(ReferenceEquals(null, other)) { return false; }
      return m_value == other.m_value && Channel == other.Channel;
    }

    public override int GetHashCode()
    {
      int hashCode = Channel;
      hashCode = (hashCode * 397) ^ m_value;
      return hashCode;
    }

    public override string ToString()
    {
      return $"Chan Pressure: Chan {Channel} Value 0x{m_value:X}";
    }

    // Data
    private readonly int m_value;
  }

  public class PitchWheelMessage : ChannelMessage
  {
    /// <summary>
    /// The value named controller is sent as the first data byte and value as the second.
    /// </summary>
    public PitchWheelMessage(int channel, int controller, int value) : base(MidiMsgId.PitchWheel, channel)
    {
      m_controller = controller;
      m_value = value;
    }

    public override byte[] ToBinary()
    {
      return MidiUtils.MakeChannelMessageByteArray(MsgIdPlusMidiChan, m_controller, m_value);
    }

    public override bool Equals(object obj)
    {
      if(obj == null) { return false; }
      if(ReferenceEquals(this, obj)) { return true; }
      if(obj.GetType() != GetType()) { return false; }
      return Equals(obj as PitchWheelMessage);
    }

    public bool Equals(PitchWheelMessage other)
    {
      if(ReferenceEquals(null, other)) { return false; }

      return (m_controller == other.m_controller
              && m_value == other.m_value
              && Channel == other.Channel
             );
    }

    public override int GetHashCode()
    {
      int hashCode = Channel;
      hashCode = (hashCode * 397) ^ m_controller;
      hashCode = (hashCode * 397) ^ m_value;
      return hashCode;
    }

    public override string ToString()
    {
      return $"Pitch Wheel: Chan {Channel} Controller 0x{m_controller:X} Value 0x{m_value:X}";
    }

    // Data
    private readonly int m_controller;
    private readonly int m_value;
  }

  /// <summary>
  /// Base for system-exclusive messages. The payload is copied into a new list, so later changes to
  /// the caller's array do not reach it, and a null payload throws from ToList.
  /// </summary>
  public abstract class DawSysExMessage : MidiMessage
  {
    protected DawSysExMessage(byte[] sysExPayload, byte sysExMessageId) : base(MidiMsgId.Sysex)
    {
      Payload = sysExPayload.ToList();
      SysExMessageId = sysExMessageId;
    }

    protected List<byte> Payload { get; }

    protected byte SysExMessageId { get; }

    public override bool Equals(object obj)
    {
      if(obj == null) { return false; }
      if(ReferenceEquals(this, obj)) { return true; }
      if(obj.GetType() != GetType()) { return false; }
      return Equals(obj as DawSysExMessage);
    }

    /// <summary>
    /// Compares only the payload bytes in order; SysExMessageId plays no part in equality or
    /// hashing.
    /// </summary>
    public bool Equals(DawSysExMessage other)
    {
      if(ReferenceEquals(null, other)) { return false; }
      return Payload.SequenceEqual(other.Payload);
    }

    /// <summary>
    /// Folds every payload byte in with multiplier 397; payload {0x01, 0x02} gives 0*397 ^ 1 = 1,
    /// then 1*397 ^ 2 = 399, and an empty payload hashes to 0.
    /// </summary>
    public override int GetHashCode()
    {
      int hashCode = 0;

      foreach(byte b in Payload)
      {
        hashCode = (hashCode * 397) ^ b;
      }

      return hashCode;
    }

    /// <summary>
    /// Payload {0x10, 0x2A} prints "SysEx: Length 2 [ 10 2A ]", with a space before each byte.
    /// </summary>
    public override string ToString()
    {
      IEnumerable<string> payloadText = Payload.Select(b => " " + b.ToString("X", System.Globalization.CultureInfo.InvariantCulture));

      return $"SysEx: Length {Payload.Count} [{string.Concat(payloadText)} ]";
    }
  } // DawSysExMessage


  /// <summary>
  /// Marks a pause within a MidiSequence and is never encoded; MidiHandler.TxMidiSequence sends the
  /// batch gathered so far and passes DelayDuration milliseconds as the delay after it.
  /// </summary>
  public class PriroraMidiTxDelayMessage : MidiMessage
  {
    // PUBLIC
    public int DelayDuration { get; }

    public PriroraMidiTxDelayMessage(int msDelay) : base(MidiMsgId.PriroraTxDelay)
    {
      DelayDuration = msDelay;
    }

    /// <summary>
    /// Reaching here is treated as misuse; the empty array keeps callers such as
    /// MidiUtils.MidiMsgsToBinary from adding any bytes for this message.
    /// </summary>
    public override byte[] ToBinary()
    {
      PriroraAssert.Assert(false, "PriroraMidiTxDelayMessage shouldn't be sent");
      return s_noTxBytes;
    }

    public override string ToString()
    {
      return $"MIDI TX Delay {DelayDuration}ms";
    }

    // DATA
    private static readonly byte[] s_noTxBytes = new byte[0]; // Message not transmitted
  } // PriroraMidiTxDelayMessage
}
