/*
 * Tracks whether the plugin editor is in Insert or Param mode by mirroring the LED of the
 * PluginInsertParam function on one DAW port, and changes modes by simulating a press and release
 * of that function. The mode is never set directly: ToggleMode only sends the switch events.
 * EditorMode changes, and EditorModeChanged is raised, only when the resulting LED update comes
 * back through DisplayChanged.
 */
namespace PRIRORA.DawControlAssigner.HuiPluginEditor
{
    using System;
    using PRIRORA.NetworkTypes;
    using System.Diagnostics;

    using PRIRORA.AssignerLib;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    public class EditAssignModeController
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EditAssignModeController", SourceLevels.Error);
        private readonly AutoEventAssignerControl m_editAssignModeControl;

        public EditAssignModeController(int port)
        {
            m_editAssignModeControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.DAW_PidsLightons, port, 0);
            // The handler is subscribed before the control is assigned, so any display update
            // raised from the assignment onward reaches it.
            m_editAssignModeControl.DisplayChanged += this.InsertParamModeCtrlDisplayChanged;
            Assigner.TheAssigner.AssignById(m_editAssignModeControl, new FunctionId("PluginInsertParam", AssignerRegularity.DawPort_Outs, port, 0));
        }

        public event EventHandler EditorModeChanged;

        /// <summary>
        /// Holds the enum's default value until the first LED update arrives.
        /// </summary>
        public EditAssignMode EditorMode { get; private set; }

        public void ToggleMode()
        {
            s_trace.TraceEvent(TraceEventType.Information, $"ToggleMode with cur mode {EditorMode}");
            this.m_editAssignModeControl.Send(SwitchValueEventArgs.Press);
            this.m_editAssignModeControl.Send(SwitchValueEventArgs.Release);
        }

        private void InsertParamModeCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is LedValueEventArgs ev)
            {
                // LED on means Param mode and LED off means Insert; the event is raised
                // only on an actual change, so repeated LED updates are ignored.
                EditAssignMode newMode = ev.LedStatus == LedStatus.On ? EditAssignMode.Param : EditAssignMode.Insert;
                s_trace.TraceEvent(TraceEventType.Information, $"InsertParamModeCtrlDisplayChanged with new mode {newMode} cur mode {EditorMode}");
                if (this.EditorMode != newMode)
                {
                    this.EditorMode = newMode;
                    EditorModeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
