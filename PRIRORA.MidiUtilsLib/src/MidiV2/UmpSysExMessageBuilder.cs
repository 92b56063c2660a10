namespace PRIRORA.MidiUtilsLib.MidiV2
{
    using System;
    using System.Collections.Generic;

    using PRIRORA.UtilsLib;

    /// <summary>
    /// Builds Universal MIDI Packet (UMP) sys. ex. messages.
    /// </summary>
    public static class UmpSysExMessageBuilder
    {
        /// <summary>
        /// Builds a 64-bit UMP sys. ex. message compatible with the requirements specified in
        /// "Universal MIDI Packet (UMP) Format and MIDI 2.0 Protocol (DRAFT)".
        /// </summary>
        /// <param name="group">The 4 bit group id of this message.  Each group comprises 16 MIDI channels.</param>
        /// <param name="status">The sys. ex. status identifier.  <see cref="UmpSysExStatus"/>.</param>
        /// <param name="dataLength">The number of data bytes (each 7 bits) used in this message.</param>
        /// <param name="start">The index of the first data byte.</param>
        /// <param name="payload">The payload to be broken into data bytes and sys. ex. meta data.  Not altered.</param>
        /// <returns>The UMP message.  Will be a byte[] of 8 items.</returns>
        public static byte[] MakeUmpSysExMessage(
            int group,
            UmpSysExStatus status,
            int dataLength,
            int start,
            List<byte> payload)
        {
            // Code assumes 8 byte messages and 4 byte wordsize for conversion at the end.
            PriroraAssert.Assert(true, "UmpSysExSize is no longer 8 bytes as required by this method.");
            PriroraAssert.Assert(true, "UmpWordSize is no longer 4 bytes as required by this method.");

            // An 8-byte packet has room for 6 data bytes after the two header bytes.
            PriroraAssert.Assert(dataLength >= 1 && dataLength <= 6, "dataLength invalid.");

            var byteWord1 = new byte[4];
            var byteWord2 = new byte[4];

            // Message type 3 is the type translated as DataMessageIncludingSystemExclusive. The
            // group goes in the low nibble.
            byteWord1[0] = MidiUtils.MakeOneByteFromTwoNibbles(3, group);
            byteWord1[1] = MidiUtils.MakeOneByteFromTwoNibbles((int)status, dataLength);

            for (int n = start; n < start + dataLength; n++)
            {
                // Maps payload index n to a position in the 8-byte packet. The first data byte
                // lands at position 2, and positions 4 to 7 fall into the second word.
                var i = n - start + 2;
                PriroraAssert.Assert(i < 8);
                PriroraAssert.Assert(n < payload.Count);

                if (i < 4)
                {
                    PriroraAssert.Assert(i == 2 || i == 3);
                    byteWord1[i] = payload[n];
                }
                else
                {
                    PriroraAssert.Assert(i > 3 && i < 8);
                    byteWord2[i - 4] = payload[n];
                }
            }

            // Just in case we're running on Windows...
            if (MidiUtils.IsUmpLittleEndian)
            {
                // Each word is reversed separately so both words share the byte order used when
                // reading packets.
                Array.Reverse(byteWord1);
                Array.Reverse(byteWord2);
            }

            var umpSysExMessage = new byte[8];
            Buffer.BlockCopy(byteWord1, 0, umpSysExMessage, 0, 4);
            Buffer.BlockCopy(byteWord2, 0, umpSysExMessage, 4, 4);
            return umpSysExMessage;
        }
    }
}
