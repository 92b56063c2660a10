using PRIRORA.AssignerLib;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.DawControlAssigner.HuiPluginEditor;
using PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;


namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    /// <summary>
    /// This serves as the handling/access point for a Daw plugin editor. It creates the required
    /// objects and functions specific to the Daw, and connects them to each other.
    /// </summary>
    public class PluginEditorFunctions
    {
        /// <summary>
        /// The slot access functionality
        /// </summary>
        public PluginSlotAccessController SlotAccess { get; }
        
        /// <summary>
        /// The scribble text processing object
        /// </summary>
        public ScribbleMessageProcessor ScribbleProcessor { get; }
        
        /// <summary>
        /// The scribble text related functions
        /// </summary>
        public EditorScribbleFunctions ScribbleFunctions { get; }

        /// <summary>
        /// The page related functions
        /// </summary>
        public PluginParamPageFunctions ParamPageFunctions { get; }

        private readonly AltWindowController m_altWindowController;
        private readonly int m_midiPortNumber;
        
        /// <summary>
        /// Ctor: Creates a PluginEditorFunctions object with the specified port. It is important that this object is
        /// unique for it's port.
        /// </summary>
        /// <param name="midiPort">The port number of the functions</param>
        /// <param name="pluginScrollFunction">The port's plugin scroll V-Pot function, which the page up/down switches scroll</param>
        /// <param name="longPluginNameLength">The length of the long plugin name</param>
        /// <param name="shortPluginNameLength">The length of the short plugin name</param>
        public PluginEditorFunctions(int midiPort, EncoderDawAssignerFunction pluginScrollFunction, int longPluginNameLength, int shortPluginNameLength = 0)
        {
            m_midiPortNumber = midiPort;

            // Create the required objects
            // First, the objects that are, for the most part, independent of the Daw and facilitate the basic 
            // plug-in editing mode
            m_altWindowController = new AltWindowController(midiPort);

            // One mode controller is shared by the scribble processor and slot access, so both see
            // the same Param or Insert state.
            var modeController = new EditAssignModeController(midiPort);

            // Create the special message function first, so can be passed in to the Scribble object, which then
            // uses it to provide special message handling
            var specialMsgFunction = new ReadonlyLedAssignerFunction("HuiPluginIsShowingSpecialMessages",
                AssignerRegularity.DawPort_Outs, midiPort, 0, LedStatus.Off);

            // The scribble functions
            ScribbleFunctions = new EditorScribbleFunctions(midiPort, specialMsgFunction, longPluginNameLength, shortPluginNameLength);
            // Depends on ScribbleFunctions, so it must be created after it.
            ScribbleProcessor = new ScribbleMessageProcessor(midiPort, modeController, ScribbleFunctions);

            // The Slot Access Functions
            SlotAccess = new PluginSlotAccessController(midiPort, m_altWindowController,
                modeController, ScribbleProcessor);

            // Page part - these functions manage the pages available for Insert mode and Param mode displays
            ParamPageFunctions = new PluginParamPageFunctions(midiPort);
            // The page functions are subscribed to page changes so the page buttons and text
            // follow the scribble processor. Their scroll wrappers are created first, as the
            // handler enables and disables them.
            ParamPageFunctions.CreateScrollWrapperFunctions(pluginScrollFunction);
            ScribbleProcessor.ParamPageInformationChanged += ParamPageFunctions.OnParamPageInformationChanged;

            // This must run after SlotAccess and ScribbleFunctions are created, because it
            // subscribes to the first and reads an id from the second.
            AddSpecialMessageTextHandler();
        }

        /// <summary>
        /// Adds a handler to ensure the daw is in editor construct mode when the editor application is
        /// requesting the specific function that indicates this.
        /// </summary>
        /// <param name="pluginModeActivatedFunctionId">The function indicating that the editor mode is active</param>
        public void AddPluginEditorActivator(FunctionId pluginModeActivatedFunctionId)
        {
            // The activator is kept alive only by its event subscriptions. Calling this more than
            // once creates several activators, each of which sends its own pan-mode press.
            var editorActivator = new PluginEditorActivator(m_midiPortNumber, m_altWindowController, pluginModeActivatedFunctionId);
            editorActivator.EditorModeActiveChanged += SlotAccess.OnEditorModeActiveChanged;
        }

        private void AddSpecialMessageTextHandler()
        {
            // Listens for special messages so that slot memory can be cleared while a session is
            // loading.
            var f = new AutoEventAssignerControl("HuiPluginEditor.SpecMsgListener");
            f.DisplayChanged += SlotAccess.OnSpecialMessageChanged;
            Assigner.TheAssigner.AssignById(f.Id, ScribbleFunctions.SpecialMessageStringFunctionId);
        }
    }
}
