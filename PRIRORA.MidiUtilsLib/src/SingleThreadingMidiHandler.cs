/*
 * Moves decoding of incoming messages off the caller's thread. RxSingleMessage only enqueues the
 * bytes together with their handler, and the queue's action later calls DoRx for that handler. One
 * static queue serves every instance, so messages from all handlers pass through the same
 * consumer.
 */
using System;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.MidiUtilsLib
{
  public class SingleThreadingMidiHandler : MidiHandler
  {
    public SingleThreadingMidiHandler(IMidiPort midiPort) : base(midiPort)
    {
    }

    public override void RxSingleMessage(byte[] message)
    {
      ++m_rxCount;
      s_queue.Enqueue(new MidiInfo(this, message));
    }

    public override void Show(string preamble)
    {
      base.Show(preamble);
      Console.WriteLine($"{preamble}Messages received by this handler: {m_rxCount}");
      Console.WriteLine($"{preamble}Messages received by all single-threaded handlers: {s_totalRxCount}");
    }

    private class MidiInfo
    {
      // PUBLIC
      public MidiHandler MidiHandler { get; }

      public byte[] Message { get; }

      public MidiInfo(MidiHandler handler, byte[] message)
      {
        MidiHandler = handler;
        Message = message;
      }
    } // MidiInfo

    // PRIVATE
    private static void QueueAction(MidiInfo midiInfo)
    {
      ++s_totalRxCount;
      // The cast is needed because C# allows a protected member such as DoRx to be called only
      // through a reference of the calling class's type.
      var midiHandler = (SingleThreadingMidiHandler) midiInfo.MidiHandler;
      midiHandler.DoRx(midiInfo.Message);
    }

    private int m_rxCount;
    /// <summary>
    /// Declared before s_queue because static initializers run in text order, so it is already set
    /// when the queue is built.
    /// </summary>
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SingleThreadMidiHandler", System.Diagnostics.SourceLevels.Information);
    private static int s_totalRxCount = 0;
    private static readonly PcDataQueue<MidiInfo> s_queue = new PcDataQueue<MidiInfo>("Single Thread MIDI RX Queue"
                                                                                      , s_trace, QueueAction
                                                                                      , ThreadPriority.Highest);
  }
} // PRIRORA.MidiUtilsLib
