using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    /// <summary>
    /// The state of the AltWindow in the DAW (currently the Plugin Edit Window in PT) has changed
    /// </summary>
    public class AltWindowStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The new state
        /// </summary>
        public bool NewState { get; set; }

        /// <summary>
        /// if true, the state change is due to the user directly manipulating the daw window, rather than by requests
        /// or a manual toggle
        /// </summary>
        public bool StateChangedByDaw { get; set; }
    }

    /// <summary>
    /// This class is responsible for processing and sending events to and from the Alt Window mode Function in the 
    /// DAW. For PT the Edit Window of a plug-in is considered the 'Alt' Window
    /// </summary>
    public class AltWindowController
    {
        private readonly int m_port;
        private readonly AutoEventAssignerControl m_altWindowControl;
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("AltWindowController", SourceLevels.Error);

        /// <summary>
        /// The Alt Window state has changed
        /// </summary>
        public event EventHandler<AltWindowStateChangedEventArgs> AltWindowStateChanged;

        /// <summary>
        /// Ctor: This creates the underlying AssignerControl, assigns it to the Alt Window function, and associates
        /// a handler with its DisplayChanged event
        /// </summary>
        /// <param name="port">the DAW port of the Alt/plugin window mode function to get the status of.</param>
        public AltWindowController(int port)
        {
            m_port = port;
            m_altWindowControl = new AutoEventAssignerControl();
            m_altWindowControl.DisplayChanged += AltWindowCtrlDisplayChanged;
            Assigner.TheAssigner.AssignById(m_altWindowControl, new FunctionId("AltWindow",
                AssignerRegularity.DawPort_Outs, m_port, 0));
        }

        /// <summary>
        /// The current state of the window as sent from the DAW
        /// </summary>
        public bool CurrentSentState { get; private set; }

        /// <summary>
        /// The requested new state - where appropriate, this is used to determine if the state was directly
        /// changed by the DAW, or the requested state change confirmed
        /// </summary>
        public bool? ControllerSidePendingState { get; private set; }

        /// <summary>
        /// The previous received state
        /// </summary>
        public bool PreviousSentState { get; private set; }

        /// <summary>
        /// Toggles the DAW Alt window state by sending a press and release to the AssignerControl
        /// </summary>
        public void ToggleWindowState()
        {
            s_trace.TraceEvent(TraceEventType.Information, $"ToggleWindowState called: current state={CurrentSentState}");
            
            // A toggle is a full press followed by a release, so the DAW sees one button click;
            // sending only the press would leave the switch held down.
            m_altWindowControl.Send(SwitchValueEventArgs.Press);
            m_altWindowControl.Send(SwitchValueEventArgs.Release);
        }

        /// <summary>
        /// Opens the DAW Alt window if not already open, by issuing a button press.
        /// </summary>
        public void OpenProToolsPluginWindowIfNotAlreadyActive()
        {
            // This only acts on the last state the DAW reported. If the LED has not arrived yet, a
            // second call can toggle again and close the window.
            if (!CurrentSentState)
            {
                // The pending state is set before the toggle, so that the LED change it causes is
                // reported as requested rather than as changed by the DAW.
                ControllerSidePendingState = true;
                ToggleWindowState();
            }
        }

        /// <summary>
        /// Closes the DAW Alt window if not already closed, by issuing a button press.
        /// </summary>
        public void CloseProToolsPluginWindowIfAlreadyActive()
        {
            if (CurrentSentState)
            {
                // Set before toggling for the same reason as in the open path: the LED change this
                // causes must not be flagged as user-driven.
                ControllerSidePendingState = false;
                ToggleWindowState();
            }
        }

        /// <summary>
        /// Handler for the DisplayChanged event of the Led AssignerControl being monitored.
        /// </summary>
        /// <param name="sender">the AssignerControl in question</param>
        /// <param name="e">the new display Value</param>
        private void AltWindowCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            // Only LED values carry the window state; any other kind of display value is ignored.
            if (e is LedValueEventArgs ledValue)
            {
                // The current value is stored as the previous one before it is overwritten, so
                // that repeated identical LED values raise no event.
                PreviousSentState = CurrentSentState;
                CurrentSentState = ledValue.LedStatus == LedStatus.On;

                if (CurrentSentState != PreviousSentState)
                {
                    // The change is a DAW-side change only when nothing was pending. A pending
                    // value of either true or false marks it as requested.
                    AltWindowStateChanged?.Invoke(this, new AltWindowStateChangedEventArgs()
                    {
                        NewState = CurrentSentState,
                        StateChangedByDaw = ControllerSidePendingState == null
                    });

                    // The pending state is cleared only on an actual change, so a repeated LED
                    // value cannot use up a request that is still outstanding.
                    ControllerSidePendingState = null;
                }
            }
        }
    }
}
