using System;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    /// <summary>
    /// This serves as the handling/access point for a Daw plugin editor pages. It creates the required
    /// objects and functions specific to the Daw, and connects them to each other.
    /// </summary>
    public class PluginParamPageFunctions
    {
        /// <summary>
        /// Holds the allow/disallow logic and scroll left 'button' function
        /// </summary>
        private DisableableSwitch m_pageDownFunction;
        
        /// <summary>
        /// Holds the allow/disallow logic and scroll right 'button' function
        /// </summary>
        private DisableableSwitch m_pageUpFunction;
        
        /// <summary>
        /// This is the function used to display a scribble message that informs of the current page.
        /// If there are no pages available, it indicates this
        /// </summary>
        private readonly ReadonlyStringAssignerFunction m_pageInformationTextFunction;

        /// <summary>
        /// Holds the page information text on the Daw
        /// </summary>
        public FunctionId PageInformationTextFunctionId => m_pageInformationTextFunction.Id;
        
        /// <summary>
        /// Provides access to the page up function's id
        /// </summary>
        public FunctionId PageUpFunctionId => m_pageUpFunction.DisableableFunctionId;

        /// <summary>
        /// Provides access to the page down function's id
        /// </summary>
        public FunctionId PageDownFunctionId => m_pageDownFunction.DisableableFunctionId;

        private static readonly string[] s_csPluginScrollUpLegends =
        {
            "Pg Up",
            "Plugin Pg Up",
        };
        
        private static readonly string[] s_csPluginScrollDownLegends =
        {
            "Pg Down",
            "Plugin Pg Down",
        };

        private static readonly TextValueEventArgs s_noPagesAvailableStrArg =
            new TextValueEventArgs("Page 0 of 0");
        
        
        /// <summary>
        /// Ctor: Creates a PluginParamPageFunctions object with the specified port. It is important that this object is
        /// unique for it's port.
        /// </summary>
        /// <param name="port">The port number of the functions</param>
        public PluginParamPageFunctions(int port)
        {
            // The display, which is then made available as a property along with the functions
            m_pageInformationTextFunction =
                new ReadonlyStringAssignerFunction("HuiPluginEditorPageInformation",
                    AssignerRegularity.DawPort_Outs, port, 0, s_noPagesAvailableStrArg);
        }

        /// <summary>
        /// Provides access to the scroll left and scroll right switches at the right level
        /// for page access. 
        /// </summary>
        public void CreateScrollWrapperFunctions(EncoderDawAssignerFunction huiPluginParamPageScrollFunc)
        {
            // 8000 is 'full' scroll in DAW below, so need to divide by the nominal full turn delta of the
            // scroll function to get the deltas required per tick
            var requiredScrollPerTick = 8000 / huiPluginParamPageScrollFunc.NominalFullTurnDelta;

            // Create the scroll up & down functions. These functions provide the ability to scroll between pages
            // via send/receive events, i.e. not wholly dependent on the DAW functions. THIS IS IMPORTANT as it ensures that
            // the page up/down buttons work correctly regardless of slot selection - i.e. are at correct levels of abstraction/
            // indirection for the operation.
            var huiScrollUpFunction = new DeltaToDeltaSwitch(huiPluginParamPageScrollFunc.Id,
                "PluginScrollUp", requiredScrollPerTick, s_csPluginScrollUpLegends);
            // The same step is used in the negative direction, so up and down scroll by equal
            // amounts.
            var huiScrollDownFunction = new DeltaToDeltaSwitch(huiPluginParamPageScrollFunc.Id,
                "PluginScrollDown", -requiredScrollPerTick, s_csPluginScrollDownLegends);

            // These do nothing but allow enabling/disabling pass-through of events to/from the above functions
            m_pageUpFunction =
                new DisableableSwitch(huiScrollUpFunction.SwitchFunction.Id, "HuiPluginEditorScrollUp");
            // The page buttons target these wrappers, not the scroll switches directly, so
            // navigation can be blocked at the first or last page.
            m_pageDownFunction =
                new DisableableSwitch(huiScrollDownFunction.SwitchFunction.Id, "HuiPluginEditorScrollDown");
        }

        /// <summary>
        /// Called when the Param Pages have altered, either by the plug-in, or in response to the DAW scrolling pages
        /// </summary>
        /// <param name="sender">The ScribbleMessageProcessor instance</param>
        /// <param name="e">EventArgs.Empty</param>
        public void OnParamPageInformationChanged(object sender, EventArgs e)
        {
            // By rights, this should always be the case - don't want just any old Daw object type here...
            if (sender is ScribbleMessageProcessor scribbleProcessor)
            {
                // Pages are counted from 1. A pair of (0, 0) means there are no pages.
                var (currentPageNumber, maxPageNumber) = scribbleProcessor.ParamPageInformation;
                // Paging down needs a lower page to exist, so it is allowed only from page 2
                // upwards.
                if (currentPageNumber > 1)
                {
                    // Passthrough is allowed (not disabled) when there is a page to move to,
                    // otherwise the function is disabled
                    m_pageDownFunction.SetAdaptorInputFunctionDisable(false);
                }
                else
                {
                    m_pageDownFunction.SetAdaptorInputFunctionDisable(true);
                }

                // Paging up is allowed only below the last page. With (0, 0) both directions are
                // disabled.
                if (currentPageNumber < maxPageNumber)
                {
                    m_pageUpFunction.SetAdaptorInputFunctionDisable(false);
                }
                else
                {
                    m_pageUpFunction.SetAdaptorInputFunctionDisable(true);
                }

                // Example: (2, 5) shows "Page 2 of 5". (0, 0) reuses the shared "Page 0 of 0"
                // instance.
                m_pageInformationTextFunction.SendValue(currentPageNumber == 0 && maxPageNumber == 0
                    ? s_noPagesAvailableStrArg
                    : new TextValueEventArgs($"Page {currentPageNumber} of {maxPageNumber}"));
            }
        }

    }
}
