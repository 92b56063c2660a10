/*
 * Maps 1-based layer numbers to blocks of 1-based virtual MIDI ports, where each layer owns a
 * contiguous block as large as the number of regular tiles. GetLayerForVirtualMidiPort divides
 * with rounding up, and GetVirtualMidiPortRangeForLayer returns that layer's block as a
 * VirtualMidiPortRange value.
 */
using System;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.VirtualMidi
{
   public static class LayerAndVirtualMidiPortMapping
   {
      public static int GetLayerForVirtualMidiPort(int virtualMidiPort) {
          PriroraAssert.Assert(AssignerRegularity.VirtualMidiPort.IsRegularValid(virtualMidiPort));
          // Rounding up keeps the last port of a block in its layer: with 8 tiles, port 8 gives
          // layer 1 and port 9 gives ceil(9/8) = 2.
          return (int)Math.Ceiling((double)virtualMidiPort / s_maxNumTiles);
      }

      public static VirtualMidiPortRange GetVirtualMidiPortRangeForLayer(int layer) {
          PriroraAssert.Assert(AssignerRegularity.Layer.IsRegularValid(layer), "GetVirtualMidiPortRangeForLayer: Layer regular it not valid.");
          // With 8 tiles, layer 2 starts at 1 + 1 * 8 = 9 and covers ports 9 to 16.
          return new VirtualMidiPortRange(1 + (layer - 1) * s_maxNumTiles, s_maxNumTiles);
      }

      private static readonly int s_maxNumTiles = AssignerRegularity.Tile.NumRegulars();
   }

   public struct VirtualMidiPortRange : IEquatable<VirtualMidiPortRange>
   {
      /// <summary>
      /// A default struct has First and Size of 0 and a null sequence field.
      /// </summary>
      public static readonly VirtualMidiPortRange Empty = new VirtualMidiPortRange();

      public int First => m_first;
      public int Size => m_size;

      /// <summary>
      /// The null check covers Empty and other default instances, which never ran the constructor.
      /// </summary>
      public System.Collections.Generic.IEnumerable<int> AllPortsInRange => m_allPortsInRange ?? Enumerable.Empty<int>();

      public VirtualMidiPortRange(int first, int size) {
         m_first = first;
         m_size = size;
         // Enumerable.Range throws here if size is negative.
         m_allPortsInRange = Enumerable.Range(First, Size);
      }

      public int GetVirtualMidiPortAtIndex(int index) {
         PriroraAssert.Assert(index >= 0 && index < Size, "The index must specify a number within the size of the range.");
         return First + index;
      }

      public int this[int index] => GetVirtualMidiPortAtIndex(index);

      public static bool operator ==(VirtualMidiPortRange lhs, VirtualMidiPortRange rhs)
      {
         return lhs.Equals(rhs);
      }

      public static bool operator !=(VirtualMidiPortRange lhs, VirtualMidiPortRange rhs)
      {
         return !lhs.Equals(rhs);
      }

      public bool Equals(VirtualMidiPortRange other)
      {
         // The cached sequence is left out because it follows from First and Size.
         return First == other.First && Size == other.Size;
      }

      public override bool Equals(object obj)
      {
         return obj is VirtualMidiPortRange && Equals((VirtualMidiPortRange)obj);
      }

      public override int GetHashCode()
      {
         unchecked {
            return (First.GetHashCode() * 397) ^ Size.GetHashCode();
         }
      }

      private readonly int m_first;
      private readonly int m_size;

      private readonly System.Collections.Generic.IEnumerable<int> m_allPortsInRange;
   }
}
