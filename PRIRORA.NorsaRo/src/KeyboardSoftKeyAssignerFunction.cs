/*
 * Turns switch input into emulated keyboard commands from a stored key sequence and is valid only
 * when that sequence has at least one entry. A one-key sequence is held while the switch is on and
 * released when it goes off. A longer sequence is typed on switch-on as press-release pairs, and
 * switch-off sends nothing for it. Commands go through the KeyboardEmulationManager instance,
 * which must already exist, with the optional tile id from TileIdToUse.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.NorsaRo
{
    public class KeyboardSoftKeyAssignerFunction : DisableableAssignerFunction
    {
        public KeyboardSoftKeyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, LedColourType baseColour = LedColourType.None) :
            base(name, regularity, regular, index, DisplayAs.IconNumber, inputValid: InputValidity.Valid,
                    outputValid: OutputValidity.Valid, displayUnits: DisplayUnits.Binary, baseColour: baseColour)
        {
            AddLegends(legends);
            // No sequence is set yet, so this marks the function invalid.
            UpdateValidity();
        }
        
        public KeyboardSoftKeyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, IReadOnlyList<HidKeyCommand> keySequence, LedColourType baseColour = LedColourType.None) : this(name, regularity, regular,
            index, legends, baseColour)
        {
            // The chained constructor has already added legends and set validity; SetKeySequence
            // then re-evaluates validity for the actual sequence.
            SetKeySequence(keySequence);
        }

        public KeyboardSoftKeyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, HidKeyCommand keyCommand, LedColourType baseColour = LedColourType.None) : this(name, regularity, regular,
            index, legends, baseColour)
        {
            // Wrapping the command in a one-element array gives the single-key hold-and-release
            // behaviour.
            SetKeySequence(new []{keyCommand});
        }

        public void SetKeySequence(KeyCommandValueEventArgs keyCommandValue)
        {
            SetKeySequence(keyCommandValue.HidKeyCommandArrayValue);
        }

        public void SetKeySequence(IReadOnlyList<HidKeyCommand> keySequence)
        {
            // The list is stored as passed, without copying.
            m_keySequence = keySequence;

            UpdateValidity();

            // Checking the level first avoids building the trace strings when verbose tracing is
            // off.
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                TraceKeyCommandArgs(keySequence);
            }
        }

        private void TraceKeyCommandArgs(IReadOnlyList<HidKeyCommand> keySequence)
        {
            // Example: a null sequence on regular 3 traces "KeyCombo 3 got null array length 0".
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"KeyCombo {Regular} got {(keySequence == null ? "null " : String.Empty)}array length {keySequence?.Count ?? 0}");

            if (keySequence != null)
            {
                foreach (HidKeyCommand command in keySequence)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $" command: {command}");
                }
            }
        }

        private bool IsSingleKeyCommand(IReadOnlyList<HidKeyCommand> keySequence)
        {
            if (keySequence == null)
            {
                return false;
            }

            // An empty list returns false, so Input takes the multi-key branch, whose loop then
            // sends nothing.
            return keySequence.Count == 1;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs sv = e as SwitchValueEventArgs;
            if (sv == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"HidKeyboardSoftKey expected SwitchValueEventArgs, received {e}");
                return;
            }

            // A null sequence returns before the displays are updated; an empty sequence does not
            // stop here.
            if (m_keySequence == null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Nothing to send to the keyboard");
                return;
            }

            // The displays are updated before keys are queued: on for SwitchedOn, off for any
            // other switch value.
            SendToDisplays(sv.SwitchValue == SwitchEventType.SwitchedOn ? LedValueEventArgs.On : LedValueEventArgs.Off);

            bool isMultiKeyboardCommand = !IsSingleKeyCommand(m_keySequence);
            
            if (!isMultiKeyboardCommand)
            {
                HidKeyCommand keyCommand = m_keySequence[0];

                // Switch values other than on and off send no key command.
                switch (sv.SwitchValue)
                {
                    case SwitchEventType.SwitchedOn:
                        SendHidKeyboardCommand(keyCommand, TileIdToUse);
                        break;

                    case SwitchEventType.SwitchedOff:
                        SendHidKeyboardCommand(null, TileIdToUse);
                        break;
                }
            }
            else
            {
                if (sv.SwitchValue == SwitchEventType.SwitchedOn)
                {
                    // Example: a sequence A, B, C queues six entries (A, release, B, release, C,
                    // release), which the manager spaces at least 10 ms apart.
                    foreach (HidKeyCommand keyCommand in m_keySequence)
                    {
                        SendHidKeyboardCommand(keyCommand, TileIdToUse);
                        SendHidKeyboardCommand(null, TileIdToUse);
                    }
                }
            }
        }

        private void SendHidKeyboardCommand(HidKeyCommand hidKeyCommand, int? tileId)
        {
            KeyboardEmulationManager.TheKeyboardEmulationManager.SendHidKeyboardCombination(hidKeyCommand, tileId);
        }

        private void UpdateValidity()
        {
            // With a null sequence the lifted comparison is false, so a null or empty sequence
            // makes the function invalid.
            SetValidity(m_keySequence?.Count > 0);
        }

        /// <summary>
        /// Null sends commands without a tile id; derived classes can set it to target a tile.
        /// </summary>
        protected int? TileIdToUse { get; set; } = null;
        
        private IReadOnlyList<HidKeyCommand> m_keySequence;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("KeyboardSoftKeyAssignerFunction", SourceLevels.Warning);
    }
}
