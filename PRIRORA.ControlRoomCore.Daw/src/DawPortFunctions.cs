/*
 * Creates the DAW assigner functions of one DAW port. For each of the port's channels it makes the
 * strip functions under DawPort_Strips ids: switches, Insert, fader, channel encoder and its LED,
 * name label, meter and automation mode. Under DawPort_Outs ids it then makes a switch for every
 * message not in s_notPortSwitches, plus the port LEDs, the encoders, the master fader, the
 * display zones, the timecode labels and the alternate window switch. Most functions are
 * constructed and their references dropped, so only their construction keeps them. The plugin
 * scroll encoder is kept to feed the plugin editor, which the slot access functions then take.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ControlRoomCore.Daw.HuiPluginEditor;
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.DawControlAssigner.HuiPluginEditor;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw
{
    /// <summary>
    /// The DAW assigner functions of one DAW port, each named after its DawControlMessage: the
    /// strip messages (and the strip's meter) once per strip (DawPort_Strips), the others once per
    /// port (DawPort_Outs).
    /// Every port also gets the HUI plugin editor, whose Insert switches are the strips' Insert
    /// functions.
    /// </summary>
    public class DawPortFunctions
    {
        /// <summary>
        /// Character widths given to the label functions: the channel name, each display zone, the
        /// timecode, and the plugin editor's long and short names.
        /// </summary>
        private const int ChannelNameLength = 4;
        private const int LargeDisplayZoneLength = 10;
        private const int TimecodeLength = 16;
        private const int LongPluginNameLength = 23;
        private const int ShortPluginNameLength = 8;

        /// <summary>
        /// Switches made once per strip. They are also in s_notPortSwitches, so the port-wide loop
        /// does not make them again for the port.
        /// </summary>
        private static readonly DawControlMessage[] s_stripSwitches =
        {
            DawControlMessage.Solo, DawControlMessage.Cut, DawControlMessage.RecReady, DawControlMessage.ChVSel,
            DawControlMessage.Select, DawControlMessage.AutoSw,
        };

        /// <summary>
        /// Per-port encoders. They are kept in a dictionary when built, so the PluginScrollVPot
        /// encoder can be passed to the plugin editor.
        /// </summary>
        private static readonly DawControlMessage[] s_portEncoders =
        {
            DawControlMessage.JogWheel, DawControlMessage.PluginVPot1, DawControlMessage.PluginVPot2, DawControlMessage.PluginVPot3,
            DawControlMessage.PluginVPot4, DawControlMessage.PluginScrollVPot,
        };

        /// <summary>
        /// Per-port LEDs, built as switch-LED functions with sendsToDaw set to false.
        /// </summary>
        private static readonly DawControlMessage[] s_portLeds =
        {
            DawControlMessage.PluginVPotLed1, DawControlMessage.PluginVPotLed2, DawControlMessage.PluginVPotLed3, DawControlMessage.PluginVPotLed4,
        };

        /// <summary>
        /// Messages that are no key of their own: halves and touches of faders, the handshake,
        /// values no DAW function shows here, and the strip messages.
        /// </summary>
        private static readonly HashSet<DawControlMessage> s_notPortSwitches = new HashSet<DawControlMessage>(
            s_stripSwitches.Concat(s_portEncoders).Concat(s_portLeds).Concat(new[]
            {
                DawControlMessage.Insert, DawControlMessage.ChVPot, DawControlMessage.ChVPotLed, DawControlMessage.Touched,
                DawControlMessage.MasterFaderTouched, DawControlMessage.Fader, DawControlMessage.MasterFader, DawControlMessage.FaderMsb,
                DawControlMessage.FaderLsb, DawControlMessage.AutoMode, DawControlMessage.ChName, DawControlMessage.ChScrib,
                DawControlMessage.ConnectionQuery, DawControlMessage.QueryResponseOk, DawControlMessage.QueryResponseError,
                DawControlMessage.FirmwareVersionReply, DawControlMessage.ActiveSensing, DawControlMessage.MetersLeft,
                DawControlMessage.MetersRight, DawControlMessage.MeterPeakHoldLeft, DawControlMessage.MeterPeakHoldRight,
                DawControlMessage.MeterOverloadLeft, DawControlMessage.MeterOverloadRight, DawControlMessage.CentreScribble,
                DawControlMessage.McuExtControl, DawControlMessage.Timecode, DawControlMessage.TimecodeRaw, DawControlMessage.Meter,
                DawControlMessage.Dsp1DisableMeters, DawControlMessage.Dsp2DisableMeters, DawControlMessage.Dsp3DisableMeters,
                DawControlMessage.Dsp4DisableMeters, DawControlMessage.Dsp5DisableMeters, DawControlMessage.Dsp6DisableMeters,
                DawControlMessage.DawOffline, DawControlMessage.Null,
            }).Concat(Enumerable.Range(0, 8).Select(zone => DawControlMessage.CsLabel1 + zone)));

        public DawPortFunctions(int port, MeterValuesCache dawMeters)
        {
            var insertSwitchManager = new InsertSwitchManager(port);
            // Channels 0 to NumPortChannels - 1. Each maps through DawPortChanMapping to the strip
            // regular that names that strip's functions.
            foreach (var channel in Enumerable.Range(0, DawProtocolHandler.NumPortChannels))
            {
                var regular = DawPortChanMapping.GetRegular(AssignerRegularity.DawPort_Strips, port, channel);
                foreach (var msg in s_stripSwitches)
                {
                    // StripId names each function after its message; e.g. Solo on regular 3 gets
                    // the id (Solo, DawPort_Strips, 3, 0).
                    _ = new SwitchLedDawAssignerFunction(StripId(msg, regular), Legends(msg), msg);
                }

                // Each strip's Insert function is added through the port's single manager rather
                // than constructed directly, so one manager holds the Insert functions of all
                // strips.
                insertSwitchManager.AddInsertFunction(nameof(DawControlMessage.Insert), AssignerRegularity.DawPort_Strips, regular, 0,
                    Legends(DawControlMessage.Insert), DawControlMessage.Insert, "Insert.SinglePress");
                // The fader pairs its value message with its touch message; the master fader below
                // does the same with MasterFaderTouched.
                _ = new FaderDawAssignerFunction(StripId(DawControlMessage.Fader, regular), Legends(DawControlMessage.Fader),
                    DawControlMessage.Fader, DawControlMessage.Touched);
                _ = new EncoderDawAssignerFunction(StripId(DawControlMessage.ChVPot, regular), Legends(DawControlMessage.ChVPot), DawControlMessage.ChVPot);
                _ = new SwitchLedDawAssignerFunction(StripId(DawControlMessage.ChVPotLed, regular), Legends(DawControlMessage.ChVPotLed),
                    DawControlMessage.ChVPotLed, sendsToDaw: false);
                _ = new LabelDawAssignerFunction(StripId(DawControlMessage.ChName, regular), Legends(DawControlMessage.ChName),
                    DawControlMessage.ChName, ChannelNameLength);
                _ = new DawStripMeterAssignerFunction(StripId(DawControlMessage.Meter, regular), Legends(DawControlMessage.Meter), dawMeters);
                _ = new EnumDawAssignerFunction<DawAutoMode>(StripId(DawControlMessage.AutoMode, regular), Legends(DawControlMessage.AutoMode),
                    DawControlMessage.AutoMode, false, true);
            }

            // Every remaining enum member becomes a plain switch-LED function per port, named by
            // its enum text. A member added to DawControlMessage therefore gets a port switch
            // unless it is listed in s_notPortSwitches.
            foreach (var msg in System.Enum.GetValues<DawControlMessage>().Where(msg => !s_notPortSwitches.Contains(msg)))
            {
                _ = new SwitchLedDawAssignerFunction(PortId(msg.ToString(), port), Legends(msg), msg);
            }

            foreach (var msg in s_portLeds)
            {
                _ = new SwitchLedDawAssignerFunction(PortId(msg.ToString(), port), Legends(msg), msg, sendsToDaw: false);
            }

            // ToDictionary also constructs each encoder, keyed by its message for the lookup
            // below.
            var encoders = s_portEncoders.ToDictionary(msg => msg, msg => new EncoderDawAssignerFunction(PortId(msg.ToString(), port), Legends(msg), msg));
            _ = new FaderDawAssignerFunction(PortId(nameof(DawControlMessage.MasterFader), port), Legends(DawControlMessage.MasterFader),
                DawControlMessage.MasterFader, DawControlMessage.MasterFaderTouched);
            // The eight display zones are CsLabel1 to CsLabel1 + 7, so they rely on those enum
            // members being consecutive; each is ten characters wide.
            for (var zone = 0; zone < 8; zone++)
            {
                var msg = DawControlMessage.CsLabel1 + zone;
                _ = new LabelDawAssignerFunction(PortId(msg.ToString(), port), Legends(msg), msg, LargeDisplayZoneLength);
            }

            foreach (var msg in new[] { DawControlMessage.Timecode, DawControlMessage.TimecodeRaw })
            {
                // Only the two timecode labels strip trailing spaces.
                _ = new LabelDawAssignerFunction(PortId(msg.ToString(), port), Legends(msg), msg, TimecodeLength, stripTrailingSpaces: true);
            }

            // The plugin editor's window switch is the DAW's alternate window.
            _ = new SwitchLedDawAssignerFunction(PortId("AltWindow", port), Legends(DawControlMessage.WsAlt), DawControlMessage.WsAlt);
            // The editor has to come after the encoders because it takes the PluginScrollVPot
            // encoder. PluginSlotAccess has to come after the editor because it takes the editor.
            PluginEditor = new PluginEditorFunctions(port, encoders[DawControlMessage.PluginScrollVPot], LongPluginNameLength, ShortPluginNameLength);
            PluginSlotAccess = new PluginSlotAccessFunctions(port, PluginEditor, LedColourType.Green, true);
        }

        public PluginEditorFunctions PluginEditor { get; }

        public PluginSlotAccessFunctions PluginSlotAccess { get; }

        /// <summary>
        /// The functions of every DAW port.
        /// </summary>
        public static IReadOnlyList<DawPortFunctions> CreateForAllPorts(MeterValuesCache dawMeters)
        {
            // ToList runs every constructor now, so all ports' functions exist when this returns,
            // and enumerating the list again creates no new ones.
            return AssignerRegularity.DawPort_Outs.AllRegulars().Select(port => new DawPortFunctions(port, dawMeters)).ToList();
        }

        /// <summary>
        /// Strip ids are the message name, the strip regularity and regular, with 0 as the last
        /// part.
        /// </summary>
        private static FunctionId StripId(DawControlMessage msg, int regular) => new FunctionId(msg.ToString(), AssignerRegularity.DawPort_Strips, regular, 0);

        /// <summary>
        /// Port ids take any name, so the AltWindow function can differ in name from its message,
        /// WsAlt.
        /// </summary>
        private static FunctionId PortId(string name, int port) => new FunctionId(name, AssignerRegularity.DawPort_Outs, port, 0);

        /// <summary>
        /// The only legend is the message's enum name.
        /// </summary>
        private static string[] Legends(DawControlMessage msg) => new[] { msg.ToString() };
    }
}
