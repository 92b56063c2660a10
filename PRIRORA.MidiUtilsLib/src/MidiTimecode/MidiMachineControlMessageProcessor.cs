/*
 * Decodes the hour, minute, second and frame bytes of an MMC locate message into a frame rate and
 * a Timecode. ProcessHourAndFrameRateByte splits the combined hour byte into a rate-table index
 * and an hour, the frame byte is masked, and the result is wrapped as event args marked as a
 * positional locate.
 */
namespace PRIRORA.MidiUtilsLib.MidiTimecode
{
    using System.Diagnostics;
    using PRIRORA.NetworkTypes.TimecodeLib;
    using PRIRORA.Severity;

    /// <summary>
    /// Mainly provides static code for processing some MMC messages.
    /// </summary>
    internal static class MidiMachineControlMessageProcessor
    {
        private static readonly SeverityTraceSource s_trace;
        /// <summary>
        /// Indexed by the two rate bits (5 and 6) of the hour byte, so the order of the four
        /// entries sets which code maps to which rate.
        /// </summary>
        private static readonly CFrameRate[] s_cFrameRates;
        private const int MaxValidCFrameRateIndex = 3;

        static MidiMachineControlMessageProcessor()
        {
            s_trace = new SeverityTraceSource(nameof(MidiMachineControlMessageProcessor));

            s_cFrameRates = new[]
                {
                    new CFrameRate(24, false),
                    new CFrameRate(25, false),
                    new CFrameRate(30, true),
                    new CFrameRate(30, false),
                };
        }

        /// <summary>
        /// For example, bytes 0x61, 0x02, 0x03 and 0x3A give rate index 3 (CFrameRate(30, false)),
        /// hour 1, minute 2, second 3 and frame 0x1A (26). Minute and second are passed through
        /// unmasked.
        /// </summary>
        public static TimecodeAndFrameRateEventArgs GenerateEventArgsFromLocateMessageData(byte hourAndFramerateData, byte minuteData, byte secondData, byte frameData)
        {
            byte hour = ProcessHourAndFrameRateByte(hourAndFramerateData, out CFrameRate frameRate);

            byte msbMask = 0x1F;
            var frame = (byte)(frameData & msbMask);

            var timecode = new Timecode(frameRate, hour, minuteData, secondData, frame);
            return new TimecodeAndFrameRateEventArgs(frameRate, timecode, isPositionalLocate: true);
        }

        private static byte ProcessHourAndFrameRateByte(byte data, out CFrameRate frameRate)
        {
            // Shifting right by 5 and masking with 0x03 keeps bits 5 and 6, giving an index from 0
            // to 3; for example, 0x45 >> 5 is 2, which selects CFrameRate(30, true).
            var index = (byte)((data >> 5) & 0x03);
            if (index <= MaxValidCFrameRateIndex)
            {
                frameRate = s_cFrameRates[index];
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Invalid frame rate.");
                frameRate = CFrameRate.DefaultFrameRate;
            }

            var msbMask = 0x1F;
            // The hour is the low five bits, 0 to 31, so the rate bits never leak into it.
            byte hour = (byte)(data & msbMask);
            return hour;
        }
    }
}
