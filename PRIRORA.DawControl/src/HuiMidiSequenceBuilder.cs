using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.MidiUtilsLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    public class HuiMidiSequenceBuilder
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("HuiMidiSequenceBuilder");
        static MidiSequence s_activeSenseMidiSequence = null;
        static readonly DawFaderGainLaw s_huiFaderGainLaw = new DawFaderGainLaw(NetworkTypes.DawType.ProTools, false);
        

        // current marker number in counter
        int m_currentMarker;

        public HuiMidiSequenceBuilder()
        {
            m_currentMarker = 1; // first
        }

        /// <summary>
        /// From DAW to controller -- build compound midi sequence for the provided DC message
        /// </summary>
        /// <param name="channel">Hui channel</param>
        /// <param name="msg">DC message type</param>
        /// <param name="value">DC message value</param>
        /// <returns></returns>
        public MidiSequence BuildSendMessageMidiSequence(int channel, DawControlMessage msg, DawControlValue value)
        {
            bool? tallyExpected;
            return BuildSendMessageMidiSequence(channel, msg, value, out tallyExpected);
        }

        /// <summary>
        /// From DAW to controller -- build compound midi sequence for the provided DC message, indicating whether it needs a tally response.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="msg"></param>
        /// <param name="value"></param>
        /// <param name="tallyExpected"></param>
        /// <returns></returns>
        public MidiSequence BuildSendMessageMidiSequence(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected)
        {
            MidiSequence midiSeq = null; ;
            tallyExpected = null; // default: cannot verify the controller tally change after change has been sent/completed

            switch (msg)
            {
                case DawControlMessage.ActiveSensing:
                    midiSeq = MakeActiveSenseMsg();
                    break;

                case DawControlMessage.Solo:
                case DawControlMessage.Cut:
                case DawControlMessage.RecReady:
                case DawControlMessage.Insert:
                case DawControlMessage.ChVSel:
                case DawControlMessage.AutoSw:
                case DawControlMessage.Select:
                    midiSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected) + (0x0100 * channel), value);
                    break;

                case DawControlMessage.Fader:
                {
                    DoubleDawControlValue doubleVal = value as DoubleDawControlValue;

                    if (doubleVal != null)
                    {
                        // value takes in a value in dB, and needs to be converted to the 10bit Pro Tools value used for HUI
                        int faderPos = s_huiFaderGainLaw.DbToDawFaderPos(doubleVal.Value);

                        s_trace.TraceEvent(TraceEventType.Verbose, "GetFaderPositionMidiMessage building MidiSequence with position value {0}", faderPos);

                        int midiMsbPos, midiLsbPos;
                        TenBitValueToSevenBitMsbLsb(faderPos, out midiMsbPos, out midiLsbPos);

                        midiSeq = new MidiSequence
                            (
                                MakeCcMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(DawControlMessage.FaderMsb, out tallyExpected), new IntDawControlValue(midiMsbPos), channel),
                                MakeCcMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(DawControlMessage.FaderLsb, out tallyExpected), new IntDawControlValue(midiLsbPos), channel)
                            );      
                    }
                }
                    break;

                case DawControlMessage.Touched:
                    midiSeq = MakeTouchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value, channel);
                    break;

                case DawControlMessage.ChVPot:
                    tallyExpected = true;
                    midiSeq = MakeKnobMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value, channel);
                    break;

                // tc shared
                case DawControlMessage.TcRw:
                case DawControlMessage.TcFw:
                case DawControlMessage.TcStop:
                case DawControlMessage.TcPlay:
                case DawControlMessage.TcRec:
                case DawControlMessage.TcNudgeRight:
                case DawControlMessage.TcNudgeLeft:
                case DawControlMessage.FootPlay:
                case DawControlMessage.FootRec:
                    midiSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
                    break;

                case DawControlMessage.JogWheel:
                    midiSeq = MakeKnobMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value, 0);
                    break;

                // other tc
                case DawControlMessage.TcScrub:
                case DawControlMessage.TcShuttle:
                case DawControlMessage.CursorMode:
                case DawControlMessage.CursorUp:
                case DawControlMessage.CursorDown:
                case DawControlMessage.CursorLeft:
                case DawControlMessage.CursorRight:
                    midiSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
                    break;

                // keypad
                case DawControlMessage.KpEnter:
                case DawControlMessage.KpClr:
                case DawControlMessage.KpEquals:
                case DawControlMessage.KpSlash:
                case DawControlMessage.KpAsterisk:
                case DawControlMessage.KpMinus:
                case DawControlMessage.KpPlus:
                case DawControlMessage.KpPoint:
                case DawControlMessage.Kp0:
                case DawControlMessage.Kp1:
                case DawControlMessage.Kp2:
                case DawControlMessage.Kp3:
                case DawControlMessage.Kp4:
                case DawControlMessage.Kp5:
                case DawControlMessage.Kp6:
                case DawControlMessage.Kp7:
                case DawControlMessage.Kp8:
                case DawControlMessage.Kp9:
                    midiSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
                    break;

                case DawControlMessage.TcAud:
                case DawControlMessage.TcPre:
                case DawControlMessage.TcIn:
                case DawControlMessage.TcOut:
                case DawControlMessage.TcPost:
                case DawControlMessage.TcRtz:
                case DawControlMessage.TcEnd:
                case DawControlMessage.TcLoop:
                case DawControlMessage.TcPunch:
                case DawControlMessage.TcOnLine:
                    midiSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
                    break;
                    
                case DawControlMessage.WsEdit:
                case DawControlMessage.WsMix:
                case DawControlMessage.WsMem:
                case DawControlMessage.WsTrans:
                case DawControlMessage.WsStatus:
                case DawControlMessage.WsAlt:
                    midiSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
                    break;

                case DawControlMessage.BanksBankLeft:
                case DawControlMessage.BanksBankRight:
                case DawControlMessage.BanksChanLeft:
                case DawControlMessage.BanksChanRight:
                case DawControlMessage.F1:
                case DawControlMessage.F2:
                case DawControlMessage.F3:
                case DawControlMessage.F4:
                case DawControlMessage.F5:
                case DawControlMessage.F6:
                case DawControlMessage.F7:
                case DawControlMessage.F8:
                    // channel strip
                case DawControlMessage.CsRdyAll:
                case DawControlMessage.CsSuspend:
                case DawControlMessage.CsDefault:
                case DawControlMessage.CsBypass:
                case DawControlMessage.CsMute:
                case DawControlMessage.CsAssign:
                case DawControlMessage.CsOutput:
                case DawControlMessage.CsInput:
                case DawControlMessage.CsPan:
                case DawControlMessage.CsSendA:
                case DawControlMessage.CsSendB:
                case DawControlMessage.CsSendC:
                case DawControlMessage.CsSendD:
                case DawControlMessage.CsSendE:
                    // plug-ins
                case DawControlMessage.PluginInsertParam:
                case DawControlMessage.PluginSel1:
                case DawControlMessage.PluginSel2:
                case DawControlMessage.PluginSel3:
                case DawControlMessage.PluginSel4:
                case DawControlMessage.PluginCompare:
                case DawControlMessage.PluginBypass:
                case DawControlMessage.PluginAssign:
                    // edits
                case DawControlMessage.EdCtrl:
                case DawControlMessage.EdShift:
                case DawControlMessage.EdMode:
                case DawControlMessage.EdUndo:
                case DawControlMessage.EdAlt:
                case DawControlMessage.EdOption:
                case DawControlMessage.EdTool:
                case DawControlMessage.EdSave:
                case DawControlMessage.EdPaste:
                case DawControlMessage.EdCut:
                case DawControlMessage.EdCapture:
                case DawControlMessage.EdDelete:
                case DawControlMessage.EdCopy:
                case DawControlMessage.EdSeparate:
                    // stripping
                case DawControlMessage.StPhase:
                case DawControlMessage.StMonitor:
                case DawControlMessage.StAuto:
                case DawControlMessage.StSuspend:
                case DawControlMessage.StCreate:
                case DawControlMessage.StGroup:
                // automation
                case DawControlMessage.AmTrim:
                case DawControlMessage.AmLatch:
                case DawControlMessage.AmRead:
                case DawControlMessage.AmOff:
                case DawControlMessage.AmWrite:
                case DawControlMessage.AmTouch:
                // automation editing
                case DawControlMessage.AePlugin:
                case DawControlMessage.AePan:
                case DawControlMessage.AeFader:
                case DawControlMessage.AeSendMute:
                case DawControlMessage.AeSend:
                case DawControlMessage.AeMute:
                // misc csect controls
                case DawControlMessage.CsFlip:
                    midiSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
                    break;

                // plug-in knobs
                case DawControlMessage.PluginVPot1:
                case DawControlMessage.PluginVPot2:
                case DawControlMessage.PluginVPot3:
                case DawControlMessage.PluginVPot4:
                case DawControlMessage.PluginScrollVPot:
                    midiSeq = MakeKnobMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value, channel);
                    break;
                    
                // buttons on Mac OS X version of Avid Controller app
                case DawControlMessage.PluginUnknown1: // ctrl + shift
                case DawControlMessage.PluginUnknown2: // alt
                case DawControlMessage.PluginUnknown3:
                case DawControlMessage.PluginUnknown4: // move
                    midiSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
                    break;
            }

            // more complex ones
            if (midiSeq == null)
            {
                midiSeq = BuildSwitchCompoundMidiSequence(channel, msg, value, out tallyExpected);
            }
            if (midiSeq == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Error: can't build unknown HUI message: {0}", msg.ToDescription());
                tallyExpected = null;
            }

            return midiSeq;
        }

        MidiSequence BuildSwitchCompoundMidiSequence(
                int channel,
                DawControlMessage msg,
                DawControlValue value,
                out bool? tallyExpected)
        {
            MidiSequence midiSeq = null;
            bool buttonDown;

            SwitchDawControlValue sdcv = value as SwitchDawControlValue;
            buttonDown = (sdcv != null && sdcv.Value == SwitchDawControlValue.SwitchAction.Press);

            switch (msg)
            {
                case DawControlMessage.ToStart:
                    if (buttonDown)
                    {
                        midiSeq = new MidiSequence(
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
                            new MidiSequence(new PriroraMidiTxDelayMessage(20)), // NOTE: bodge -- give time for "ctrl" to get through
                            BuildSendMessageMidiSequence(channel, DawControlMessage.TcRtz, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.TcRtz, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release)
                            );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.ToEnd:
                    if (buttonDown)
                    {
                        midiSeq = new MidiSequence(
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
                            new MidiSequence(new PriroraMidiTxDelayMessage(20)), // NOTE: bodge -- give time for "ctrl" to get through
                            BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release)
                            );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.Fill:
                    if (buttonDown)
                    {
                        // send ctrl + shift + end
                        midiSeq = new MidiSequence(
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
                            new MidiSequence(new PriroraMidiTxDelayMessage(20)), // NOTE: bodge -- give time for "ctrl" & "shift" to get through
                            BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdShift, SwitchDawControlValue.Release)
                        );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.BanksPortLeft:
                    // banks bodge -- regular bank change messages have a hassle sometimes
                    if (buttonDown)
                    {
                        // initiate the 8-step channels backwards
                        midiSeq = new MidiSequence(
                            Enumerable.Repeat(
                                new MidiSequence(
                                    BuildSendMessageMidiSequence(channel, DawControlMessage.BanksChanLeft, SwitchDawControlValue.Press),
                                    BuildSendMessageMidiSequence(channel, DawControlMessage.BanksChanLeft, SwitchDawControlValue.Release)
                                ), 8
                            ).ToArray()
                        );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.BanksPortRight:
                    // banks bodge -- regular bank change messages have a hassle sometimes
                    if (buttonDown)
                    {
                        // initiate the 8-step channels forwards
                        midiSeq = new MidiSequence(
                            Enumerable.Repeat(
                                new MidiSequence(
                                    BuildSendMessageMidiSequence(channel, DawControlMessage.BanksChanRight, SwitchDawControlValue.Press),
                                    BuildSendMessageMidiSequence(channel, DawControlMessage.BanksChanRight, SwitchDawControlValue.Release)
                                ), 8
                            ).ToArray()
                        );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.FaderToZero:
                    if (buttonDown)
                    {
                        // send ctrl + alt + option + "z"
                        midiSeq = new MidiSequence(
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.CsDefault, SwitchDawControlValue.Release)
                       );    
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.ClearSolos:
                    if (buttonDown)
                    {
                        // send option + "/"
                        midiSeq = new MidiSequence(
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            new MidiSequence(new PriroraMidiTxDelayMessage(20)),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Solo, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Solo, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Release)
                        );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.ClearMutes:
                    if (buttonDown)
                    {
                        // option + "."
                        midiSeq = new MidiSequence(
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            new MidiSequence(new PriroraMidiTxDelayMessage(20)),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Cut, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Cut, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Release)
                        );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.RecRdyAll:
                    if (buttonDown)
                    {
                        // option + z
                        midiSeq = new MidiSequence(
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            new MidiSequence(new PriroraMidiTxDelayMessage(20)),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Release)
                        );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.SelectAll:
                    if (buttonDown)
                    {
                        // send option + x
                        midiSeq = new MidiSequence(
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            new MidiSequence(new PriroraMidiTxDelayMessage(20)),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Release)
                        );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.AllFaderToZero:
                    if (buttonDown)
                    {
                        // send option + ctrl + alt + "z"
                        midiSeq = new MidiSequence(
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            new MidiSequence(new PriroraMidiTxDelayMessage(20)),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.CsDefault, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Release)
                        );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.SelFadersToZero:
                    if (buttonDown)
                    {
                        // send option + shift + alt + "z"
                        midiSeq = new MidiSequence(
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
                            new MidiSequence(new PriroraMidiTxDelayMessage(20)),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.CsDefault, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdShift, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.EdOption, SwitchDawControlValue.Release)
                        );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                case DawControlMessage.VSelectSetDefault:
                    if (buttonDown)
                    {
                        // send alt + v-select
                        midiSeq = new MidiSequence(
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.ChVSel, SwitchDawControlValue.Press),
                            BuildSendMessageMidiSequence(channel, DawControlMessage.ChVSel, SwitchDawControlValue.Release),
                            BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.CsDefault, SwitchDawControlValue.Release)
                        );
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;

                // marker goes
                case DawControlMessage.Prev:
                case DawControlMessage.Next:
                case DawControlMessage.GotoMarker1:
                    if (buttonDown)
                    {
                        // these all work kinda like queues
                        m_currentMarker = (msg == DawControlMessage.GotoMarker1) ? 1 : ((msg == DawControlMessage.Next) ? (m_currentMarker + 1) : Math.Max(m_currentMarker - 1, 1));

                        midiSeq = MakeGotoMarkerDawControlMessage(m_currentMarker);
                    }
                    else
                    {
                        midiSeq = new MidiSequence();
                    }
                    break;
            }

            tallyExpected = (midiSeq == null ? null : false);

            return midiSeq;
        }

        MidiSequence MakeGotoMarkerDawControlMessage(int markerNumber)
        {
            MidiSequence midiSeq = new MidiSequence();
            List<int> digits = new List<int>();
            int quotient;

            // convert number to number pad buttons:
            // given a normal number (eg. 42), work out the sequence of digits
            for (quotient = markerNumber; quotient > 0; quotient /= 10)
            {
                digits.Insert(0, quotient % 10);
            }

            // point, as goto location
            midiSeq.Add(BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.KpPoint, SwitchDawControlValue.Press));
            midiSeq.Add(BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.KpPoint, SwitchDawControlValue.Release));

            foreach (int digit in digits)
            {
                midiSeq.Add(BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessageHelpers.GetKeypadNumDawControlMessage(digit), SwitchDawControlValue.Press));
                midiSeq.Add(BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessageHelpers.GetKeypadNumDawControlMessage(digit), SwitchDawControlValue.Release));
            }

            // and complete the number with a point
            midiSeq.Add(BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.KpPoint, SwitchDawControlValue.Press));
            midiSeq.Add(BuildSendMessageMidiSequence(MidiOnly.UnknownMidiChannel0, DawControlMessage.KpPoint, SwitchDawControlValue.Release));

            return midiSeq;
        }

        public static MidiSequence MakeActiveSenseMsg()
        {
            if (s_activeSenseMidiSequence == null)
            {
                // note-on message just used to say "I'm here!"
                s_activeSenseMidiSequence = new MidiSequence(new NoteOnMessage(MidiOnly.UnknownMidiChannel0, 0, 127));
            }

            return s_activeSenseMidiSequence;
        }

        static MidiSequence MakeSwitchMsg(int ptoolsCode, bool switchPress)
        {
		    const int swMask = 0x00ff;

		    int sw;
		    int k;

		    k = ptoolsCode & swMask;
		    sw = (ptoolsCode & 0xff00) >> 8;

            return new MidiSequence(
                new ControlChangeMessage(MidiOnly.UnknownMidiChannel0, 0x0f, sw),
                new ControlChangeMessage(MidiOnly.UnknownMidiChannel0, 0x2f, switchPress ? (k | 0x40) : k));
        }

        static MidiSequence MakeSwitchMsg(int ptoolsCode, DawControlValue value)
        {
            MidiSequence midiSeq = null;
            
            SwitchDawControlValue typedValue = value as SwitchDawControlValue;

            if (typedValue == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "MakeSwitchMsg: passed invalid value {0} for code {1}.", value, ptoolsCode);
            }
            else
            {
                bool press = (typedValue.Value == SwitchDawControlValue.SwitchAction.Press);
            
                midiSeq = MakeSwitchMsg(ptoolsCode, press);
            }

            return midiSeq;
        }

        static MidiSequence MakeKnobMsg(int pToolsCode, int value, int chan = 1)
        {
            int value1 = pToolsCode + chan;

		    bool left = (value < 0);

		    if (left)
		    {
		        value = Math.Abs(value);
		    }

		    value = value / 4;

		    // limit
		    if (value > 31)
		    {
		        value = 31;
		    }

            return new MidiSequence(new ControlChangeMessage(MidiOnly.UnknownMidiChannel0, value1, left ? value : (value | 0x40)));
        }

        static MidiSequence MakeKnobMsg(int pToolsCode, DawControlValue value, int chan = 0)
        {
            MidiSequence midiSeq = null;

            IntDawControlValue typedValue = value as IntDawControlValue;

            if (typedValue == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "MakeKnobMsg: passed invalid value {0} for code {1}.", value, pToolsCode);
            }
            else
            {
                int dcVal = typedValue.Value;

                midiSeq = MakeKnobMsg(pToolsCode, dcVal, chan);
            }

            return midiSeq;
        }

        static MidiSequence MakeCcMsg(int pToolsCode, int value, int chan = 1)
        {
            int value1 = pToolsCode + chan;

            return new MidiSequence(new ControlChangeMessage(MidiOnly.UnknownMidiChannel0, value1, value));
        }

        static MidiSequence MakeCcMsg(int pToolsCode, DawControlValue value, int chan = 1)
        {
            MidiSequence midiSeq = null;

            IntDawControlValue typedValue = value as IntDawControlValue;

            if (typedValue == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "MakeCcMsg: passed invalid value {0} for code {1}.", value, pToolsCode);
            }
            else
            {
                int dcVal = typedValue.Value;

                midiSeq = MakeCcMsg(pToolsCode, dcVal, chan);
            }

            return midiSeq;
        }

        static MidiSequence MakeTouchMsg(int pToolsCode, bool touched, int chan = 1)
        {
            int value1 = pToolsCode + chan;

            return new MidiSequence
                (
                    new ControlChangeMessage(MidiOnly.UnknownMidiChannel0, 0x0f, value1),
                    new ControlChangeMessage(MidiOnly.UnknownMidiChannel0, 0x2f, touched?0x40:0));
        }

        static MidiSequence MakeTouchMsg(int pToolsCode, DawControlValue value, int chan = 1)
        {
            MidiSequence midiSeq = null;

            BoolDawControlValue typedValue = value as BoolDawControlValue;

            if (typedValue == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "MakeTouchMsg: passed invalid value {0} for code {1}.", value, pToolsCode);
            }
            else
            {
                bool dcVal = typedValue.Value;

                midiSeq = MakeTouchMsg(pToolsCode, dcVal, chan);
            }

            return midiSeq;
        }

        public static int CombineLsbMsbToTenBitValue(int msb, int lsb)
        {
            // midi 7, midi 7 to hui 10
            return (msb << 3) + (lsb >> 4);
        }

        public static void TenBitValueToSevenBitMsbLsb(int val, out int msb, out int lsb, bool bodgeMaxValTo14Bit = false)
        {
            // hui 10 to midi 7, midi 7

            // convert the 10 bit value in a 7 bit MSB and LSB, and keep the msb's first three bits empty because hui is 10 bit
            msb = (val & 0x03f8) >> 3;
            lsb = (val & 0x0007) << 4;

            // are we trying to convert the max value into a 14bit value?
            if (bodgeMaxValTo14Bit && val == 1023)
            {
                // max value is also essentially 14bit with lsb flag, which is what this function is for
                lsb = lsb | 0x0F;
#if DEBUG
                s_trace.TraceEvent(TraceEventType.Error, 0, "TenBitValueToSevenBitMsbLsb: trying to send max value with lsb {0}.", lsb);
#endif
            }
        }
    }
}
