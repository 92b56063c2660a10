/*
 * Turns incoming HUI controller/value pairs into DawControlMessage actions on a
 * HuiProtocolHandler. HuiControllerMessageProcessor keeps state between calls. Fader positions
 * arrive as an MSB message followed by an LSB message, and only the LSB triggers the fader action.
 * Controller 12 selects a switch zone, and the next controller 44 message is decoded against that
 * zone, so message order matters. HuiDawMessagePortBehaviour chooses the ports on which outgoing
 * messages are sent. HuiFaderGainMap holds paired decibel and ten-bit fader position values and
 * hands them out as two aligned lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using static System.Linq.Enumerable;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Decodes raw HUI controller messages for one protocol handler and reports each decoded
    /// control through HuiProtocolHandler.InvokeActionHandler. The selected zone and the per-port
    /// fader MSBs carry over from one call to the next.
    /// </summary>
    public class HuiControllerMessageProcessor
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(HuiControllerMessageProcessor));

        /// <summary>
        /// Set by controller 12 and read by every controller 44 message. It starts at 0, which lies
        /// in the channel strip range, so a switch message that arrives before any zone select is
        /// treated as a switch on port 0.
        /// </summary>
        private int m_selectedSwitchZone;
        private readonly HuiProtocolHandler m_handler;
        /// <summary>
        /// A single gain law is shared by all instances. It converts the combined ten-bit fader
        /// position into decibels.
        /// </summary>
        private static readonly DawFaderGainLaw s_huiFaderGainLaw = new DawFaderGainLaw(NetworkTypes.DawType.ProTools, false);
        /// <summary>
        /// Holds the last fader MSB per port until the matching LSB arrives. A port whose MSB has
        /// not arrived yet reads as 0. The mapped index must be below NumPortChannels.
        /// </summary>
        private readonly int[] m_lastFaderMsbValue = new int[DawProtocolHandler.NumPortChannels];

        public HuiControllerMessageProcessor(HuiProtocolHandler handler)
        {
            m_handler = handler;
        }

        /// <summary>
        /// Dispatch order matters. Controllers that the fader/knob lookup recognises are handled
        /// first, then zone select (12), then switch state (44). Any other controller is traced as
        /// an error and otherwise ignored.
        /// </summary>
        public void ProcessControllerMessage(int controller, int value)
        {
            // The Verbose check skips boxing the arguments and formatting the trace call when
            // verbose tracing is off.
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "ProcessControllerMessage got controller 0x{0:X}, value 0x{1:X}", controller, value);

            // A null result means the controller is not a fader or V-pot controller. The result
            // otherwise carries the message type and the port or knob index.
            var controlMessageAndIndex = DawControlMessageHuiEx.GetFaderOrKnobMessageFromController(controller);
            if (controlMessageAndIndex != null)
            {
                ProcessFaderOrKnobFromControllerValue(controlMessageAndIndex.MessageType, controlMessageAndIndex.Index, value);
                return;
            }

            // The zone value is stored without range checks. It only takes effect when the next
            // controller 44 message arrives.
            if (controller == 12)
            {
                m_selectedSwitchZone = value;
                return;
            }

            if (controller == 44)
            {
                ProcessLedStateFromControllerValue(value);
                return;
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, $"Unknown controller value {controller}");
        }

        /// <summary>
        /// Fader MSB messages are only cached. The LSB message pairs with the cached MSB of the
        /// same index and emits a Fader action carrying decibels. V-pot messages go to the handler
        /// together with the matching LED message so it can update the ring. Message types not
        /// listed here are dropped silently.
        /// </summary>
        private void ProcessFaderOrKnobFromControllerValue(DawControlMessage msg, int idx, int value)
        {
            switch (msg)
            {
                case DawControlMessage.FaderMsb:
                    m_lastFaderMsbValue[idx] = value;
                    break;
                case DawControlMessage.FaderLsb:
                    {
                        var portIdx = idx;
                        var lsb = value;
                        // Uses whatever MSB was last stored for this port. If two LSBs arrive in a
                        // row, both pair with the same MSB.
                        var ten_bit_val = HuiMidiSequenceBuilder.CombineLsbMsbToTenBitValue(m_lastFaderMsbValue[portIdx], lsb);
                        // The ten-bit position is converted to dB through the shared gain law. The
                        // action keeps the same port index that the LSB arrived with.
                        var DB = s_huiFaderGainLaw.DawFaderPosToDb(ten_bit_val);
                        m_handler.InvokeActionHandler(DawControlMessage.Fader, portIdx, new DoubleDawControlValue(DB));
                        break;
                    }
                case DawControlMessage.ChVPot:
                    // The controller value is narrowed to a byte before it is passed on. The
                    // handler receives both the knob message and the LED message it should drive.
                    m_handler.UpdateVPotLeds(idx, (byte)value, DawControlMessage.ChVPot, DawControlMessage.ChVPotLed);
                    break;
                case DawControlMessage.PluginVPot1:
                    m_handler.UpdateVPotLeds(idx, (byte)value, DawControlMessage.PluginVPot1, DawControlMessage.PluginVPotLed1);
                    break;
                case DawControlMessage.PluginVPot2:
                    m_handler.UpdateVPotLeds(idx, (byte)value, DawControlMessage.PluginVPot2, DawControlMessage.PluginVPotLed2);
                    break;
                case DawControlMessage.PluginVPot3:
                    m_handler.UpdateVPotLeds(idx, (byte)value, DawControlMessage.PluginVPot3, DawControlMessage.PluginVPotLed3);
                    break;
                case DawControlMessage.PluginVPot4:
                    m_handler.UpdateVPotLeds(idx, (byte)value, DawControlMessage.PluginVPot4, DawControlMessage.PluginVPotLed4);
                    break;
                // The scroll V-pot is recognised by the lookup but is only reported as a warning,
                // so no action is raised for it.
                case DawControlMessage.PluginScrollVPot:
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "ProcessFaderOrKnobFromControllerValue called with plugin area scroll controller value 0x{0:X}", value);
                    break;
            }
        }

        /// <summary>
        /// Bit 0x40 of the value carries the on/off state, and the remaining bits give the switch
        /// number within the selected zone. For example, value 0x43 in zone 14 gives LedOn and
        /// switch 3, which raises TcStop, while 0x03 raises TcStop with LedOff. Each zone is
        /// checked by a separate if, and only the block matching the current zone runs. Non-channel
        /// switches are reported on port 0.
        /// </summary>
        private void ProcessLedStateFromControllerValue(int value)
        {
            // Any value with 0x40 set is on, regardless of the other bits.
            var newState = ((value & 0x40) != 0) ? LedDawControlValue.LedOn : LedDawControlValue.LedOff;
            // Clears only bit 0x40, so any other high bits stay part of the switch number and will
            // match no case.
            var funcNumber = value & ~0x40;

            if (m_selectedSwitchZone == 14)
            {
                switch (funcNumber)
                {
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.TcRw, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.TcFw, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.TcStop, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.TcPlay, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.TcRec, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Transport group {0}", value);
                        break;
                }
            }

            if (m_selectedSwitchZone == 15)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.TcRtz, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.TcEnd, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.TcOnLine, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.TcLoop, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.TcPunch, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Transport Edit group {0}", value);
                        break;
                }
            }

            if (m_selectedSwitchZone == 16)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.TcAud, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.TcPre, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.TcIn, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.TcOut, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.TcPost, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Transport Edit Audition group {0}", value);
                        break;
                }
            }

            // The Status/Information zone also feeds the timecode processor when timecode
            // processing is on. Unlike most zones, it has no default branch, so unknown switch
            // numbers here are not traced.
            if (m_selectedSwitchZone == 22)
            {
                var newStateBool = (newState == LedDawControlValue.LedOn);
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.SiTimecode, 0, newState);
                        // The format LED state is passed as a bool, true only for LedOn.
                        if (m_handler.ShouldProcessTimecodeMessages)
                            m_handler.TimecodeProcessor.SetFormatLedState(HuiTimecodeMessageProcessor.Format.Smpte, newStateBool);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.SiFeetFrames, 0, newState);
                        if (m_handler.ShouldProcessTimecodeMessages)
                            m_handler.TimecodeProcessor.SetFormatLedState(HuiTimecodeMessageProcessor.Format.FeetFrames, newStateBool);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.SiBarBeats, 0, newState);
                        // Selecting bar/beats also re-sends the current timecode, both formatted
                        // and raw. Listeners then get the string in the newly selected format
                        // without waiting for the next timecode update.
                        if (m_handler.ShouldProcessTimecodeMessages)
                        {
                            m_handler.TimecodeProcessor.SetFormatLedState(HuiTimecodeMessageProcessor.Format.BarBeats, newStateBool);
                            m_handler.InvokeActionHandler(DawControlMessage.Timecode, 0, new StringDawControlValue(m_handler.TimecodeProcessor.GetCurrentTimecodeString()));
                            m_handler.InvokeActionHandler(DawControlMessage.TimecodeRaw, 0, new StringDawControlValue(m_handler.TimecodeProcessor.GetCurrentTimecodeString(true)));
                        }
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.SiRudeSolo, 0, newState);
                        break;
                }
            }

            if (m_selectedSwitchZone == 23)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.AePlugin, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.AePan, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.AeFader, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.AeSendMute, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.AeSend, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.AeMute, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Auto Enable group {0}", value);
                        break;
                }
            }

            if (m_selectedSwitchZone == 24)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.AmTrim, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.AmLatch, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.AmRead, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.AmOff, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.AmWrite, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.AmTouch, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Auto Mode switches group {0}", value);
                        break;
                }
            }

            if (m_selectedSwitchZone == 25)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.StPhase, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.StMonitor, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.StAuto, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.StSuspend, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.StCreate, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.StGroup, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Status/Group switches group {0}", value);
                        break;
                }
            }

            if (m_selectedSwitchZone == 26)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.EdPaste, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.EdCut, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.EdCapture, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.EdDelete, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.EdCopy, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.EdSeparate, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Status/Group switches group {0}", value);
                        break;
                }
            }

            if (m_selectedSwitchZone == 27)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.F1, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.F2, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.F3, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.F4, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.F5, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.F6, 0, newState);
                        break;
                    case 6:
                        m_handler.InvokeActionHandler(DawControlMessage.F7, 0, newState);
                        break;
                    case 7:
                        m_handler.InvokeActionHandler(DawControlMessage.F8, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in function key group {0}", value);
                        break;
                }
            }

            // Plugin control switches run from 0 to 11, so this zone has more entries than the
            // others.
            if (m_selectedSwitchZone == 28)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginInsertParam, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginAssign, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginSel1, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginSel2, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginSel3, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginSel4, 0, newState);
                        break;
                    case 6:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginBypass, 0, newState);
                        break;
                    case 7:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginCompare, 0, newState);
                        break;
                    case 8:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginUnknown1, 0, newState);
                        break;
                    case 9:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginUnknown2, 0, newState);
                        break;
                    case 10:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginUnknown3, 0, newState);
                        break;
                    case 11:
                        m_handler.InvokeActionHandler(DawControlMessage.PluginUnknown4, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Plugin Ctrl group {0}", value);
                        break;
                }
            }

            // Bank and channel navigation switches. These are also the messages sent on the first
            // port only by HuiDawMessagePortBehaviour.
            if (m_selectedSwitchZone == 10)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.BanksChanLeft, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.BanksBankLeft, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.BanksChanRight, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.BanksBankRight, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Bank/Channel group {0}", value);
                        break;
                }
            }

            // Cursor keys and the scrub/shuttle mode switches share this zone.
            if (m_selectedSwitchZone == 13)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.CursorDown, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.CursorLeft, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.CursorMode, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.CursorRight, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.CursorUp, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.TcScrub, 0, newState);
                        break;
                    case 6:
                        m_handler.InvokeActionHandler(DawControlMessage.TcShuttle, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Cursor/Transport group {0}", value);
                        break;
                }
            }

            if (m_selectedSwitchZone == 9)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.WsMix, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.WsEdit, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.WsTrans, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.WsMem, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.WsStatus, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.WsAlt, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Window group {0}", value);
                        break;
                }
            }

            if (m_selectedSwitchZone == 11)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.CsOutput, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.CsInput, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.CsPan, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSendE, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSendD, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSendC, 0, newState);
                        break;
                    case 6:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSendB, 0, newState);
                        break;
                    case 7:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSendA, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Send Select group {0}", value);
                        break;
                }
            }

            if (m_selectedSwitchZone == 8)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.EdCtrl, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.EdShift, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.EdMode, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.EdUndo, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.EdAlt, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.EdOption, 0, newState);
                        break;
                    case 6:
                        m_handler.InvokeActionHandler(DawControlMessage.EdTool, 0, newState);
                        break;
                    case 7:
                        m_handler.InvokeActionHandler(DawControlMessage.EdSave, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Keyboard group {0}", value);
                        break;
                }
            }

            // Zone 12 here is the assign-select group. It is unrelated to controller number 12,
            // which is what sets the zone.
            if (m_selectedSwitchZone == 12)
            {
                switch (funcNumber)
                {
                    case 0:
                        m_handler.InvokeActionHandler(DawControlMessage.CsAssign, 0, newState);
                        break;
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.CsDefault, 0, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.CsSuspend, 0, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.CsFlip, 0, newState);
                        break;
                    case 4:
                        m_handler.InvokeActionHandler(DawControlMessage.CsMute, 0, newState);
                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.CsBypass, 0, newState);
                        break;
                    case 6:
                        m_handler.InvokeActionHandler(DawControlMessage.CsRdyAll, 0, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Undefined switch in Assign Select group {0}", value);
                        break;
                }
            }

            // Zones 0 to 7 are the eight channel strips. The zone number itself becomes the port
            // index passed with each action.
            if (m_selectedSwitchZone <= 7)
            {
                int portIdx = m_selectedSwitchZone & 7;

                // Clearing 0x60 also removes bit 0x20, so the switch number is taken from the low
                // bits only. For example, value 0x21 becomes switch 1 with LedOff and raises
                // Select, and value 0x41 raises Select with LedOn.
                switch (funcNumber & ~0x60)
                {
                    case 1:
                        m_handler.InvokeActionHandler(DawControlMessage.Select, portIdx, newState);
                        break;
                    case 2:
                        m_handler.InvokeActionHandler(DawControlMessage.Cut, portIdx, newState);
                        break;
                    case 3:
                        m_handler.InvokeActionHandler(DawControlMessage.Solo, portIdx, newState);
                        break;
                    // For switch 4, bits 0x60 of the raw value encode the automation mode instead
                    // of a simple on/off. The newState computed above is not used in this case.
                    // For example, value 0x24 gives mode bits 0x20 and sends Latch, and value 0x64
                    // sends Safe.
                    case 4:
                        NetworkTypes.DawAutoMode? mode = null;
                        switch (value & 0x60)
                        {
                            case 0x00:
                                mode = NetworkTypes.DawAutoMode.Trim;
                                break;
                            case 0x20:
                                mode = NetworkTypes.DawAutoMode.Latch;
                                break;
                            case 0x40:
                                mode = NetworkTypes.DawAutoMode.Manual;
                                break;
                            case 0x60:
                                mode = NetworkTypes.DawAutoMode.Safe;
                                break;
                            default:
                                s_trace.TraceEvent(TraceEventType.Error, 0, "Received unsupported auto mode value {0}", value);
                                break;
                        }

                        if (mode != null)
                        {
                            // The mode is reported as an enum value on the strip's port rather
                            // than as an LED state.
                            m_handler.InvokeActionHandler(DawControlMessage.AutoMode, portIdx,
                                new EnumDawControlValue<NetworkTypes.DawAutoMode>(mode.Value));
                        }

                        break;
                    case 5:
                        m_handler.InvokeActionHandler(DawControlMessage.ChVSel, portIdx, newState);
                        break;
                    case 6:
                        m_handler.InvokeActionHandler(DawControlMessage.Insert, portIdx, newState);
                        break;
                    case 7:
                        m_handler.InvokeActionHandler(DawControlMessage.RecReady, portIdx, newState);
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Undefined switch on channel {0} ", value);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Provides port behavior for the HUI protocol
    /// </summary>
    internal static class HuiDawMessagePortBehaviour
    {
        /// <summary>
        /// Three groups of messages exist. The assign, input/output, bank/channel and jog messages
        /// listed first go to the first port only. The assign-defaults, send, flip, pan, mute,
        /// status and automation mode messages go to every port. Every other message, including
        /// per-channel ones, keeps the port it was addressed to.
        /// </summary>
        public static OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawControlMessage msg)
        {
            switch (msg)
            {
                case DawControlMessage.CsRdyAll:
                case DawControlMessage.CsSuspend:
                case DawControlMessage.CsBypass:
                case DawControlMessage.CsAssign:
                case DawControlMessage.CsOutput:
                case DawControlMessage.CsInput:
                case DawControlMessage.BanksChanLeft:
                case DawControlMessage.BanksChanRight:
                case DawControlMessage.BanksBankLeft:
                case DawControlMessage.BanksBankRight:
                case DawControlMessage.JogWheel:
                    // send on first port only
                    return OutgoingMessagePortBehaviour.SendOnFirstPort;

                // this is for HUI mode
                case DawControlMessage.CsDefault:
                case DawControlMessage.CsSendA:
                case DawControlMessage.CsSendB:
                case DawControlMessage.CsSendC:
                case DawControlMessage.CsSendD:
                case DawControlMessage.CsSendE:
                case DawControlMessage.CsFlip:
                case DawControlMessage.CsPan:
                case DawControlMessage.CsMute:
                case DawControlMessage.StAuto:
                case DawControlMessage.StGroup:
                case DawControlMessage.AmTrim:
                case DawControlMessage.AmLatch:
                case DawControlMessage.AmRead:
                case DawControlMessage.AmOff:
                case DawControlMessage.AmWrite:
                case DawControlMessage.AmTouch:
                    // send on all 8 ports
                    return OutgoingMessagePortBehaviour.SendOnAllPorts;

                default:
                    // send on 1 port
                    // send Fader on one port
                    // send ChVSel on one port
                    return OutgoingMessagePortBehaviour.StraightThrough;
            }
        }

        /// <summary>
        /// Returns StraightThrough for every message, so incoming messages keep the port they
        /// arrived on.
        /// </summary>
        public static IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(DawControlMessage msg)
        {
            return IncomingMessagePortBehaviour.StraightThrough; // default is that we trust input messages to not interfere
        }
    }

    /// <summary>
    /// Maps decibel values to HUI ten-bit fader positions, from 0x00 for off up to 0x3FE at the top
    /// of the range. The steps are uneven. Between -40 and -20 dB each dB is 12 units (-40 is 0x84,
    /// -39 is 0x90). Near unity each dB is about 20 units (-1 is 0x2EA, 0 is 0x2FE). Below -40 dB
    /// some integer dB values (-83, -79, -76, -72) have no entry.
    /// </summary>
    internal static class HuiFaderGainMap
    {
        /// <summary>
        /// The dictionary's Keys and Values enumerate in matching order, which keeps the exported
        /// lists paired by index. The -10000 key is the off position.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToHuiDaw = new Dictionary<double, double>
        {
            { -10000 ,0x00 }, // = off
            { -85   ,0x0E },
            { -84   ,0x10 },
            { -82   ,0x12 },
            { -81   ,0x14 },
            { -80   ,0x16 },
            { -78   ,0x18 },
            { -77   ,0x1A },
            { -75   ,0x1C },
            { -74   ,0x1E },
            { -73   ,0x20 },
            { -71   ,0x24 },
            { -70   ,0x26 },
            { -69   ,0x2A },
            { -68   ,0x2C },
            { -67   ,0x30 },
            { -66   ,0x34 },
            { -65   ,0x36 },
            { -64   ,0x3A },
            { -63   ,0x3C },
            { -62   ,0x40 },
            { -61   ,0x42 },
            { -60   ,0x46 },
            { -59   ,0x48 },
            { -58   ,0x4C },
            { -57   ,0x4E },
            { -56   ,0x52 },
            { -55   ,0x56 },
            { -54   ,0x58 },
            { -53   ,0x5C },
            { -52   ,0x5E },
            { -51   ,0x62 },
            { -50   ,0x64 },
            { -49   ,0x68 },
            { -48   ,0x6A },
            { -47   ,0x6E },
            { -46   ,0x70 },
            { -45   ,0x74 },
            { -44   ,0x78 },
            { -43   ,0x7A },
            { -42   ,0x7E },
            { -41   ,0x80 },
            { -40   ,0x84 },
            { -39   ,0x90 },
            { -38   ,0x9C },
            { -37   ,0xA8 },
            { -36   ,0xB4 },
            { -35   ,0xC2 },
            { -34   ,0xCE },
            { -33   ,0xDA },
            { -32   ,0xE6 },
            { -31   ,0xF2 },
            { -30   ,0x100 },
            { -29   ,0x10C },
            { -28   ,0x118 },
            { -27   ,0x124 },
            { -26   ,0x130 },
            { -25   ,0x13C },
            { -24   ,0x14A },
            { -23   ,0x156 },
            { -22   ,0x162 },
            { -21   ,0x16E },
            { -20   ,0x17A },
            { -19   ,0x18E },
            { -18   ,0x1A2 },
            { -17   ,0x1B4 },
            { -16   ,0x1C8 },
            { -15   ,0x1DC },
            { -14   ,0x1EE },
            { -13   ,0x202 },
            { -12   ,0x214 },
            { -11   ,0x228 },
            { -10   ,0x23C },
            {  -9   ,0x24E },
            {  -8   ,0x262 },
            {  -7   ,0x276 },
            {  -6   ,0x28A },
            {  -5   ,0x29C },
            {  -4   ,0x2B0 },
            {  -3   ,0x2C4 },
            {  -2   ,0x2D6 },
            {  -1   ,0x2EA },
            {   0   ,0x2FE }, // = unity gain (0 dB)
            {   1   ,0x312 },
            {   2   ,0x328 },
            {   3   ,0x33E },
            {   4   ,0x352 },
            {   5   ,0x368 },
            {   6   ,0x37E },
        };

        /// <summary>
        /// Completes the table above 6 dB. GetMaxMappedFaderDB(12.0) returns 12, which is greater
        /// than 11, so entries for 7 to 12 dB are added, ending at 0x3FE. A ceiling of 11 or below
        /// would add a single point pairing that ceiling with 0x3FE. Dictionary.Add throws on a
        /// duplicate key, so a ceiling equal to an existing key such as 6 would make type
        /// initialization fail.
        /// </summary>
        static HuiFaderGainMap()
        {
            double maxMappedFaderDB = GetMaxMappedFaderDB(12.0); // 12 dB is current default value for PRIRORA DAWs
            if (maxMappedFaderDB > 11)
            {
                s_priroraToHuiDaw.Add(7, 0x392);
                s_priroraToHuiDaw.Add(8, 0x3A8);
                s_priroraToHuiDaw.Add(9, 0x3BE);
                s_priroraToHuiDaw.Add(10, 0x3D2);
                s_priroraToHuiDaw.Add(11, 0x3E8);
                s_priroraToHuiDaw.Add(12, 0x3FE); // = max fader gain (12 dB)
            }
            else
            {
                s_priroraToHuiDaw.Add(maxMappedFaderDB, 0x3FE); // = max fader gain (12 dB)
            }
        }

        /// <summary>
        /// Caps the requested maximum at 12 dB. For example, 18 gives 12 and 10 gives 10.
        /// </summary>
        private static double GetMaxMappedFaderDB(double maxDawFaderDB)
        {
            return Math.Min(maxDawFaderDB, 12.0);
        }

        /// <summary>
        /// Copies the keys and values into new lists on each call, so callers cannot change the
        /// table through them. Index i of decibelValues pairs with index i of faderPositionValues.
        /// For example, the index holding 0 dB also holds 0x2FE.
        /// </summary>
        public static void GetPriroraToHuiDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = s_priroraToHuiDaw.Keys.ToList();
            faderPositionValues = s_priroraToHuiDaw.Values.ToList();
        }
    }
}
