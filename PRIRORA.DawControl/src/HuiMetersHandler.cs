/*
 * Decodes HUI meter messages carried as aftertouch note and pressure values, and forwards them as
 * level, peak and overload actions through the HuiProtocolHandler given to the constructor. Signal
 * messages store their adjusted level per channel and side. Peak messages read that stored level
 * to decide whether to also send the peak as a level. Repeated trace lines are suppressed through
 * a static string shared by every instance.
 */
using PRIRORA.Severity;
using System.Collections.Generic;
using System.Diagnostics;
using static PRIRORA.MidiUtils.HuiMessageConstants;

namespace PRIRORA.DawControl
{
    public class HuiMetersHandler
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(HuiMetersHandler), SourceLevels.Error);

        private static string s_lastTraceStr;
        private readonly HuiProtocolHandler m_handler;
        /// <summary>
        /// The key is the channel in its low three bits, plus 0x8 for the right side, so channel 3
        /// right uses key 11.
        /// </summary>
        private readonly Dictionary<int, int> m_lastReceivedLevels = new Dictionary<int, int>();

        public HuiMetersHandler(HuiProtocolHandler huiProtocolHandler)
        {
            m_handler = huiProtocolHandler;
        }

        public void HandleMeteringMessageFromAfterTouch(int noteVal, int pressureVal)
        {
            // Example: pressureVal 0x25 gives the left side (bit 0x10 clear), a peak (bit 0x20
            // set) and level 5.
            int channel = noteVal & 0x7;
            bool isLeftChanannel = (pressureVal & 0x10) == 0;
            bool isPeakMessage = (pressureVal & 0x20) != 0;
            bool isOverload = (pressureVal & 0x40) != 0;
            int level = pressureVal & 0xF;
            int lastlevelKey = channel | (isLeftChanannel ? 0 : 0x8);
            if (s_trace.Switch.ShouldTrace(TraceEventType.Information))
            {
                string traceString = $"MeterMessage chan {channel} {(isLeftChanannel ? "L" : "R")} {(isPeakMessage ? "PK" : "SIG")} Level={level} {(isOverload ? "OVL" : "")}";
                // Traces only when the text differs from the last one, so a steady meter does not
                // repeat lines.
                if (!traceString.Equals(s_lastTraceStr))
                {
                    s_lastTraceStr = traceString;
                    s_trace.TraceEvent(TraceEventType.Information, 0, s_lastTraceStr);
                }
            }

            if (isPeakMessage)
            {
                m_handler.InvokeActionHandler(isLeftChanannel ? c_HHackingImpl_SigPeakLeft : c_HHackingImpl_SigPeakRight, channel, new IntDawControlValue(level));

                // send level if the peak is above the last received level
                m_lastReceivedLevels.TryGetValue(lastlevelKey, out var lastLevel);
                // For a key not yet stored, TryGetValue yields 0, so any nonzero peak is also sent
                // as a level.
                if (level > lastLevel)
                    m_handler.InvokeActionHandler(isLeftChanannel ? c_HHackingImpl_LevelLeft : c_HHackingImpl_LevelRight, channel, new IntDawControlValue(level));
            }
            else
            {
                // always one lower
                if (level != 0)
                    level++;
                // Example: 0x4A gives level 10, which is raised to 11 and then to 12 because
                // overload is set.
                if (level == 0xB && isOverload)
                    level = 0xC;

                m_handler.InvokeActionHandler(isLeftChanannel ? c_HHackingImpl_LevelLeft : c_HHackingImpl_LevelRight, channel, new IntDawControlValue(level));
                m_handler.InvokeActionHandler(isLeftChanannel ? c_StateUpdate_OverloadLeft : c_StateUpdate_OverloadRight, channel, new BoolDawControlValue(isOverload));
                // Stores the adjusted level, which later peak messages compare against.
                m_lastReceivedLevels[lastlevelKey] = level;
            }
        }
    }
}
