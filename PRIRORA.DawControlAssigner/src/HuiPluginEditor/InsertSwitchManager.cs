/*
 * Creates LED-switch DAW functions for plugin insert switches. All of them report their switch
 * down and up events through one shared notifier manager, which forwards them to a single
 * Insert.InputNotify function on the given DAW port. AddInsertFunction also builds a
 * TwoToOneSwitch around each new function.
 */
namespace PRIRORA.DawControlAssigner.HuiPluginEditor
{
    using System.Collections.Generic;
    using DawAssignerFunctions;
    using PRIRORA.AssignerLib.Adaptors;
    using PRIRORA.DawControl;
    using PRIRORA.NetworkTypes;

    public class InsertSwitchManager
    {
        private readonly SwitchInputNotifierManager m_insertSwitchInputNotifierManager;

        /// <summary>
        /// One id is shared by every switch built here; its regularity combines the SystemWide,
        /// Private and Global flags.
        /// </summary>
        private static readonly FunctionId s_ledOnFunctionId = new FunctionId("LedOn", AssignerRegularity.SystemWide | AssignerRegularity.Private | AssignerRegularity.Global, 0, 0);

        public InsertSwitchManager(int dawPort)
        {
            this.m_insertSwitchInputNotifierManager =
                new SingleFunctionSwitchInputNotifierManager(new[] { SwitchEventType.SwDown, SwitchEventType.SwUp });
            this.m_insertSwitchInputNotifierManager.AddInputNotifierFunction(
                new SwitchValueSenderAssignerFunction(new FunctionId("Insert.InputNotify", AssignerRegularity.DawPort_Outs, dawPort, 0)));
        }

        public DawAssignerFunction AddInsertFunction(
            string functionName,
            AssignerRegularity regularity,
            int regular,
            int index,
            IReadOnlyList<string> legends,
            DawControlMessage dawControlMessage,
            string singlePressWrapperFunctionName)
        {
            // Each function receives the shared notifier manager, so every insert function reports
            // into the same Insert.InputNotify function.
            var ledSwitchDawAssignerFunction = new InputNotifierSwitchLedDawAssignerFunction(new FunctionId(functionName, regularity, regular, index), legends, dawControlMessage, this.m_insertSwitchInputNotifierManager);

            // Links the new function's id, the shared LedOn id, and a wrapper id built from
            // singlePressWrapperFunctionName with the same regularity, regular and index; single
            // and long presses both forward values to input and output.
            var twoToOneSwitch = new TwoToOneSwitch(
                    ledSwitchDawAssignerFunction.Id,
                    s_ledOnFunctionId,
                    new FunctionId(singlePressWrapperFunctionName, regularity, regular, index),
                    ledSwitchDawAssignerFunction.Id,
                    singlePressFunctionType: TwoToOneSwitch.FunctionType.ForwardValuesToInputOutput,
                    longPressFunctionType: TwoToOneSwitch.FunctionType.ForwardValuesToInputOutput);
            return ledSwitchDawAssignerFunction;
        }
    }
}
