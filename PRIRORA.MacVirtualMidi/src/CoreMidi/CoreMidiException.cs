/*
 * Exception type for failing Core MIDI status codes. The parameterless and message-only
 * constructors chain down to the (message, innerException) constructor, and the parameterless one
 * supplies a default message.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.MacVirtualMidi.CoreMidi
{
    public class CoreMidiException : Exception
    {
        public CoreMidiException() : this("Core MIDI error")
        {
        }

        public CoreMidiException(string message) : this(message, null)
        {
        }

        public CoreMidiException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected CoreMidiException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
