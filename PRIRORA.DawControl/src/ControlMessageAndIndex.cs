/*
 * Holds an immutable pair of a DawControlMessage and an index with value equality. Two instances
 * built from the same pair compare equal and hash alike, so the pair can serve as a dictionary or
 * set key.
 */
#region

using System;

#endregion

namespace PRIRORA.DawControl
{
    public class ControlMessageAndIndex : IEquatable<ControlMessageAndIndex>
    {
        public ControlMessageAndIndex(DawControlMessage message, int index)
        {
            MessageType = message;
            Index =index;
        }

        public DawControlMessage MessageType { get; }
        public int Index { get; }

        public bool Equals(ControlMessageAndIndex other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return MessageType == other.MessageType && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The runtime types must match exactly, so an instance of a derived class never equals
            // an instance of this class.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ControlMessageAndIndex) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Overflow wraps because of unchecked. For example, message value 2 with index 5
                // gives 794 ^ 5 = 799.
                return ((int) MessageType * 397) ^ Index;
            }
        }
    }
}
