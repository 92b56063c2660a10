/*
 * Turns incoming MIDI Note On messages into LED states and dispatches each to the action handler
 * registered for the matching control message and index. Registration of the timecode callbacks
 * waits for the handler's DawActionHandlerInstalled event. Only the master connection then routes
 * SiTimecode and SiBarBeats at index 0 to the timecode processor.
 */
using System;
using System.Diagnostics;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// This class handles those events coming into the system as MIDI NOTE ON messages that
    /// are intended to produce LED feedback effects.
    /// </summary>
    public class McuNoteOnMessageProcessor
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource ("McuNoteOnMessageProcessor", SourceLevels.Warning);

        private readonly DawProtocolHandler m_handler;
        private readonly McuNoteOnMidiCodeLookup m_midiCodeLookup;
        private readonly McuTimecodeMessageProcessor m_timecodeMessageProcessor;

        public McuNoteOnMessageProcessor (DawProtocolHandler handler, McuNoteOnMidiCodeLookup midiCodeLookup,
                                          McuTimecodeMessageProcessor timecodeProcessor)
        {
            m_handler = handler;
            m_midiCodeLookup = midiCodeLookup;
            m_timecodeMessageProcessor = timecodeProcessor;
            m_handler.DawActionHandlerInstalled += OnDawActionHandlerInstalled;
        }

        private void OnDawActionHandlerInstalled (object sender, EventArgs e)
        {
            // Only the master connection receives timecode and bar/beat LED data.
            if (m_handler.IsMaster)
            {
                m_handler.RegisterCallback (DawControlMessage.SiTimecode, 0,
                                            m_timecodeMessageProcessor.ProcessSmpteNoteOnLedData, null);
                m_handler.RegisterCallback (DawControlMessage.SiBarBeats, 0,
                                            m_timecodeMessageProcessor.ProcessBarBeatNoteOnLedData, null);
            }
        }

        /// <summary>
        /// The velocity becomes an LED value and the note is looked up as a control message type
        /// and index. Notes with no mapping are traced at Verbose and dropped.
        /// </summary>
        public void ProcessNoteOn (int note, int velocity)
        {
            s_trace.TraceEvent (TraceEventType.Information, default (int),
                                "ProcessNoteOn called with note={0:x} vel={1:x}", note, velocity);
            var value = GetLedValueFromVelocity (velocity);
            var controlMessage = m_midiCodeLookup.GetControlMessageForNoteOnValue (note);
            if (controlMessage != null)
            {
                m_handler.InvokeActionHandler (controlMessage.MessageType, controlMessage.Index, value);
            }
            else
                s_trace.TraceEvent (TraceEventType.Verbose, default (int),
                                    $"ProcessNoteOn could not find valid handler parameters for note={note:x} vel={velocity:x}");
        }

        /// <summary>
        /// Velocity 1 means flash, zero or negative means off, and anything from 2 upward, such as
        /// 127, means on.
        /// </summary>
        private static LedDawControlValue GetLedValueFromVelocity (int velocity)
        {
            if (velocity == 1)
                return LedDawControlValue.LedFlash;

            if (velocity <= 0)
                return LedDawControlValue.LedOff;

            // Must be:  (velocity > 1)
            return LedDawControlValue.LedOn;
        }
    }
}
