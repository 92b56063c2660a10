using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.DawControlAssigner.HuiPluginEditor;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    /// <summary>
    /// This manages Plugin Slot Access - selecting the plugins the Daw display shows and the plugin editor uses,
    /// and activates the Alt Window (edit window for PT) of the selected plugin
    /// </summary>
    public class PluginSlotAccessController : IDisposable
    {
        /// <summary>
        /// A target for slot access: the inserts page to show, plus the select button on that page
        /// (1 to 4).
        /// </summary>
        private class PageAndSlotRequest
        {
            public InsertsPage Page { get; set; }
            public int Slot { get; set; }

            public override string ToString() => $"Page={Page} Slot={Slot}";
        }

        /// <summary>
        /// Slots 1 to 4 are reached directly on the InsertsOneToFour page. Slot 5 is reached on the InsertFive
        /// page through select button 1.
        /// </summary>
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("PluginSlotAccessController", SourceLevels.Error);

        /// <summary>
        /// The number of plugin slots on the Daw
        /// </summary>
        public const int NumPluginSlots = 5;
        /// <summary>
        /// The number of select buttons on one inserts page. The slot-to-button mapping below
        /// relies on NumPluginSlots being one more than this.
        /// </summary>
        public const int NumPluginSelects = 4;

        /// <summary>
        /// The delay indicating Daw inactivity in request processing
        /// </summary>
        private const int InactivityTimeoutMs = 2000;

        /// <summary>
        /// The Creator's port
        /// </summary>
        private readonly int m_port;
        
        /// <summary>
        /// The timer that cancels the current request after an inactivity timeout
        /// </summary>
        private readonly Timer m_dawInactivityTimer;

        /// <summary>
        /// The modecontroller - used to send the toggle from param to insert and back
        /// </summary>
        private readonly EditAssignModeController m_modeController;

        /// <summary>
        /// The alt window controller, used to open the plug-in window once the requested slot is selected
        /// </summary>
        private readonly AltWindowController m_altWindowController;

        /// <summary>
        /// The source of information about the state of the Daw's plugin inserts
        /// </summary>
        private readonly ScribbleMessageProcessor m_scribbleMessageProcessor;
        
        /// <summary>
        /// Guards the request fields. The timer callback runs on a thread-pool thread.
        /// </summary>
        private readonly object m_lock = new object();
        private AutoEventAssignerControl m_pluginScrollDownControl;
        private AutoEventAssignerControl m_pluginScrollUpControl;
        private readonly Dictionary<int, AutoEventAssignerControl> m_pluginVSelects =
            new Dictionary<int, AutoEventAssignerControl>();
        
        /// <summary>
        /// Used to store the current request
        /// </summary>
        private PageAndSlotRequest m_currentPageAndSlotRequest;
        
        /// <summary>
        /// Stores the previously completed page and slot request - this means, for example, the
        /// user can look at the track inserts by selecting inserts mode and the slot, then select a new track
        /// and the Plugin PageParam window will switch to the specified slot and will operate 
        /// on this
        /// </summary>
        private PageAndSlotRequest m_previousPageAndSlotRequest;

        /// <summary>
        /// Used for new requests from the user to change the plug-in that's open in the param
        /// page/plug-in open window - this only has effect in Insert Mode. This holds the slot number
        /// the next time a user creates a new track insert page to render
        /// </summary>
        private int? m_nextSlotForSelectionIfInsertsMode;

        /// <summary>
        /// Ctor: Creates a PluginSlotAccessController object with the specified port. It is important that this object is
        /// unique for it's port.
        /// </summary>
        /// <param name="port">The port number of the functions</param>
        /// <param name="altWindowController">The controller of the plug-in window</param>
        /// <param name="modeController">The DAW edit scribble mode manager, used to get and set mode</param>
        /// <param name="scribbleProcessor">The DAW scribble plugin text processor</param>
        public PluginSlotAccessController(int port, AltWindowController altWindowController,
            EditAssignModeController modeController, ScribbleMessageProcessor scribbleProcessor)
        {
            m_port = port;
            m_modeController = modeController;
           
            // These two events indicate that the scribbles are ready for read, when they have changed
            m_scribbleMessageProcessor = scribbleProcessor;
            m_scribbleMessageProcessor.CurrentInsertsPageChanged += OnCurrentInsertsPageChanged;
            m_scribbleMessageProcessor.UpperScribbleModeChanged += OnUpperScribbleModeChanged;
            m_modeController.EditorModeChanged += EditorModeChanged;
            
            m_altWindowController = altWindowController;

            // Created without a due time, so the timer stays idle until a request arms it.
            m_dawInactivityTimer = new Timer(InactivityCallback);

            // Select buttons are keyed 1 to NumPluginSelects, matching the slot numbers used in
            // requests.
            for (var select = 1; select <= NumPluginSelects; ++select)
            {
                var vsel = new AutoEventAssignerControl();
                m_pluginVSelects.Add(select, vsel);
                Assigner.TheAssigner.AssignById(vsel,
                    new FunctionId("PluginSel" + select, AssignerRegularity.DawPort_Outs, m_port, 0));
            }

            m_pluginScrollDownControl = new AutoEventAssignerControl();
            Assigner.TheAssigner.AssignById(m_pluginScrollDownControl,
                new FunctionId("PluginScrollDown", AssignerRegularity.DawPort_Outs, m_port, 0));
            
            m_pluginScrollUpControl = new AutoEventAssignerControl();
            Assigner.TheAssigner.AssignById(m_pluginScrollUpControl,
                new FunctionId("PluginScrollUp", AssignerRegularity.DawPort_Outs, m_port, 0));
        }

        /// <summary>
        /// When the next track insert page is selected, the specified slot will automatically be selected
        /// for display. This only has effect in Inserts mode (Param /Plugin Page display mode)
        /// </summary>
        /// <param name="slot">The slot to select</param>
        public void SetNewSlotForNextTrackInsertSelection(int slot)
        {
            lock (m_lock)
            {
                m_nextSlotForSelectionIfInsertsMode = slot;
            }
        }

        /// <summary>
        /// Requests the slot to select when a new track has been selected, unless a request is ongoing
        /// </summary>
        public void SelectSlotUponNewTrackSelection()
        {
            lock (m_lock)
            {
                // No-op if there is an ongoing request
                if (m_currentPageAndSlotRequest != null)
                {
                    return;
                }

                // Priority 1: If the user has specifically requested the next track to use
                // the specified slot, do this now...
                if (m_nextSlotForSelectionIfInsertsMode != null)
                {
                    // This is called while holding m_lock. Monitor is re-entrant, so the nested
                    // lock in RequestSetNewSlot is allowed.
                    RequestSetNewSlot(m_nextSlotForSelectionIfInsertsMode.Value);
                    // The one-off slot is cleared even if RequestSetNewSlot rejected it or took
                    // its shortcut.
                    m_nextSlotForSelectionIfInsertsMode = null;

                    return;
                }

                // Priority 2: Maintain the same slot when the track changes.
                if (m_previousPageAndSlotRequest != null)
                {
                    // Maps a stored request back to a slot number. Example: the InsertsOneToFour page with
                    // button 3 gives slot 3; the InsertFive page gives slot 5.
                    var newSlotIndex = m_previousPageAndSlotRequest.Page == InsertsPage.InsertsOneToFour
                        ? m_previousPageAndSlotRequest.Slot
                        : NumPluginSlots;
                    
                    RequestSetNewSlot(newSlotIndex);
                }
            }
        }

        /// <summary>
        /// Drivers uses this to request a new plug-in/slot. Leaves param mode, pages to and selects the slot,
        /// then turns on the edit/alt window when complete.
        /// </summary>
        /// <param name="slotIndex">The plug-in slot (1->5 inclusive)</param>
        public void RequestSetNewSlot(int slotIndex)
        {
            lock (m_lock)
            {
                s_trace.TraceEvent(TraceEventType.Verbose,
                    0, $"RequestSetNewSlot called with slot {slotIndex} for port {m_port}");

                // Bad arg checking
                if (slotIndex < 1 || slotIndex > NumPluginSlots)
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                        0, $"RequestSetNewSlot: bad slot {slotIndex} for port {m_port}");
                    return;
                }

                // Shortcut if slot already selected...
                if (m_scribbleMessageProcessor.CurrentActiveInsertSlot == slotIndex)
                {
                    return;
                }

                // Get the required page and slot for the request...
                var newPage = slotIndex == NumPluginSlots ? InsertsPage.InsertFive : InsertsPage.InsertsOneToFour;
                // Example: slot 5 becomes the InsertFive page with button 1, and slot 3 becomes
                // the InsertsOneToFour page with button 3.
                var newSlotNum = slotIndex == NumPluginSlots ? 1 : slotIndex;

                // A different request replaces the ongoing one. Input already sent for the old
                // request is not undone.
                if (m_currentPageAndSlotRequest != null)
                {
                    // Not shortcut, but same request (i.e. user pressed a button twice e.g.), so no-op
                    if (m_currentPageAndSlotRequest.Slot == newSlotNum && m_currentPageAndSlotRequest.Page == newPage)
                    {
                        return;
                    }

                    s_trace.TraceEvent(TraceEventType.Verbose,
                        0, $"RequestSetNewSlot cancelling request for {m_currentPageAndSlotRequest}, port {m_port}");
                }

                // new request...
                m_currentPageAndSlotRequest = new PageAndSlotRequest()
                {
                    Page = newPage,
                    Slot = newSlotNum
                };

                // Combined with the below call to CheckAndSelectCorrectSlotParameters, this acts as a timeout
                // on the request
                m_dawInactivityTimer.Change(InactivityTimeoutMs, -1);
                // Makes the first step now. Later steps are driven by DAW events calling this
                // method again.
                CheckAndSelectCorrectSlotParameters();
            }
        }


        /// <summary>
        /// Called when the editor mode is received from the Daw
        /// </summary>
        /// <param name="sender">EditorActivator</param>
        /// <param name="e">Whether the editor mode is now active</param>
        public void OnEditorModeActiveChanged(object sender, BoolValueEventArgs e)
        {
            // When the editor mode is no longer active, forget the pending and previous slot selections
            if (!e.BoolValue)
            {
                // These writes are not made under m_lock, unlike the other accesses to the same
                // fields.
                m_nextSlotForSelectionIfInsertsMode = null;
                m_previousPageAndSlotRequest = null;
            }
        }
        
        /// <summary>
        /// Called when special messages have changed in the daw - forgets the pending and previous slot
        /// selections when a session is loading
        /// </summary>
        /// <param name="sender">The owner of the special message</param>
        /// <param name="e">TextValueEventArgs - holds the special message</param>
        public void OnSpecialMessageChanged(object sender, ValueEventArgs e)
        {
            if (e is TextValueEventArgs msgEvArgs)
            {
                if (PluginMessageUtils.IsSessionLoadingMessage(msgEvArgs.TxtValue))
                {
                    m_nextSlotForSelectionIfInsertsMode = null;
                    m_previousPageAndSlotRequest = null;
                }
            }

        }

        /// <summary>
        /// This method checks the state of the slot/modes, and makes changes if required
        ///
        /// It is called from 3 places:
        /// 1. When a new slot is requested
        /// 2. In response to the Daw inserts page changing
        /// 3. In response to the editor mode changing
        /// </summary>
        private void CheckAndSelectCorrectSlotParameters()
        {
            // Steps run one at a time per call. Each step sends a single action and returns, then
            // waits for the DAW event that calls this method again.
            lock (m_lock)
            {
                s_trace.TraceEvent(TraceEventType.Verbose,
                    0, $"CheckAndSelectCorrectSlotParameters port {m_port}: editor mode={m_modeController.EditorMode}, Req={m_currentPageAndSlotRequest} ");

                // Quick shortcut if no outstanding requests
                if (m_currentPageAndSlotRequest == null)
                {
                    return;
                }

                // First we need to leave param mode, as the slot can only be selected in insert mode
                if (m_modeController.EditorMode == EditAssignMode.Param)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose,
                        0, $"CheckAndSelectCorrectSlotParameters toggling from Param to Insert mode for port {m_port}");
                    
                    // After the toggle, the EditorModeChanged event re-enters this method to
                    // continue the request.
                    m_modeController.ToggleMode();
                    return;
                }
                // Next we need the DAW to be on the correct insert page
                if (m_currentPageAndSlotRequest.Page != m_scribbleMessageProcessor.CurrentInsertsPage)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose,
                        0, $"CheckAndSelectCorrectSlotParameters paging to {m_currentPageAndSlotRequest.Page} for port {m_port}");

                    // Only two pages exist, so the direction follows from the target page: up to
                    // InsertFive, down to InsertsOneToFour.
                    if (m_currentPageAndSlotRequest.Page == InsertsPage.InsertFive)
                    {
                        m_pluginScrollUpControl.Send(SwitchValueEventArgs.Press);
                    }
                    else
                    {
                        m_pluginScrollDownControl.Send(SwitchValueEventArgs.Press);
                    }

                    return;
                }

                // Everything is ready to set the required slot...
                s_trace.TraceEvent(TraceEventType.Verbose,
                    0, $"CheckAndSelectCorrectSlotParameters Selecting slot {m_currentPageAndSlotRequest.Slot} for port {m_port}");

                // The slot is selected before the window is opened, so the window opens for the
                // new plug-in.
                SelectSlotViaVSelects(m_currentPageAndSlotRequest.Slot);
                m_altWindowController.OpenProToolsPluginWindowIfNotAlreadyActive();

                // The request is complete, so switch off the Daw timeout mechanism
                m_previousPageAndSlotRequest = m_currentPageAndSlotRequest;
                m_currentPageAndSlotRequest = null;
                // The timer is disabled only when the request succeeds. When the timeout fires
                // first, the request is dropped without selecting anything.
                m_dawInactivityTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        // Called when the upper scribble mode has changed - when it is back to showing insert information,
        // the slot for the newly selected track is requested
        private void OnUpperScribbleModeChanged(object sender, EventArgs e)
        {
            if (m_scribbleMessageProcessor.UpperScribbleMode == UpperScribbleMode.InsertInfo)
            {
                SelectSlotUponNewTrackSelection();
            }
        }


        private void SelectSlotViaVSelects(int vSelectIndex)
        {
            // The argument must be a key from 1 to NumPluginSelects; any other value throws
            // KeyNotFoundException.
            m_pluginVSelects[vSelectIndex].Send(SwitchValueEventArgs.Press);
        }

        // Called when the current inserts page has changed in the DAW
        private void OnCurrentInsertsPageChanged(object sender, EventArgs e)
        {
            CheckAndSelectCorrectSlotParameters();
        }

        private void EditorModeChanged(object sender, EventArgs e)
        {
            CheckAndSelectCorrectSlotParameters();
            s_trace.TraceEvent(TraceEventType.Information, "EditorModeChanged: new mode: " + m_modeController.EditorMode.ToString());
        }
        
        // This will no-op if there is no pending request, thereby acting as a timeout on the request
        private void InactivityCallback(object dummy)
        {
            try
            {
                // This names the thread-pool thread for debugging. The name is cleared in finally.
                ThreadManager.AddAndSetDebugName("PluginEditorSlotAccessFunctions.InactivityCallback");

                lock (m_lock)
                {
                    if (m_currentPageAndSlotRequest != null)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0,
                            $"InactivityCallback cancelling request for page {m_currentPageAndSlotRequest.Page} {m_currentPageAndSlotRequest.Slot} for port {m_port}");

                        m_currentPageAndSlotRequest = null;
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    $"InactivityCallback failed with {e} for port {m_port}");

                // Rethrowing on a timer thread ends the process, so this is done only when the
                // process is set up to terminate on unhandled exceptions.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Dispose of all objects disposeable owned by this class, via Dispose pattern
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of all objects disposeable owned by this class, via Dispose pattern
        /// </summary>
        /// <param name="disposing">true if was asked to dispose/disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the timer stops further timeouts. The event subscriptions and assigner
                // assignments are left in place.
                m_dawInactivityTimer.Dispose();
            }
        }
        #endregion
    }
}
