/*
 * Maps each DawControlMessage to its HUI code for sending, and maps controller numbers the DAW
 * sends back to fader and knob messages. Field initializers fill in the fixed controller codes and
 * the set of keys without lamps first. The static constructor then adds the switch codes zone by
 * zone and finally copies a few codes onto alias messages; that copying must come last because it
 * reads codes the zones have just added. ControllerCodeFromMessage reads both tables, while
 * GetFaderOrKnobMessageFromController works from number ranges alone.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// The HUI codes of the messages. A switch code is (zone &lt;&lt; 8) | port, the zones and
    /// ports HuiControllerMessageProcessor reads; strip switches are zone 0 and the builder adds
    /// 0x100 per channel. Faders, knobs and touch are controller numbers to which the builder adds
    /// the channel.
    /// </summary>
    public static class DawControlMessageHuiEx
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DawControlMessageHuiEx));

        /// <summary>
        /// Only the controller-number messages are listed here; distinct messages may share a code,
        /// as Touched and FaderMsb both do with 0x00, since the key is the message.
        /// </summary>
        private static readonly Dictionary<DawControlMessage, int> s_codes = new Dictionary<DawControlMessage, int>
        {
            { DawControlMessage.Touched, 0x00 },
            { DawControlMessage.FaderMsb, 0x00 },
            { DawControlMessage.FaderLsb, 0x20 },
            { DawControlMessage.JogWheel, 0x0D },
            { DawControlMessage.ChVPot, 0x40 },
            { DawControlMessage.PluginVPot1, 0x48 },
            { DawControlMessage.PluginVPot2, 0x49 },
            { DawControlMessage.PluginVPot3, 0x4A },
            { DawControlMessage.PluginVPot4, 0x4B },
            { DawControlMessage.PluginScrollVPot, 0x4C },
        };

        /// <summary>
        /// Keys with no lamp of their own: the DAW sends no state back for them.
        /// </summary>
        private static readonly HashSet<DawControlMessage> s_noTally = new HashSet<DawControlMessage>
        {
            DawControlMessage.Touched, DawControlMessage.JogWheel,
            DawControlMessage.BanksChanLeft, DawControlMessage.BanksBankLeft, DawControlMessage.BanksChanRight, DawControlMessage.BanksBankRight,
            DawControlMessage.CursorUp, DawControlMessage.CursorDown, DawControlMessage.CursorLeft, DawControlMessage.CursorRight,
            DawControlMessage.KpEnter, DawControlMessage.KpClr, DawControlMessage.KpEquals, DawControlMessage.KpSlash, DawControlMessage.KpAsterisk,
            DawControlMessage.KpMinus, DawControlMessage.KpPlus, DawControlMessage.KpPoint, DawControlMessage.TcNudgeLeft, DawControlMessage.TcNudgeRight,
            DawControlMessage.F1, DawControlMessage.F2, DawControlMessage.F3, DawControlMessage.F4,
            DawControlMessage.F5, DawControlMessage.F6, DawControlMessage.F7, DawControlMessage.F8,
        };

        /// <summary>
        /// Static field initializers run before this body, so s_codes already holds the controller
        /// entries when the zones are added.
        /// </summary>
        static DawControlMessageHuiEx()
        {
            // Port 0 of zone 0 is left empty, so Select is 0x0001 and RecReady is 0x0007.
            AddZone(0x00, DawControlMessage.Null, DawControlMessage.Select, DawControlMessage.Cut, DawControlMessage.Solo,
                DawControlMessage.AutoSw, DawControlMessage.ChVSel, DawControlMessage.Insert, DawControlMessage.RecReady);
            AddZone(0x08, DawControlMessage.EdCtrl, DawControlMessage.EdShift, DawControlMessage.EdMode, DawControlMessage.EdUndo,
                DawControlMessage.EdAlt, DawControlMessage.EdOption, DawControlMessage.EdTool, DawControlMessage.EdSave);
            AddZone(0x09, DawControlMessage.WsMix, DawControlMessage.WsEdit, DawControlMessage.WsTrans, DawControlMessage.WsMem,
                DawControlMessage.WsStatus, DawControlMessage.WsAlt);
            AddZone(0x0A, DawControlMessage.BanksChanLeft, DawControlMessage.BanksBankLeft, DawControlMessage.BanksChanRight, DawControlMessage.BanksBankRight);
            AddZone(0x0B, DawControlMessage.CsOutput, DawControlMessage.CsInput, DawControlMessage.CsPan, DawControlMessage.CsSendE,
                DawControlMessage.CsSendD, DawControlMessage.CsSendC, DawControlMessage.CsSendB, DawControlMessage.CsSendA);
            AddZone(0x0C, DawControlMessage.CsAssign, DawControlMessage.CsDefault, DawControlMessage.CsSuspend, DawControlMessage.CsFlip,
                DawControlMessage.CsMute, DawControlMessage.CsBypass, DawControlMessage.CsRdyAll);
            AddZone(0x0D, DawControlMessage.CursorDown, DawControlMessage.CursorLeft, DawControlMessage.CursorMode, DawControlMessage.CursorRight,
                DawControlMessage.CursorUp, DawControlMessage.TcScrub, DawControlMessage.TcShuttle);
            // Port 0 is skipped here too, so TcRw is 0x0E01, TcPlay is 0x0E04 and TcRec is 0x0E05.
            AddZone(0x0E, DawControlMessage.Null, DawControlMessage.TcRw, DawControlMessage.TcFw, DawControlMessage.TcStop,
                DawControlMessage.TcPlay, DawControlMessage.TcRec);
            AddZone(0x0F, DawControlMessage.TcRtz, DawControlMessage.TcEnd, DawControlMessage.TcOnLine, DawControlMessage.TcLoop, DawControlMessage.TcPunch);
            AddZone(0x10, DawControlMessage.TcAud, DawControlMessage.TcPre, DawControlMessage.TcIn, DawControlMessage.TcOut, DawControlMessage.TcPost);
            // The keypad ports are not in numeric order: Kp4 sits at port 2 (0x1302) and Kp2 at
            // port 3.
            AddZone(0x13, DawControlMessage.Kp0, DawControlMessage.Kp1, DawControlMessage.Kp4, DawControlMessage.Kp2,
                DawControlMessage.Kp5, DawControlMessage.KpPoint, DawControlMessage.Kp3, DawControlMessage.Kp6);
            AddZone(0x14, DawControlMessage.KpEnter, DawControlMessage.KpPlus);
            AddZone(0x15, DawControlMessage.Kp7, DawControlMessage.Kp8, DawControlMessage.Kp9, DawControlMessage.KpMinus,
                DawControlMessage.KpClr, DawControlMessage.KpEquals, DawControlMessage.KpSlash, DawControlMessage.KpAsterisk);
            AddZone(0x16, DawControlMessage.SiTimecode, DawControlMessage.SiFeetFrames, DawControlMessage.SiBarBeats, DawControlMessage.SiRudeSolo);
            AddZone(0x17, DawControlMessage.AePlugin, DawControlMessage.AePan, DawControlMessage.AeFader, DawControlMessage.AeSendMute,
                DawControlMessage.AeSend, DawControlMessage.AeMute);
            AddZone(0x18, DawControlMessage.AmTrim, DawControlMessage.AmLatch, DawControlMessage.AmRead, DawControlMessage.AmOff,
                DawControlMessage.AmWrite, DawControlMessage.AmTouch);
            AddZone(0x19, DawControlMessage.StPhase, DawControlMessage.StMonitor, DawControlMessage.StAuto, DawControlMessage.StSuspend,
                DawControlMessage.StCreate, DawControlMessage.StGroup);
            AddZone(0x1A, DawControlMessage.EdPaste, DawControlMessage.EdCut, DawControlMessage.EdCapture, DawControlMessage.EdDelete,
                DawControlMessage.EdCopy, DawControlMessage.EdSeparate);
            AddZone(0x1B, DawControlMessage.F1, DawControlMessage.F2, DawControlMessage.F3, DawControlMessage.F4,
                DawControlMessage.F5, DawControlMessage.F6, DawControlMessage.F7, DawControlMessage.F8);
            // The twelve entries here take ports 0 to 11, codes 0x1C00 to 0x1C0B; AddZone ORs the
            // port in unmasked, so a list must stay under 256 entries to keep its zone byte
            // intact.
            AddZone(0x1C, DawControlMessage.PluginInsertParam, DawControlMessage.PluginAssign, DawControlMessage.PluginSel1, DawControlMessage.PluginSel2,
                DawControlMessage.PluginSel3, DawControlMessage.PluginSel4, DawControlMessage.PluginBypass, DawControlMessage.PluginCompare,
                DawControlMessage.PluginUnknown1, DawControlMessage.PluginUnknown2, DawControlMessage.PluginUnknown3, DawControlMessage.PluginUnknown4);

            // Pro Tools nudges with the keypad's plus and minus; the foot switches play and record.
            s_codes[DawControlMessage.TcNudgeRight] = s_codes[DawControlMessage.KpPlus];
            // TcNudgeLeft gets KpMinus's code, 0x1503 (zone 0x15, port 3); the indexer read throws
            // KeyNotFoundException if the source has no code yet, which is why these lines follow
            // every AddZone.
            s_codes[DawControlMessage.TcNudgeLeft] = s_codes[DawControlMessage.KpMinus];
            // Unlike the nudge aliases, the foot switches are not in s_noTally, so
            // ControllerCodeFromMessage reports a tally as expected for them.
            s_codes[DawControlMessage.FootPlay] = s_codes[DawControlMessage.TcPlay];
            s_codes[DawControlMessage.FootRec] = s_codes[DawControlMessage.TcRec];
        }

        /// <summary>
        /// Each message's code is (zone &lt;&lt; 8) | its index in the list; for example zone 0x0F
        /// at index 3 (TcLoop) gives 0x0F03. Null entries hold a port open without giving it a
        /// code, and because the write uses the indexer, a message listed again later takes the
        /// later code.
        /// </summary>
        private static void AddZone(int zone, params DawControlMessage[] messagesByPort)
        {
            for (var port = 0; port < messagesByPort.Length; port++)
            {
                if (messagesByPort[port] != DawControlMessage.Null)
                {
                    s_codes[messagesByPort[port]] = (zone << 8) | port;
                }
            }
        }

        /// <summary>
        /// The HUI code of a message the surface sends; -1 for a message HUI doesn't have.
        /// </summary>
        public static int ControllerCodeFromMessage(DawControlMessage msg, out bool? tallyExpected)
        {
            // A message is known if either the initializer or a zone gave it a code; tallyExpected
            // is then false only for keys in s_noTally, so for example TcNudgeRight returns 0x1401
            // with false.
            if (s_codes.TryGetValue(msg, out var code))
            {
                tallyExpected = !s_noTally.Contains(msg);
                return code;
            }

            // An unknown message is logged as an error each time it is asked for, and returns -1
            // with tallyExpected null, so callers can tell "no code" apart from "no tally".
            s_trace.TraceEvent(TraceEventType.Error, 0, "ControllerCodeFromMessage: no HUI code for {0}", msg);
            tallyExpected = null;
            return -1;
        }

        /// <summary>
        /// The fader halves (0x00-0x07 MSB, 0x20-0x27 LSB) and V-Pot rings (0x10-0x17 strips,
        /// 0x18-0x1B the plugin V-Pots, 0x1C the plugin scroll) the DAW sends, with the strip as
        /// index; null for any other controller.
        /// </summary>
        public static ControlMessageAndIndex GetFaderOrKnobMessageFromController(int controller)
        {
            // The four ranges do not overlap, so the order of these tests does not change the
            // result; 0x08-0x0F and 0x1D-0x1F fall through to null.
            if (controller >= 0x00 && controller <= 0x07)
            {
                return new ControlMessageAndIndex(DawControlMessage.FaderMsb, controller);
            }

            if (controller >= 0x20 && controller <= 0x27)
            {
                // For example, controller 0x23 is the LSB of strip 3.
                return new ControlMessageAndIndex(DawControlMessage.FaderLsb, controller - 0x20);
            }

            if (controller >= 0x10 && controller <= 0x17)
            {
                return new ControlMessageAndIndex(DawControlMessage.ChVPot, controller - 0x10);
            }

            if (controller >= 0x18 && controller <= 0x1B)
            {
                // Plugin V-Pots carry index 0 and pick their message by enum arithmetic: 0x1A
                // gives the member two above PluginVPot1.
                return new ControlMessageAndIndex(DawControlMessage.PluginVPot1 + (controller - 0x18), 0);
            }

            // Null, not -1, is the miss value here, so callers must null-check the result.
            return controller == 0x1C ? new ControlMessageAndIndex(DawControlMessage.PluginScrollVPot, 0) : null;
        }
    }
}
