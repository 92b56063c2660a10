/*
 * Holds an ordered, growable list of MidiMessage objects that MidiHandler.TxMidiSequence walks
 * through to send. The constructors build the list from single messages, arrays, enumerables or
 * other sequences, copying the source sequences' message references into a new list. Add appends
 * messages afterwards. Equality and hashing follow the messages in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.MidiUtilsLib
{
  public class MidiSequence
  {
    // PUBLIC
    public int Count => m_midiMsgList.Count;

    /// <summary>
    /// Returns the live list, so later Add calls show through to anyone holding this view.
    /// </summary>
    public IReadOnlyList<MidiMessage> MidiMessages => m_midiMsgList;

    public MidiSequence(MidiMessage msg)
    {
      // A null single message gives an empty sequence, whereas the two-message constructor keeps
      // nulls as entries.
      m_midiMsgList = msg != null ? new List<MidiMessage>{ msg } : new List<MidiMessage>();
    }

    public MidiSequence(MidiMessage firstMsg, MidiMessage secondMsg)
    {
      m_midiMsgList = new List<MidiMessage>(2){ firstMsg, secondMsg };
    }

    public MidiSequence(params MidiMessage[] msgs)
    {
      m_midiMsgList = msgs.ToList();
    }

    public MidiSequence(IEnumerable<MidiMessage> msgs)
    {
      m_midiMsgList = msgs.ToList();
    }

    public MidiSequence(MidiSequence firstSequence, MidiSequence secondSequence)
    {
      PriroraAssert.Assert((firstSequence != null && secondSequence != null), "MidiSequence(MidiSequence, MidiSequence) given null sequence.");

      List<MidiMessage> firstMidiMsgs = firstSequence.m_midiMsgList;
      List<MidiMessage> secondMidiMsgs = secondSequence.m_midiMsgList;

      m_midiMsgList = new List<MidiMessage>(firstMidiMsgs.Count + secondMidiMsgs.Count);
      m_midiMsgList.AddRange(firstMidiMsgs);
      m_midiMsgList.AddRange(secondMidiMsgs);
    }


    /// <summary>
    /// Null sequences in the array are skipped; the messages themselves are shared, and only the
    /// list is new.
    /// </summary>
    public MidiSequence(params MidiSequence[] midiSequences)
    {
      m_midiMsgList = new List<MidiMessage>();

      foreach(var msgSeq in midiSequences)
      {
        if (msgSeq!= null)
        {
          m_midiMsgList.AddRange(msgSeq.m_midiMsgList);
        }
      }
    }

    public MidiSequence()
    {
      m_midiMsgList = new List<MidiMessage>();
    }

    public void Add(MidiMessage newMsg)
    {
      m_midiMsgList.Add(newMsg);
    }

    public void Add(MidiSequence newSequence)
    {
      m_midiMsgList.AddRange(newSequence.m_midiMsgList);
    }


    public override string ToString()
    {
      if (m_midiMsgList.Count == 0)
      {
        return "\n<Empty Sequence>\n";
      }
      else
      {
        // Two messages print as "\n" + A + ",\n" + B + "\n".
        string msgSequenceAsText = m_midiMsgList.Select(msg => msg.ToString()).Aggregate((x, y) => x + ",\n" + y);
        return ("\n" + msgSequenceAsText + "\n");
      }
    }

    public override bool Equals(object obj)
    {
      var other = obj as MidiSequence;

      return other != null && Equals(other);
    }

    /// <summary>
    /// Compares position by position using each message's own Equals, so types without an Equals
    /// override, such as NoteOnMessage, match only the same instance.
    /// </summary>
    protected bool Equals(MidiSequence other)
    {
      return Count == other.Count
             && Enumerable.Range(0, Count).Select(i => m_midiMsgList.ElementAt(i)
                                                .Equals(other.m_midiMsgList.ElementAt(i)))
                      .All(b => b);
    }

    public override int GetHashCode()
    {
      // Combines the hashes of the messages in order, so equal sequences hash alike.
      return m_midiMsgList.Aggregate(17, (h, msg) => unchecked(h * 31 + (msg?.GetHashCode() ?? 0)));
    }

    // PRIVATE
    readonly List<MidiMessage> m_midiMsgList;     // we can't guarantee immutability
  }
}
