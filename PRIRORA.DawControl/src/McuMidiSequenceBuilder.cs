/*
 * Turns control events from the console into MidiSequence objects for a DAW that speaks the MCU
 * protocol. The public BuildSendMessageMidiSequence tries three steps in order. First, a single
 * Note On built from the note-on code lookup. Next, the fixed non-note messages: V-Pot, faders,
 * jog wheel, extension control and the SysEx query and version replies. Last, compound switch
 * actions, built by calling the public method recursively for each press and release. The DAW type
 * fixed at construction decides which compound actions exist, whether a fader move expects a
 * tally, and how fader positions are encoded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// This class is used to build MIDI sequences to send to the DAW based on control events
    /// received from the console.  It takes the control messages and turns them into
    /// sequences of MIDI messages that are being sent to the DAW.
    /// </summary>
    public class McuMidiSequenceBuilder
    {
        /// <summary>
        /// Supplies the port index, master flag and DAW type that go into every SysEx reply built
        /// here.
        /// </summary>
        private readonly McuProtocolHandler m_handler;
        /// <summary>
        /// Maps a control message plus channel to a Note On code, returning int.MaxValue when the
        /// pair has no Note On mapping.
        /// </summary>
        private readonly McuNoteOnMidiCodeLookup m_midiCodeLookup;
        /// <summary>
        /// Decides which compound actions are built, whether fader moves expect a tally, and the
        /// flag passed to the fader MSB/LSB split.
        /// </summary>
        private readonly DawType m_dawType;
        /// <summary>
        /// Converts a fader level in dB to a DAW fader position and reports the normalised value
        /// alongside it.
        /// </summary>
        private readonly DawFaderGainLaw m_dawFaderGainLaw;

        /// <summary>
        /// Arguments are stored without checks, so a null collaborator only fails when a path that
        /// uses it runs.
        /// </summary>
        public McuMidiSequenceBuilder (McuProtocolHandler mcuProtocolHandler, McuNoteOnMidiCodeLookup midiCodeLookup,
                                       DawType dawType, DawFaderGainLaw dawFaderGainLaw)
        {
            m_dawType = dawType;
            m_dawFaderGainLaw = dawFaderGainLaw;
            m_handler = mcuProtocolHandler;
            m_midiCodeLookup = midiCodeLookup;
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource ("McuMidiSequenceBuilder", SourceLevels.Error);

        /// <summary>
        /// Overload used by the compound builders, which discard both the tally flag and the tally
        /// value of each step.
        /// </summary>
        private MidiSequence BuildSendMessageMidiSequence (int channel, DawControlMessage msg, DawControlValue value)
        {
            bool? unused;
            DawControlValue valueForTally;
            return BuildSendMessageMidiSequence (channel, msg, value, out unused, out valueForTally);
        }

        /// <summary>
        /// Build sequence of MIDI messages to send to the DAW
        /// </summary>
        /// <param name="channel">Midi channel to send message on</param>
        /// <param name="msg">Message to send</param>
        /// <param name="value">Value associated with message</param>
        /// <param name="tallyExpected">
        /// Holder for bool? to return whether or not we expect we should get a tally event
        /// because of this message.
        /// </param>
        /// <param name="valueForTally">
        /// Holder for DawControlValue to give information needed to form tally message.
        /// </param>
        public MidiSequence BuildSendMessageMidiSequence (int channel, DawControlMessage msg, DawControlValue value,
                                                          out bool? tallyExpected, out DawControlValue valueForTally)
        {
            s_trace.TraceEvent (TraceEventType.Information, default (int),
                                "BuildSendMessageMidiSequence Called with {0} {1}", msg, value);
            // Every branch except Fader and MasterFader leaves this null; those two replace it
            // with the normalised value actually encoded.
            valueForTally = null;
            // The Note On path always wins, so a message that has a lookup code for this channel
            // never reaches the switch below or the compound builder.
            var retVal = BuildNoteOnMessageMidiSequence (channel, msg, value, out tallyExpected);
            if (retVal == null)
            {
                // The lookup sets tallyExpected even when no message was built, for example when
                // the value is neither a switch nor a bool, so it is cleared before falling back.
                tallyExpected = null;

                // Could not build NOTE_ON MIDI sequence; check for other message types.
                switch (msg)
                {
                    case DawControlMessage.ChVPot:
                        // V-Pot turns always expect a tally back from the DAW.
                        tallyExpected = true;
                        retVal = new MidiSequence (MakeVPotMidiMessage (channel, value));
                        break;
                    case DawControlMessage.Fader:
                    case DawControlMessage.MasterFader:
                        DawControlValue cv;
                        // Fader moves expect a tally for every DAW type except Nuendo and
                        // ProTools2020.
                        tallyExpected = m_dawType != DawType.Nuendo && m_dawType != DawType.ProTools2020;
                        // The master fader is always sent on channel 8, whatever channel the
                        // caller passed.
                        if (msg == DawControlMessage.MasterFader)
                            channel = 8;
                        // cv receives the normalised value from the gain law, or the original
                        // value when the input was not a DoubleDawControlValue.
                        retVal = new MidiSequence (GetFaderPositionMidiMessage (channel, value, out cv));
                        valueForTally = cv;
                        break;
                    // Jog wheel and extension control leave tallyExpected null, so neither reports
                    // a tally expectation.
                    case DawControlMessage.JogWheel:
                        retVal = new MidiSequence (MakeJogWheelMidiMessage (value));
                        break;
                    case DawControlMessage.McuExtControl:
                        retVal = new MidiSequence (MakeExtControllerMidiMessage (value));
                        break;
                    case DawControlMessage.ConnectionQuery:
                        // Make response to host including PRIRORA Serial Number and challenge data
                        retVal = new MidiSequence (new McuDawSysExMessage (GetConnectionQueryBytes (),
                            1, m_handler.IsMaster, m_handler.DawType));
                        break;
                    // Query acknowledgements carry only the serial number, with code 3 for success
                    // and code 4 for error.
                    case DawControlMessage.QueryResponseOk:
                        retVal = new MidiSequence (new McuDawSysExMessage (McuSysExUtils.GetSerialNumber (m_handler.PortIndex).ToArray (),
                            3, m_handler.IsMaster, m_handler.DawType));
                        break;
                    case DawControlMessage.QueryResponseError:
                        retVal = new MidiSequence (new McuDawSysExMessage (McuSysExUtils.GetSerialNumber (m_handler.PortIndex).ToArray (),
                            4, m_handler.IsMaster, m_handler.DawType));
                        break;
                    case DawControlMessage.FirmwareVersionReply:
                        // The firmware version bytes go out with SysEx code 20.
                        retVal = new MidiSequence(new McuDawSysExMessage (McuSysExUtils.VersionByteList.ToArray (), 
                             20, m_handler.IsMaster, m_handler.DawType));
                        break;

                    // Did not find match among non-NOTE_ON messages either; try switch compound messages
                    default:
                        break;
                }
            }
            // The compound attempt runs only when nothing was built above, and it overwrites
            // tallyExpected with false, or with null when it also finds nothing.
            if (retVal == null)
                retVal = BuildSwitchCompoundMidiSequence (channel, msg, value, out tallyExpected);

            // A null return means the message is unsupported for this DAW type; callers receive
            // null and must handle it.
            if (retVal == null)
                s_trace.TraceEvent (TraceEventType.Error, default (int),
                                    $"Error: unsupported MCU message (ch={channel:x} msg=\"{msg}\" value={value}) for DAW type {m_dawType}");
            return retVal;
        }

        /// <summary>
        /// Returns null when the lookup yields int.MaxValue or the value type cannot be turned into
        /// a Note On. In both cases tallyExpected keeps whatever the lookup reported.
        /// </summary>
        private MidiSequence BuildNoteOnMessageMidiSequence (int channel, DawControlMessage msg, DawControlValue value,
                                                             out bool? tallyExpected)
        {
            // First try to find NOTE_ON message type
            MidiSequence retVal = null;
            int noteOnMidiCode = m_midiCodeLookup.GetMidiNoteOnValueFromControlMessageAndChannel (msg, channel, out tallyExpected);
            // int.MaxValue is the lookup's signal that no Note On exists for this message and
            // channel.
            if (noteOnMidiCode != int.MaxValue)
            {
                var dtmMessage = GetNoteOnMidiMessage (noteOnMidiCode, value);
                if (dtmMessage != null)
                    retVal = new MidiSequence (dtmMessage);
            }
            return retVal;
        }

        /// <summary>
        /// Expands one console action into chains of other messages, most as modifier press, target
        /// press, target release, modifier release. The chain is built only on press. A release
        /// yields an empty sequence, so the release is consumed without sending anything. A message
        /// not handled for the current DAW type leaves null, which sends the caller on to its error
        /// trace. Modifier keys always go on channel 0.
        /// </summary>
        private MidiSequence BuildSwitchCompoundMidiSequence (int channel, DawControlMessage msg, DawControlValue value,
                                                              out bool? tallyExpected)
        {
            // Only a SwitchDawControlValue equal to Press counts as pressed; any other value type,
            // including a true BoolDawControlValue, takes the empty-sequence branch.
            var boolValue = value is SwitchDawControlValue sv && sv.Value == SwitchDawControlValue.SwitchAction.Press;
            MidiSequence retVal = null;
            switch (msg)
            {
                case DawControlMessage.ClearSolos:
                    // CubaseMcu only: Option held while Solo is tapped on the given channel.
                    if (m_dawType == DawType.CubaseMcu)
                        retVal = boolValue
                            ? new MidiSequence (
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.Solo, SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.Solo, SwitchDawControlValue.Release),
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
                            : new MidiSequence ();
                    break;
                case DawControlMessage.ClearMutes:
                    // CubaseMcu only: the same Option-wrapped pattern, tapping Cut.
                    if (m_dawType == DawType.CubaseMcu)
                        retVal = boolValue
                            ? new MidiSequence (
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.Cut, SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.Cut, SwitchDawControlValue.Release),
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
                            : new MidiSequence ();
                    break;
                case DawControlMessage.RecRdyAll:
                    // CubaseMcu only: Option held around a RecReady tap.
                    if (m_dawType == DawType.CubaseMcu)
                        retVal = boolValue
                            ? new MidiSequence (
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.RecReady, SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.RecReady, SwitchDawControlValue.Release),
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
                            : new MidiSequence ();
                    break;
                case DawControlMessage.FaderToZero:
                    // Built for every DAW type: Shift held around a Select tap on the given
                    // channel.
                    retVal = boolValue
                        ? new MidiSequence (
                            BuildSendMessageMidiSequence (0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence (channel, DawControlMessage.Select, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence (channel, DawControlMessage.Select, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence (0, DawControlMessage.EdShift, SwitchDawControlValue.Release))
                        : new MidiSequence ();
                    break;
                case DawControlMessage.ClearAllMeterOverloads:
                    // All DAW types except Nuendo: Ctrl held around a NameVal tap, both on channel
                    // 0.
                    if (m_dawType != DawType.Nuendo)
                        retVal = boolValue
                            ? new MidiSequence (
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (0, DawControlMessage.NameVal, SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (0, DawControlMessage.NameVal, SwitchDawControlValue.Release),
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release))
                            : new MidiSequence ();
                    break;
                case DawControlMessage.Swap:
                    // Built for every DAW type: Shift held around a CsFlip tap on the given
                    // channel.
                    retVal = boolValue
                        ? new MidiSequence (
                            BuildSendMessageMidiSequence (0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence (channel, DawControlMessage.CsFlip, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence (channel, DawControlMessage.CsFlip, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence (0, DawControlMessage.EdShift, SwitchDawControlValue.Release))
                        : new MidiSequence ();
                    break;
                case DawControlMessage.BanksChanLeft:
                    // Nuendo only: Shift held around a BanksBankLeft tap, with a 10 delay message
                    // after the Shift press and another before the Shift release.
                    if (m_dawType == DawType.Nuendo)
                        retVal = boolValue
                            ? new MidiSequence (
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
                                new MidiSequence (new PriroraMidiTxDelayMessage (10)),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Release),
                                new MidiSequence (new PriroraMidiTxDelayMessage (10)),
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdShift, SwitchDawControlValue.Release))
                            : new MidiSequence ();
                    break;
                case DawControlMessage.BanksChanRight:
                    // Nuendo only: the same delayed Shift pattern around a BanksBankRight tap.
                    if (m_dawType == DawType.Nuendo)
                        retVal = boolValue
                            ? new MidiSequence (
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
                                new MidiSequence (new PriroraMidiTxDelayMessage (10)),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Release),
                                new MidiSequence (new PriroraMidiTxDelayMessage (10)),
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdShift, SwitchDawControlValue.Release))
                            : new MidiSequence ();
                    break;
                case DawControlMessage.BanksBankLeftX2:
                    // Bank left or right taps repeated two, three or four times; for CubaseMcu the
                    // helper returns null, so these are unsupported there.
                    retVal = BuildChannelBankPressReleaseMidiSequence (boolValue, true, 2);
                    break;
                case DawControlMessage.BanksBankLeftX3:
                    retVal = BuildChannelBankPressReleaseMidiSequence (boolValue, true, 3);
                    break;
                case DawControlMessage.BanksBankLeftX4:
                    retVal = BuildChannelBankPressReleaseMidiSequence (boolValue, true, 4);
                    break;
                case DawControlMessage.BanksBankRightX2:
                    retVal = BuildChannelBankPressReleaseMidiSequence (boolValue, false, 2);
                    break;
                case DawControlMessage.BanksBankRightX3:
                    retVal = BuildChannelBankPressReleaseMidiSequence (boolValue, false, 3);
                    break;
                case DawControlMessage.BanksBankRightX4:
                    retVal = BuildChannelBankPressReleaseMidiSequence (boolValue, false, 4);
                    break;
                case DawControlMessage.PreviousDevice:
                    // WorldPremierPyramix only: Option held around a BanksBankLeft tap.
                    if (m_dawType == DawType.WorldPremierPyramix)
                    {
                        // On macOS a 10 delay sits between every step. On other platforms null is
                        // passed in those positions instead.
                        MidiSequence delaySequence = ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOs
                            ? new MidiSequence (new PriroraMidiTxDelayMessage (10))
                            : null;
                        retVal = boolValue
                            ? new MidiSequence (
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                                delaySequence,
                                BuildSendMessageMidiSequence (channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Press),
                                delaySequence,
                                BuildSendMessageMidiSequence (channel, DawControlMessage.BanksBankLeft, SwitchDawControlValue.Release),
                                delaySequence,
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
                            : new MidiSequence ();
                    }
                    break;
                case DawControlMessage.NextDevice:
                    // WorldPremierPyramix only: Option held around a BanksBankRight tap, with the
                    // same macOS-only delays.
                    if (m_dawType == DawType.WorldPremierPyramix)
                    {
                        MidiSequence delaySequence = ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOs
                            ? new MidiSequence (new PriroraMidiTxDelayMessage (10))
                            : null;
                        retVal = boolValue
                            ? new MidiSequence (
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                                delaySequence,
                                BuildSendMessageMidiSequence (channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Press),
                                delaySequence,
                                BuildSendMessageMidiSequence (channel, DawControlMessage.BanksBankRight, SwitchDawControlValue.Release),
                                delaySequence,
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption, SwitchDawControlValue.Release))
                            : new MidiSequence ();
                    }
                    break;
                case DawControlMessage.DisarmAllTracks:
                    // CubaseMcu only: builds the same Option plus RecReady chain as RecRdyAll.
                    if (m_dawType == DawType.CubaseMcu)
                    {
                        retVal = boolValue
                            ? new MidiSequence (
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption,
                                    SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.RecReady,
                                    SwitchDawControlValue.Press),
                                BuildSendMessageMidiSequence (channel, DawControlMessage.RecReady,
                                    SwitchDawControlValue.Release),
                                BuildSendMessageMidiSequence (0, DawControlMessage.EdOption,
                                    SwitchDawControlValue.Release))
                            : new MidiSequence ();

                    }
                    break;
                case DawControlMessage.DoublePressAmRead:
                    // Sends two AmRead press/release taps, for CubaseMcu and WorldPremierPyramix
                    // only.
                    if (m_dawType == DawType.CubaseMcu || m_dawType == DawType.WorldPremierPyramix)
                        {
                        MidiSequence mac_delay;
                        MidiSequence delaySequence;
                        // Pyramix gets a 10 delay between every step: press, 10, release, 10,
                        // press, 10, release. Cubase gets no delay inside a tap and 50 between the
                        // taps: press, release, 50, press, release.
                        if (m_dawType == DawType.WorldPremierPyramix)
                        {
                            mac_delay = new MidiSequence (new PriroraMidiTxDelayMessage (10));
                            delaySequence = mac_delay;
                        }
                        else
                        {
                            mac_delay = null;
                            delaySequence = new MidiSequence (new PriroraMidiTxDelayMessage (50));
                        }

                        retVal = boolValue
                            ? new MidiSequence (
                                BuildSendMessageMidiSequence (channel, DawControlMessage.AmRead,
                                    SwitchDawControlValue.Press),
                                mac_delay,
                                BuildSendMessageMidiSequence (channel, DawControlMessage.AmRead,
                                    SwitchDawControlValue.Release),
                                delaySequence,
                                BuildSendMessageMidiSequence (channel, DawControlMessage.AmRead,
                                    SwitchDawControlValue.Press),
                                mac_delay,
                                BuildSendMessageMidiSequence (channel, DawControlMessage.AmRead,
                                    SwitchDawControlValue.Release))
                            : new MidiSequence ();

                    }
                    break;
                case DawControlMessage.BanksPortLeft:
                case DawControlMessage.BanksPortRight:
                    // For port left and right, data is sent via 8 pairs of PRESS and RELEASE messages
                    var msgDirectionOrder = msg == DawControlMessage.BanksPortRight
                        ? DawControlMessage.BanksChanRight
                        : DawControlMessage.BanksChanLeft;

                    // Each step is built by the recursive call. BanksChanLeft and BanksChanRight
                    // resolve first through the Note On lookup and then, for Nuendo, through their
                    // own compound Shift chain above.
                    var msgSScreenNameCycle =
                        new MidiSequence (
                            BuildSendMessageMidiSequence (channel, msgDirectionOrder, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence (channel, msgDirectionOrder, SwitchDawControlValue.Release));
                    retVal = boolValue
                        ? new MidiSequence (Enumerable.Repeat (msgSScreenNameCycle, 8).ToArray ())
                        : new MidiSequence ();
                    break;
                case DawControlMessage.LpPrev:
                case DawControlMessage.LpNext:
                    // Prev uses a TcRw tap and Next a TcFw tap on the given channel.
                    var msgRwFwPressRelease = msg == DawControlMessage.LpPrev
                        ? new MidiSequence (
                                          BuildSendMessageMidiSequence (channel, DawControlMessage.TcRw,
                                                                        SwitchDawControlValue.Press),
                                          BuildSendMessageMidiSequence (channel, DawControlMessage.TcRw,
                                                                        SwitchDawControlValue.Release))
                        : new MidiSequence (
                                            BuildSendMessageMidiSequence (channel, DawControlMessage.TcFw,
                                                                          SwitchDawControlValue.Press),
                                            BuildSendMessageMidiSequence (channel, DawControlMessage.TcFw,
                                                                          SwitchDawControlValue.Release));

                    // The rewind or forward tap is wrapped between two Marker taps on channel 0:
                    // Marker tap, TcRw or TcFw tap, Marker tap.
                    retVal = boolValue
                        ? new MidiSequence (BuildSendMessageMidiSequence (0, DawControlMessage.Marker,
                                                                          SwitchDawControlValue.Press),
                                            BuildSendMessageMidiSequence (0, DawControlMessage.Marker,
                                                                          SwitchDawControlValue.Release),
                                            msgRwFwPressRelease,
                                            BuildSendMessageMidiSequence (0, DawControlMessage.Marker,
                                                                          SwitchDawControlValue.Press),
                                            BuildSendMessageMidiSequence (0, DawControlMessage.Marker,
                                                                          SwitchDawControlValue.Release))
                        : new MidiSequence ();

                    break;
            }
            // Every built compound sequence, including an empty one for a release, reports no
            // tally; a null result reports no expectation at all.
            tallyExpected = (retVal != null) ? false : default (bool?);
            return retVal;
        }

        /// <summary>
        /// Concatenates the serial number bytes for this handler's port with the challenge bytes,
        /// serial first.
        /// </summary>
        private byte[] GetConnectionQueryBytes ()
        {
            List<byte> retVal = McuSysExUtils.GetSerialNumber (m_handler.PortIndex);
            List<byte> challengeBytes = McuSysExUtils.GetChallengeBytes ();
            retVal.AddRange (challengeBytes);
            return retVal.ToArray ();
        }

        /// <summary>
        /// Always produces a Note On on MIDI channel 0. A switch value whose enum value is 0 gives
        /// velocity 127, and any other switch value gives 0. A bool gives 127 for true and 0 for
        /// false. Any other value type is traced as an error and returns null.
        /// </summary>
        private static MidiMessage GetNoteOnMidiMessage (int noteOnMidiCode, DawControlValue value)
        {
            s_trace.TraceEvent (TraceEventType.Information, default (int), "GetNoteOnMidiMessage called with message {0:x} val {1:x}", noteOnMidiCode, value);
            var switchValue = value as SwitchDawControlValue;
            if (switchValue != null)
                return new NoteOnMessage (0, noteOnMidiCode, switchValue.Value == 0 ? 127 : 0);

            var boolValue = value as BoolDawControlValue;
            if (boolValue != null)
                return new NoteOnMessage (0, noteOnMidiCode, (boolValue.Value ? 127 : 0));

            s_trace.TraceEvent (TraceEventType.Error, default (int),
                                $"GetNoteOnMidiMessage bad DawControlValue type {value.GetType ()}");
            return null;
        }

        /// <summary>
        /// Returns null for CubaseMcu. Otherwise, on press, returns one BanksBankLeft or
        /// BanksBankRight tap on channel 0 repeated numRepeats times. For example, numRepeats 3
        /// gives press, release, press, release, press, release. On release it returns an empty
        /// sequence.
        /// </summary>
        private MidiSequence BuildChannelBankPressReleaseMidiSequence (bool isPress, bool isBankLeft, int numRepeats)
        {
            if (m_dawType == DawType.CubaseMcu)
                return null;

            if (isPress)
            {
                var msg = isBankLeft ? DawControlMessage.BanksBankLeft : DawControlMessage.BanksBankRight;

                var msgSScreenNameCycle =
                    new MidiSequence (BuildSendMessageMidiSequence (0, msg, SwitchDawControlValue.Press),
                        BuildSendMessageMidiSequence (0, msg, SwitchDawControlValue.Release));
                return new MidiSequence (Enumerable.Repeat (msgSScreenNameCycle, numRepeats).ToArray ());
            }

            return new MidiSequence ();
        }

        /// <summary>
        /// Only a DoubleDawControlValue in dB is accepted. The gain law turns it into a DAW fader
        /// position and a normalised value, and the normalised value is handed back for the tally.
        /// The position is then split into 7-bit MSB and LSB parts and sent as a pitch wheel on the
        /// given channel. Any other value type is traced as an error, echoed back unchanged and
        /// returns null.
        /// </summary>
        private MidiMessage GetFaderPositionMidiMessage (int channel, DawControlValue value,
                                                         out DawControlValue valueInMessage)
        {
            s_trace.TraceEvent (TraceEventType.Information, default (int), "GetFaderPositionMidiMessage called: chan {0:x} val {1}", channel, value);
            var doubleValue = value as DoubleDawControlValue;
            if (doubleValue != null)
            {
                int dawFaderPosition = m_dawFaderGainLaw.DbToDawFaderPos (doubleValue.Value, out double normalisedValue);
                valueInMessage = new DoubleDawControlValue (normalisedValue);
                // The final flag is true only for ProTools2020 and WorldPremierPyramix2020,
                // changing how the helper splits the position.
                HuiMidiSequenceBuilder.TenBitValueToSevenBitMsbLsb (dawFaderPosition, out int msb,
                                                                    out int lsb, m_dawType == DawType.ProTools2020 ||
                                                                                 m_dawType == DawType.WorldPremierPyramix2020);
                s_trace.TraceEvent (TraceEventType.Verbose,
                                    "GetFaderPositionMidiMessage building PitchWheel MidiSequence with position value {0}, msb 0x{1:x}, lsb 0x{2:x}",
                                    dawFaderPosition, msb, lsb);
                return new PitchWheelMessage (channel, lsb, msb);
            }

            s_trace.TraceEvent (TraceEventType.Error, default (int),
                                $"GetFaderPositionMidiMessage bad DawControlValue type {value.GetType ()}");
            valueInMessage = value;
            return null;
        }

        /// <summary>
        /// Sends a control change on MIDI channel 0 whose controller number is the strip channel
        /// ORed with 0x10, so channel 3 uses controller 0x13. Only IntDawControlValue deltas are
        /// accepted; anything else returns null.
        /// </summary>
        private static MidiMessage MakeVPotMidiMessage (int channel, DawControlValue value)
        {
            s_trace.TraceEvent (TraceEventType.Information, default (int), "MakeVPotMidiMessage called: chan {0:x} val {1}", channel, value);
            var intValue = value as IntDawControlValue;
            if (intValue != null)
                return new ControlChangeMessage (0, (byte) (channel | 0x10),
                    ControllerMessageValueFromIntDawControlValue (intValue));

            s_trace.TraceEvent (TraceEventType.Error, default (int),
                                $"MakeVPotMidiMessage bad DawControlValue type {value.GetType ()}");
            return null;
        }

        /// <summary>
        /// Sends the jog delta on controller 0x3C, MIDI channel 0, using the same signed encoding
        /// as the V-Pot.
        /// </summary>
        private static MidiMessage MakeJogWheelMidiMessage (DawControlValue value)
        {
            s_trace.TraceEvent (TraceEventType.Information, default (int), "MakeJogWheelMidiMessage called: val {0}", value);
            var intValue = value as IntDawControlValue;
            if (intValue != null)
                return new ControlChangeMessage (0, 0x3C, ControllerMessageValueFromIntDawControlValue (intValue));

            s_trace.TraceEvent (TraceEventType.Error, default (int),
                                $"MakeJogWheelMidiMessage bad DawControlValue type {value.GetType ()}");
            return null;
        }

        /// <summary>
        /// Sends controller 0x2e on MIDI channel 0 with value 127 for a positive int and 0 for zero
        /// or negative; other value types return null.
        /// </summary>
        private MidiMessage MakeExtControllerMidiMessage (DawControlValue value)
        {
            s_trace.TraceEvent (TraceEventType.Error, default (int),
                                "MakeExtControllerMidiMessage: this is not yet fully implemented.");
            var intValue = value as IntDawControlValue;
            if (intValue != null)
                return new ControlChangeMessage (0, 0x2e, (byte) (intValue.Value > 0 ? 127 : 0));

            s_trace.TraceEvent (TraceEventType.Error, default (int),
                                $"MakeExtControllerMidiMessage bad DawControlValue type {value.GetType ()}");
            return null;
        }

        /// <summary>
        /// Convert a DawControl int value to a control change value
        /// bit 6 is the sign bit, and 0 to 63 is the amount of movement.
        /// </summary>
        /// <param name="deltaValue">Incremental slider value</param>
        /// <returns>Control change encoded value</returns>
        private static int ControllerMessageValueFromIntDawControlValue (IntDawControlValue deltaValue)
        {
            // Bit 6 (64) marks a negative delta. The magnitude is the absolute value divided by 4
            // with integer division, capped at 63. For example, -10 gives 64 | 2 = 66, 300 gives
            // 75 capped to 63, and -1 to -3 give 64, a sign with no movement. Math.Abs throws
            // OverflowException for int.MinValue.
            byte signedByMask = (byte) (deltaValue.Value < 0 ? 64 : 0);
            int n = Math.Min (Math.Abs (deltaValue.Value) / 4, 63);
            return signedByMask | n;
        }
    }
}
