/*
 * Turns text that the DAW writes to eight scribble label functions on one port into plugin-editor
 * state. The constructor creates receiver controls with indices 1-4 for the upper strip and 1-4
 * for the lower strip. Their DisplayChanged events drive the two handlers. Messages spanning
 * several chunks start at index 1 and finish at index 4, so they depend on chunks arriving in
 * index order. Decoded text goes to EditorScribbleFunctions, while page, slot and inserts page are
 * exposed as properties that raise change events only when the value actually changes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles
{
    public class ScribbleMessageProcessor
    {
        private readonly int m_port;
        private readonly EditAssignModeController m_modeController;
        private readonly EditorScribbleFunctions m_scribbleFunctions;

        /// <summary>
        /// True from an upper index 1 chunk beginning "Page " with a slash until the upper index 4
        /// chunk. While set, upper chunks are cached instead of being treated as parameter or
        /// insert text.
        /// </summary>
        private bool m_receivingCachedPluginSlotInfo;
        /// <summary>
        /// Collects the chunks that follow the page chunk. It must total exactly 30 characters to
        /// be displayed.
        /// </summary>
        private string m_selectedPluginNameAndSlotInfo;

        /// <summary>
        /// Collects special-message chunks for the upper and lower strips. It is emptied only when
        /// an upper index 1 chunk starts a new special message.
        /// </summary>
        private readonly SpecialMessageWrapper m_specialMessageData = new SpecialMessageWrapper();
        private int m_currentActiveInsertSlot;
        /// <summary>
        /// Holds (current page, max page). It is (0, 0) after a special message or insert info
        /// starts.
        /// </summary>
        private Tuple<int, int> m_paramPageInformation;
        private InsertsPage m_currentInsertsPage;

        private UpperScribbleMode m_upperScribbleMode;
        /// <summary>
        /// Unlike the upper mode, changes here raise no event.
        /// </summary>
        private LowerScribbleMode m_lowerScribbleMode;

        public ScribbleMessageProcessor(int port, EditAssignModeController modeController, EditorScribbleFunctions scribbleFuncs)
        {
            m_port = port;
            m_modeController = modeController;
            // Lets entry into Insert mode clear the parameter and info functions.
            m_modeController.EditorModeChanged += ModeControllerEditorModeChanged;
            m_scribbleFunctions = scribbleFuncs;
            CreateAndAssignReceiverControls();
        }

        public event EventHandler UpperScribbleModeChanged;
        public LowerScribbleMode LowerScribbleMode { get { return m_lowerScribbleMode; } }
        public UpperScribbleMode UpperScribbleMode { get { return m_upperScribbleMode; } }

        public event EventHandler CurrentActiveInsertSlotChanged;
        public event EventHandler ParamPageInformationChanged;
        public event EventHandler CurrentInsertsPageChanged;

        public Tuple<int, int> ParamPageInformation
        {
            get { return m_paramPageInformation; }
            private set
            {
                // Tuple.Equals compares both components, so assigning an equal pair raises no
                // event.
                if (!Equals(m_paramPageInformation, value))
                {
                    m_paramPageInformation = value;
                    ParamPageInformationChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public InsertsPage CurrentInsertsPage
        {
            get { return m_currentInsertsPage; }
            private set
            {
                if (value != m_currentInsertsPage)
                {
                    m_currentInsertsPage = value;
                    CurrentInsertsPageChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public int CurrentActiveInsertSlot
        {
            get { return m_currentActiveInsertSlot; }
            private set
            {
                if (value != m_currentActiveInsertSlot)
                {
                    m_currentActiveInsertSlot = value;
                    CurrentActiveInsertSlotChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }


        private void CreateAndAssignReceiverControls()
        {
            // Maps i = 1..4 to upper indices 1..4 and i = 5..8 to lower indices 1..4. For example,
            // i = 6 becomes lower index 2, bound to CsLabel6.
            for (var i = 1; i <= 8; i++)
            {
                var isUpper = i < 5;
                var assignIndex = isUpper ? i : i - 4;
                var ctrl = new EventAssignerControl($"ScribReceiver.{(isUpper ? "Upper" : "Lower")}",
                    AssignerRegularity.Control, m_port, assignIndex);
                if (isUpper)
                {
                    ctrl.DisplayChanged += UpperScribbleCtrlDisplayChanged;
                }
                else
                {
                    ctrl.DisplayChanged += LowerScribbleCtrlDisplayChanged;
                }

                // Binds each receiver to the CsLabel function with the same number on this port's
                // DAW output regularity, so that function's display text arrives here.
                Assigner.TheAssigner.AssignById(ctrl.Id, new FunctionId($"CsLabel{i}", AssignerRegularity.DawPort_Outs, m_port, 0));
            }
        }

        /// <summary>
        /// The order of checks matters. Special messages win first, then the cached page-and-slot
        /// message, so neither is ever mistaken for parameter or insert text.
        /// </summary>
        private void UpperScribbleCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            try
            {
                if (sender is EventAssignerControl control)
                {
                    if (e is TextValueEventArgs text)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "UpperScribbleCtrlDisplayChanged index {0} {1} {2}", control.Index, text.TxtValue, m_modeController.EditorMode);
                        // This check also updates IsShowingSpecialMessages on the scribble
                        // functions as a side effect.
                        if (ShouldSendTextToSpecialMessageLocation(text.TxtValue, control.Index, false))
                        {
                            SetUpperScribbleMode(UpperScribbleMode.SpecialMessage);
                            BuildAndDisplaySpecialMessage(text.TxtValue, control.Index, false);
                        }
                        else if (ReceivingCachedPluginSlotInfo(text.TxtValue, control.Index))
                        {
                            // Chunks at indices 1 to 3 only set the mode. The cached text is
                            // decoded when index 4 arrives.
                            SetUpperScribbleMode(UpperScribbleMode.ReceivingPageAndSlotInfo);
                            // index 4 is the last part of the plugin name and slot info message
                            if (control.Index == 4)
                            {
                                // Displays before clearing the flag. The next page message will
                                // reset the cache anyway.
                                DisplayCachedPluginNameAndSlotInfo();
                                m_receivingCachedPluginSlotInfo = false;
                                SetUpperScribbleMode(UpperScribbleMode.WaitingForParameterInfo);
                            }
                        }
                        else if (m_modeController.EditorMode == EditAssignMode.Param)
                        {
                            // In Param mode, ordinary upper text is parameter text for the switch
                            // with the same index.
                            SetUpperScribbleMode(UpperScribbleMode.ParameterInfo);
                            m_scribbleFunctions.SetSwitchParamText(text.TxtValue, control.Index);
                        }
                        else if (m_modeController.EditorMode == EditAssignMode.Insert 
                            && CheckIsStartOfInsertInfoMessage(text.TxtValue, control.Index))
                        {
                            // In Insert mode, only the start chunk changes the mode. Other upper
                            // chunks have no effect.
                            SetUpperScribbleMode(UpperScribbleMode.InsertInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, "UpperScribbleCtrlDisplayChanged threw {0}", ex);
                // Rethrows after logging, so the exception still reaches whatever raised
                // DisplayChanged.
                throw;
            }
        }

        private void SetUpperScribbleMode(UpperScribbleMode newMode)
        {
            if (newMode != m_upperScribbleMode)
            {
                s_trace.TraceInformation("SetUpperScribbleMode to " + newMode);
                m_upperScribbleMode = newMode;
                UpperScribbleModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void SetLowerScribbleMode(LowerScribbleMode newMode)
        {
            if (newMode != m_lowerScribbleMode)
            {
                s_trace.TraceInformation("SetLowerScribbleMode to " + newMode);
                m_lowerScribbleMode = newMode;
            }
        }

        private void LowerScribbleCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            try
            {
                if (sender is EventAssignerControl control)
                {
                    if (e is TextValueEventArgs text)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "LowerScribbleCtrlDisplayChanged index {0} {1} {2}", control.Index, text.TxtValue, m_modeController.EditorMode);
                        if (ShouldSendTextToSpecialMessageLocation(text.TxtValue, control.Index, true))
                        {
                            SetLowerScribbleMode(LowerScribbleMode.SpecialMessage);
                            BuildAndDisplaySpecialMessage(text.TxtValue, control.Index, true);

                        }
                        else
                        {
                            // Non-special lower text chooses its mode from the editor mode. Text
                            // reaches the VPot parameter labels only outside Insert mode.
                            SetLowerScribbleMode(m_modeController.EditorMode == EditAssignMode.Insert 
                                ? LowerScribbleMode.InsertSlotNames 
                                : LowerScribbleMode.Parameters);
                            if (m_lowerScribbleMode == LowerScribbleMode.Parameters)
                            {
                                m_scribbleFunctions.SetVPotParamText(text.TxtValue, control.Index);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, "LowerScribbleCtrlDisplayChanged threw {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Only an index 1 chunk can start insert info. When it does, it resets parameters, slot
        /// and page, and each property raises its event only if its value changes.
        /// </summary>
        private bool CheckIsStartOfInsertInfoMessage(string txtValue, int index)
        {
            bool isValidInsertsSection = false;
            // the inserts info that the DAW sends up gives us the end of the plugin name, 
            // what slot we're looking at as a hint for how to build our own messages.
            if (index == 1)
            {
                var val = txtValue.Trim();
                // Matched after trimming but case-sensitively; "Insert 1-4" selects page InsertsOneToFour
                // and "Insert 5" page InsertFive.
                var isInsert14 = val.Equals("Insert 1-4", StringComparison.Ordinal);
                var isInsert5 = val.Equals("Insert 5", StringComparison.Ordinal);
                if (isInsert14 || isInsert5)
                {
                    // For example, the text "  Insert 5 " trims to "Insert 5" and selects
                    // InsertFive.
                    CurrentInsertsPage = isInsert14 ? InsertsPage.InsertsOneToFour : InsertsPage.InsertFive;
                    s_trace.TraceEvent(TraceEventType.Information, 0, "CheckForStartOfInsertInfoMessage got DAW-sent inserts page \"{0}\"", CurrentInsertsPage);
                    m_scribbleFunctions.ClearAllParameterAndInfoFunctions();
                    CurrentActiveInsertSlot = 0;
                    ParamPageInformation = new Tuple<int, int>(0, 0);
                }

                isValidInsertsSection = isInsert14 || isInsert5;
            }
            return isValidInsertsSection;
        }

        private bool ReceivingCachedPluginSlotInfo(string text, int index)
        {
            // Returns the caching flag. Every upper chunk therefore counts as cached text while a
            // page message is in progress.
            s_trace.TraceEvent(TraceEventType.Information, $"ReceivingCachedPluginSlotInfo called with '{text}' at index {index}");
            // check for start of the info call, and set things up:
            // example: "Page 1/3Skin 77-O Slot 1 "
            if (index == 1 && text.StartsWith("Page ", StringComparison.Ordinal) && text.Contains("/"))
            {
                s_trace.TraceEvent(TraceEventType.Information, "ReceivingCachedPluginSlotInfo called. Started caching with '" + text + "'");
                m_receivingCachedPluginSlotInfo = true;
                // The page chunk itself is not cached. Only chunks 2 to 4 are appended.
                m_selectedPluginNameAndSlotInfo = string.Empty;
                SetPageInformationFromScribble(text);
            }
            else if (m_receivingCachedPluginSlotInfo)
            {
                m_selectedPluginNameAndSlotInfo += text;
            }
            return m_receivingCachedPluginSlotInfo;
        }

        private void SetPageInformationFromScribble(string pageInfoStr)
        {
            // The text must have at least 10 characters. Shorter text makes Substring throw, and
            // the upper handler logs and rethrows that exception.
            pageInfoStr = pageInfoStr.Substring(0, 10);
            s_trace.TraceEvent(TraceEventType.Information, "SetPageInformationFromScribble sent text '" + pageInfoStr + "' to fn");
            m_scribbleFunctions.SetPluginParamPageInfoString(pageInfoStr);
            // Characters 5-9 hold the page pair, e.g. "1/3Sk" in the example above, where the
            // plugin name follows the last page number.
            var slashedStringData = pageInfoStr.Substring(5, 5);
            // From the example, "1/3Sk" splits into "1" and "3Sk", and the leading digits give (1,
            // 3). "Page 10/12" gives "10/12", which becomes (10, 12).
            var strings = slashedStringData.Split('/');
            var currentPage = 0;
            var maxPage = 0;
            // When parsing fails, int.TryParse leaves a zero, so the stored pair is (0, 0) or
            // (current, 0). The pair is stored in both cases.
            if (strings.Length == 2
                && int.TryParse(strings[0], out currentPage)
                && int.TryParse(new string(strings[1].TakeWhile(char.IsDigit).ToArray()), out maxPage))
            {
                s_trace.TraceEvent(TraceEventType.Information, $"SetPageInformationFromScribble got {currentPage} and {maxPage}");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "SetPageInformationFromScribble encountered bad string data " + slashedStringData);
            }

            ParamPageInformation = new Tuple<int, int>(currentPage, maxPage);
        }

        private void DisplayCachedPluginNameAndSlotInfo()
        {
            s_trace.TraceEvent(TraceEventType.Information, "DisplayCachedPluginNameAndSlotInfo called with " + m_selectedPluginNameAndSlotInfo);
            // Expects 23 characters of plugin name followed by 7 of slot text. Any other length is
            // only logged.
            if (m_selectedPluginNameAndSlotInfo.Length == 30)
            {
                var slotNumberAndMessage = m_selectedPluginNameAndSlotInfo.Substring(23, 7);
                var pluginName = m_selectedPluginNameAndSlotInfo.Substring(0, 23).Trim();
                // The slot resets to 0 first, so it stays 0 if the slot text does not parse.
                CurrentActiveInsertSlot = 0;
                m_scribbleFunctions.SetPluginNameString(pluginName);
                m_scribbleFunctions.SetInsertInfoString(slotNumberAndMessage.Trim());
                UpdateSlotNumberFromInfoString(slotNumberAndMessage);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "DisplayCachedPluginNameAndSlotInfo did not find the correct length cached info string");
            }
        }

        private void UpdateSlotNumberFromInfoString(string slotInfoStr)
        {
            // "Slot 1"
            var slotSubStr = slotInfoStr.ToCharArray();
            // Expects exactly seven characters with the digit at position 5, as in "Slot 1 ".
            if (slotSubStr.Length == 7 && char.IsDigit(slotSubStr[5]))
            {
                // GetNumericValue returns a double, which the cast truncates to the digit's value.
                var slotNumber = (int) char.GetNumericValue(slotSubStr[5]);
                // Only slots 1 to 5 are accepted. The digit 0 or 6 to 9 leaves the slot unchanged.
                if (slotNumber > 0 && slotNumber <= 5)
                {
                    s_trace.TraceEvent(TraceEventType.Information, $"UpdateSlotNumberFromInfoString setting CurrentActiveInsert to {slotNumber}");
                    CurrentActiveInsertSlot = slotNumber;
                }
            }
        }

        /// <summary>
        /// For any index other than 1, the current IsShowingSpecialMessages state decides. Special
        /// mode therefore lasts on both strips until an index 1 chunk is checked again.
        /// </summary>
        private bool ShouldSendTextToSpecialMessageLocation(string text, int index, bool isLowerMessage)
        {
            var shouldSendToSpecialLocation = m_scribbleFunctions.IsShowingSpecialMessages;
            // special messages are 2 or more chunks of scribble information, and the start of the message always comes down the upper scribble number 1
            if (index == 1)
            {
                // check if the info sent down is part of a special message
                shouldSendToSpecialLocation = PluginMessageUtils.TextIsPartOfSpecialMessage(text, index, isLowerMessage);
                if (shouldSendToSpecialLocation && !isLowerMessage)
                {
                    // Only an upper start clears the accumulated message and the page info. A
                    // lower index 1 chunk re-evaluates the mode but keeps the buffer.
                    m_specialMessageData.Clear();
                    ParamPageInformation = new Tuple<int, int>(0, 0);
                }
            }

            m_scribbleFunctions.SetIsShowingSpecialMessages(shouldSendToSpecialLocation);
            return m_scribbleFunctions.IsShowingSpecialMessages;
        }

        private void BuildAndDisplaySpecialMessage(string text, int index, bool isLower)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,"BuildAndDisplaySpecialMessage called with {0} {1} islower={2}", text, index, isLower);
            // Chunks are appended in arrival order, and the text itself is not checked for order.
            m_specialMessageData.AddSectionToUpperOrLower(text, isLower);
            // we've got to the last chunk, so this is the end of the special message. display it!:
            if (index == 4)
            {
                var combinedMessage = m_specialMessageData.GetCombinedMessageString();
                var isUpperOnly = PluginMessageUtils.IsMessageDisplayedOnUpperScribbleOnly(m_specialMessageData.UpperMesssageString);
                var isUpperComplete = PluginMessageUtils.IsCompleteUpperScribbleMessage(m_specialMessageData.UpperMesssageString);
                var isLowerComplete = PluginMessageUtils.IsCompleteLowerScribbleMessage(m_specialMessageData.LowerMesssageString);
                s_trace.TraceEvent(TraceEventType.Information, 0, "BuildAndDisplaySpecialMessage got \"{0}\" lower={1} isUpperOnly={2} upperComplete={3} lowerComplete={4}",
                    combinedMessage, isLower, isUpperOnly, isUpperComplete, isLowerComplete);
                // An upper-only message can finish on the upper index 4 chunk. Any other message
                // is shown only once the lower text counts as complete.
                if (!isLower && isUpperOnly && isUpperComplete)
                {
                    m_scribbleFunctions.SetNewSpecialMessageText(combinedMessage);
                }
                else if (isLowerComplete)
                {
                    m_scribbleFunctions.SetNewSpecialMessageText(combinedMessage);
                }
            }
        }

        /// <summary>
        /// Leaving Insert mode clears nothing here.
        /// </summary>
        private void ModeControllerEditorModeChanged(object sender, EventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "ModeControllerEditorModeChanged. now {0}", m_modeController.EditorMode);
            if (m_modeController.EditorMode == EditAssignMode.Insert)
            {
                m_scribbleFunctions.ClearAllParameterAndInfoFunctions();
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ScribbleMessageProcessor), SourceLevels.Warning);
    }

    /// <summary>
    /// Accumulates special-message chunks for the two strips separately and joins them for display.
    /// </summary>
    public class SpecialMessageWrapper
    {
        public SpecialMessageWrapper()
        {
            // Starts both strings empty rather than null, so the first append and the Trim calls
            // are valid.
            Clear();
        }
        public string UpperMesssageString { get; private set; }
        public string LowerMesssageString { get; private set; }

        public string GetCombinedMessageString()
        {
            // For example, upper "Hello " and lower " World" give "Hello World". With an empty
            // lower part, the result is "Hello " with a trailing space.
            return UpperMesssageString.Trim() + " " + LowerMesssageString.Trim();
        }

        public void Clear()
        {
            UpperMesssageString = string.Empty;
            LowerMesssageString = string.Empty;
        }

        public void AddSectionToUpperOrLower(string section, bool isLower)
        {
            if (isLower)
            {
                LowerMesssageString += section;
            }
            else
            {
                UpperMesssageString += section;
            }
        }
    }
}
