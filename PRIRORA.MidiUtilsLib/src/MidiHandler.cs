/*
 * Connects an outgoing port with an optional installed interface. Sends go straight to IMidiPort,
 * while incoming raw messages pass through DoRx to a MidiReceiver, which decodes them and calls
 * the installed IMidiInterface. With no interface installed there is no receiver, so received
 * bytes are dropped. Installing sets the interface's MidiHandler back-link and raises
 * MidiInterfaceInstalledChanged. TxMidiSequence cuts a sequence into byte batches wherever a delay
 * message appears.
 */
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.MidiUtilsLib
{
  public class MidiHandler
  {
    public IMidiPort MidiPort { get; }

    public MidiHandler(IMidiPort midiPort)
    {
      MidiPort = midiPort;
    }

    public event EventHandler MidiInterfaceInstalledChanged;

    private IMidiInterface MidiInterface
    {
      get
      {
        return m_midiInterface;
      }
      set
      {
        m_midiInterface = value;
        // Raised on every assignment, even when the same interface or null is set again.
        MidiInterfaceInstalledChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public bool MidiInterfaceInstalled => m_midiInterface != null;

    public void InstallMidiInterface(IMidiInterface midiInterface)
    {
      var oldMidiInterface = MidiInterface;

      // The old back-link is cleared only if it still points here, so an interface already moved
      // to another handler keeps that link.
      if(oldMidiInterface != null && (oldMidiInterface.MidiHandler == this))
      {
        oldMidiInterface.MidiHandler = null;
      }

      // The event fires here, before the new back-link and receiver are set, so its handlers see
      // MidiInterfaceInstalled updated while the previous receiver is still in place.
      MidiInterface = midiInterface;

      if(midiInterface != null)
      {
        midiInterface.MidiHandler = this;
        m_midiReceiver = new MidiReceiver(midiInterface);
      }
      else
      {
        m_midiReceiver = null;
      }
    }

    public void TxMsg(byte[] msg, int msDelayAfterSend = 0)
    {
      MidiPort.TxMsg(msg, msDelayAfterSend);
    }

    public void TxMidiSequence(MidiSequence midiSequence)
    {
      if(midiSequence == null) { return; }

      IReadOnlyList<MidiMessage> midiMsgs = midiSequence.MidiMessages;
      int totalMidiMsgCount = midiMsgs.Count;
      var batchMsgs = new List<byte>(12);

      for(int curMidiMsgIndex = 0; curMidiMsgIndex < totalMidiMsgCount; ++curMidiMsgIndex)
      {
        MidiMessage curMidiMsg = midiMsgs[curMidiMsgIndex];
        int msDelayAfterSend = 0;

        // Example: [A, B, delay 10, C] sends A+B with a 10 ms delay, clears the batch, then sends
        // C with no delay; a delay of 0 equals MarkBatchForSending and does not cut the batch.
        if(curMidiMsg.MessageId == MidiMsgId.PriroraTxDelay)
        {
          var priroraMidiTxDelayMsg = curMidiMsg as PriroraMidiTxDelayMessage;

          if(priroraMidiTxDelayMsg != null)
          {
            msDelayAfterSend = priroraMidiTxDelayMsg.DelayDuration;
          }
          else
          {
            PriroraAssert.Assert(false, $"MidiHandler.TxMidiSequence got PriroraTxDelay but message isn't an PriroraMidiTxDelayMessage: {curMidiMsg.GetType()}");
          }
        }
        else
        {
          // batch up the msgs bytes
          batchMsgs.AddRange(curMidiMsg.ToBinary());
        }

        const int MarkBatchForSending = 0;
        bool isLastMidiMsg = (curMidiMsgIndex == totalMidiMsgCount - 1);

        if(isLastMidiMsg || (msDelayAfterSend != MarkBatchForSending))
        {
          TxMsg(batchMsgs.ToArray(), msDelayAfterSend);

          if(!isLastMidiMsg)
          {
            batchMsgs.Clear();
          }
        }
      }
    }

    protected void DoRx(byte[] message)
    {
      m_midiReceiver?.RxSingleMessage(message);
    }

    public virtual void RxSingleMessage(byte[] message)
    {
      DoRx(message);
    }

    public void Retransmit(byte[] data)
    {
      m_midiInterface?.ReceiveRetransmit(data);
    }

    public virtual void Show(string preamble)
    {
      if(m_midiInterface != null)
      {
        Console.WriteLine($"{preamble}Midi Interface: {m_midiInterface}");
      }
      else
      {
        Console.WriteLine(preamble + "Midi Interface is NULL.");
      }

      if(m_midiReceiver != null)
      {
        Console.WriteLine($"{preamble}Midi Receiver: {m_midiReceiver}");
      }
      else
      {
        Console.WriteLine(preamble + "Midi Receiver is NULL.");
      }
    }

    // DATA MEMBERS
    private IMidiInterface m_midiInterface;
    private MidiReceiver m_midiReceiver;
  } // MidiHandler
} // PRIRORA.MidiUtilsLib
