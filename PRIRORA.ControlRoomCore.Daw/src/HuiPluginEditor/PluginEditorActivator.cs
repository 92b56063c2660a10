using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;


namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    /// <summary>
    /// Connection to the PAN_MODE_LED function in the DAW, and to the generic PAN_MODE switch, both in HUI mode
    /// The PAN_MODE_LED is the AND of when the plugin editor (ALT Window for PT), mix window, and automation
    /// modes are active.
    /// Therefore, when the PAN_MODE_LED is on, all of these are active, and we know we are in the plug-in
    /// editor as the plug-in editor has been requested. Therefore, in response to the PAN_MODE_LED being on,
    /// we send a button press of the regular PAN_MODE to the DAW, which returns the daw to it's normal mode 
    /// with the original plug-in editor (Alt Window for PT) state (i.e. on, in our case), and the regular 
    /// daw mode is restored.
    /// </summary>
    public class PluginEditorActivator
    {
        /// <summary>
        /// The editor mode (mix window, automation, plug-in window editor modes - in DAW terms it Editor mode active if all these modes
        /// are on) has changed due to DAW user input
        /// </summary>
        public event EventHandler<BoolValueEventArgs> EditorModeActiveChanged;

        private readonly AltWindowController m_altWindowController;
        private readonly AutoEventAssignerControl m_panActivatorCtrl;

        /// <summary>
        /// Ctor: Creates the function and monitors it's control's DisplayChanged event, in order to watch for user changes and process
        /// them accordingly. 
        /// </summary>
        /// <param name="midiPort">The port number of the functions</param>
        /// <param name="altWindowController">Allows us to make sure the plugin window state is as expected</param>
        /// <param name="pluginModeActivatedFunctionId">The function indicating that the editor mode is active</param>
        public PluginEditorActivator(int midiPort, AltWindowController altWindowController, FunctionId pluginModeActivatedFunctionId)
        {
            // Stored but not read by any code shown here.
            m_altWindowController = altWindowController;
            var editorActiveCtrl = new AutoEventAssignerControl();
            
            editorActiveCtrl.DisplayChanged += EditorActiveCtrlDisplayChanged;
            
            Assigner.TheAssigner.AssignById(editorActiveCtrl, pluginModeActivatedFunctionId);

            m_panActivatorCtrl = new AutoEventAssignerControl();
            // This is assigned by control id, unlike the editor-active control, which is assigned
            // by the control object itself.
            Assigner.TheAssigner.AssignById(m_panActivatorCtrl.Id, new FunctionId("PressRelease.ActivatePanMode",
                AssignerRegularity.DawPort_Outs, midiPort, 0));
        }

        /// <summary>
        /// Called in response to ValueChanged for the LED function in the DAW - True is editor mode active, false otherwise
        /// </summary>
        /// <param name="sender">Sender control</param>
        /// <param name="e">New value</param>
        private void EditorActiveCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is LedValueEventArgs ledValue)
            {
                // Only the On state triggers the pan-mode press. Off is only reported onwards to
                // listeners.
                var editorIsNowActive = ledValue.LedStatus == LedStatus.On;
                // The pan-mode press is sent before listeners are notified, so they see the event
                // after the DAW has already been asked to restore its normal mode.
                EditorActiveStateChanged(editorIsNowActive);
                EditorModeActiveChanged?.Invoke(this, BoolValueEventArgs.GetBoolValueEventArgs(editorIsNowActive));
            }
        }
        
        /// <summary>
        /// Called when the editor mode is received from the Daw
        /// </summary>
        /// <param name="editorIsNowActive">true if the editor mode is active</param>
        private void EditorActiveStateChanged(bool editorIsNowActive)
        {
            if (editorIsNowActive)
            {
                // Only a press is sent, with no release. The "PressRelease." function this control
                // is assigned to appears to expand a press into a full click.
                m_panActivatorCtrl.Send(SwitchValueEventArgs.Press);
            }
        }
    }
}
