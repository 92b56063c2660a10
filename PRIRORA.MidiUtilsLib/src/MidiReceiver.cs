/*
 * Decodes one raw incoming MIDI message and calls the matching receive method on the
 * IMidiInterface given at construction. The status byte is reduced to a command code, and the
 * message is checked against the expected length for that command. Data bytes are then read by
 * position and passed on with the channel taken from the low nibble. SysEx payloads are stripped
 * of their framing bytes and routed by their first byte to the realtime, Prirora or DAW handler.
 */
using System;
using PRIRORA.Severity;

namespace PRIRORA.MidiUtilsLib
{
  public class MidiReceiver
  {
    public MidiReceiver(IMidiInterface midiInterface)
    {
      m_midiInterface = midiInterface;
    }

    public static int GetMidiChannelFromStatus(int status)
    {
      return status & 0x0F;
    }

    /// <summary>
    /// For example, 0x93 becomes 0x90 while 0xF8 stays 0xF8.
    /// </summary>
    public static int GetMidiMessageCodeFromStatus(int status)
    {
      // System messages keep the whole status byte since their lower 4 bits are not a channel.
      if((status == MidiMsgId.QuarterFrame.MidiMsgCode()) || (status == MidiMsgId.SystemReset.MidiMsgCode())
         || ((status & 0xF0) == 0xF0)) {
        return status;
      }

      return status & 0xF0;
    }

    /// <summary>
    /// Drops the status byte and, for a message framed as F0 … F7, the closing F7 as well; F0 2B 10
    /// F7 with length 4 gives 3 data bytes, then 2: {0x2B, 0x10}. Only the first packetLength bytes
    /// are considered.
    /// </summary>
    public static byte[] GetDataFromMidiPacket(byte[] packet, int packetLength)
    {
      const int dataIndex = 1;
      int dataLength = packetLength - dataIndex;

      if(dataLength >= 1 && packet[0] == 0xF0 && packet[packetLength - 1] == 0xF7)
      {
        // Remove the end of sysex byte -- don't want to send this back up on rx.
        --dataLength;
      }

      var data = new byte[dataLength];
      Array.Copy(packet, dataIndex, data, 0, dataLength);
      return data;
    }

    public void RxSingleMessage(byte[] message)
    {
      // An empty array is ignored before the status byte is read.
      if(message.Length == 0) { return; }

      int statusByte = message[0];
      MidiMsgId midiMsgId = (MidiMsgId) GetMidiMessageCodeFromStatus(statusByte);
      int msgLen = midiMsgId.Len();

      // SysEx and unknown ids have length -1, so they pass this check whatever their size; other
      // commands with too few bytes are traced and dropped.
      if(message.Length < msgLen)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0
                           , "Not enough bytes in message. Expected: {0} for MIDI command {1}. Actual: {2}"
                           , msgLen, midiMsgId.ToString(), message.Length);

        return;
      }

      s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "midi rx: {0}", midiMsgId);

      // Taken from every status byte but used only by the channel-message cases.
      int midiChannel = GetMidiChannelFromStatus(statusByte);

      switch(midiMsgId)
      {
        case MidiMsgId.Invalid:
          s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Invalid MidiMsgId received");
          break;
        case MidiMsgId.NoteOff:
        {
          int noteNum = message[1];
          int velocity = message[2];

          m_midiInterface.ReceiveNoteOff(midiChannel, noteNum, velocity);
          break;
        }
        case MidiMsgId.NoteOn:
        {
          int noteNum = message[1];
          int velocity = message[2];

          m_midiInterface.ReceiveNoteOn(midiChannel, noteNum, velocity);
          break;
        }
        case MidiMsgId.AfterTouch:
        {
          int noteNum = message[1];
          int afterTouch = message[2];

          m_midiInterface.ReceiveAfterTouch(midiChannel, noteNum, afterTouch);
          break;
        }
        case MidiMsgId.Controller:
        {
          int midiCcNumber = message[1];
          int value = message[2];

          m_midiInterface.ReceiveController(midiChannel, midiCcNumber, value);
          break;
        }
        case MidiMsgId.ProgramChange:
          break;
        case MidiMsgId.ChannelPressure:
        {
          int value = message[1];

          m_midiInterface.ReceiveChannelPressure(midiChannel, value);
          break;
        }
        case MidiMsgId.PitchWheel:
        {
          int controller = message[1];
          int value = message[2];

          m_midiInterface.ReceivePitchWheel(midiChannel, controller, value);
          break;
        }
        case MidiMsgId.QuarterFrame:
        {
          // Passes the command length 2, so the time code is the single byte after the status
          // byte.
          byte[] timeCodeBytes = GetDataFromMidiPacket(message, msgLen);

          m_midiInterface.ReceiveQuarterFrame(timeCodeBytes);
          break;
        }
        case MidiMsgId.Sysex:
          // Variable length message. Use the length of the array and not the msgLen.
          byte[] sysExMsg = GetDataFromMidiPacket(message, message.Length);

          // A bare F0 F7 leaves an empty payload, which is not dispatched at all.
          if(sysExMsg.Length > 0)
          {
            // Decimal 43 matches SysExTypeEx.PriroraSysExId, and 0x7F below matches
            // SysExTypeEx.RealTimeSysExId.
            const byte priroraSysExId = 43;

            if(sysExMsg[0] == 0x7f)
            {
              m_midiInterface.ReceiveRealtimeSystemExclusive(sysExMsg);
            }
            else if(sysExMsg[0] == priroraSysExId)
            {
              m_midiInterface.ReceivePriroraSystemExclusive(sysExMsg);
            }
            else
            {
              m_midiInterface.ReceiveDawSystemExclusive(sysExMsg);
            }
          }
          break;

        case MidiMsgId.SystemReset:
          break;

        case MidiMsgId.PriroraTxDelay:
          s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Unexpected PriroraTxDelay message received.");
          break;

        default:
          s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Unknown MidiMsgId received: {0}.", midiMsgId);
          break;
      }
    }

    // PRIVATE
    private readonly IMidiInterface m_midiInterface;
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MidiReceiver");
  }
} // PRIRORA.MidiUtilsLib
