/*
 * Pairs a timestamp with the raw bytes received at that moment, and bundles a list of such packets
 * for an event.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.MidiUtilsLib
{
  public class MidiPacket
  {
    public ulong TimeStamp { get; }

    public int Length => m_bytes.Length;

    public MidiPacket(ulong timestamp, byte[] bytes)
    {
      TimeStamp = timestamp;
      // Stores the caller's array itself, so GetBytes returns that same array.
      m_bytes = bytes;
    }

    public byte[] GetBytes() => m_bytes;

    // Data
    private readonly byte[] m_bytes;
  }

  public class MidiPacketsEventArgs : EventArgs
  {
    public List<MidiPacket> Packets { get; }

    public MidiPacketsEventArgs(List<MidiPacket> packets)
    {
      Packets = packets;
    }
  } // MidiPacketsEventArgs
} // PRIRORA.MidiUtilsLib
