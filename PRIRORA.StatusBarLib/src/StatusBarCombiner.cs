using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.StatusBarLib {
    //! The StatusBarCombiner
    /*!
         * Combines the status bars. Typically the status bar function list
         * will look like...
         * 
         * Function 160, V Status Bar
         *   First Status Bar Function 161
         *   Second Status Bar Function 162
         * Function 170, Status Bar Combiner, Combiner Of 160, 161, 162
         * 
         * Sending a standing query to Function 170 will cause Functions 161 and 162 to
         * send their text messages to 160. New messages work their way from 161 and 162
         * to 160 but not the other way around.
         */
    public class StatusBarCombiner {

        private class StatusBarCombinerControl : AssignerControl {
            private readonly StatusBarCombinerFunction m_combinerFunc;
            /// <summary>
            /// Shared across all instances, so every control gets a distinct regular number,
            /// starting at 1 and increasing per control created.
            /// </summary>
            private static int s_reg = 1;

            public StatusBarCombinerControl(StatusBarCombinerFunction combinerFunc) :
                base("Status Bar Combiner", AssignerRegularity.EveryFrameSometimes, s_reg++) =>
                m_combinerFunc = combinerFunc;

            //! A message from the status bar function
            public override void DisplayMessage(MsgEventArgs m) {
                // Messages flow only upward, from a bar function through its control to the
                // combined function. Nothing is sent back down.
                m_combinerFunc.AllSendMessage(m);
            }

            //! Ignore the value event args
            public override void Display(ValueEventArgs e) {
            }

            public override void Prepare(PrepareEventArgs e) {
                // Each prepare re-requests messages, so a bar function that starts late still
                // replays its queue to the combiner.
                RequestMessagesFromStatusBar();
            }

            public void RequestMessagesFromStatusBar() => Send(BoolValueEventArgs.True);
        }

        //! Assigner function for the StatusBarMessageReporter
        private class StatusBarCombinerFunction : AssignerFunction {
            public StatusBarCombinerFunction(FunctionId combinerFuncId) :
                base(combinerFuncId, DisplayAs.StatusBar) {
            }

            //! Receive a value (the standing query)
            protected internal override void Input(ValueEventArgs e) {
                // Only a true boolean counts as a standing query. Anything else is ignored.
                if (e is not BoolValueEventArgs boolValue ||
                    !boolValue.BoolValue)
                    return;

                // The list is static, so a query to any combiner asks the bars of every combiner
                // ever constructed. This can make other combiners emit duplicate messages.
                foreach (StatusBarCombinerControl combiner in s_combinerControls) {
                    combiner.RequestMessagesFromStatusBar();
                }
            }
        }

        private static readonly List<StatusBarCombinerControl> s_combinerControls = new();


        //! Construct the combiner
        public StatusBarCombiner(FunctionId combinerFuncId, params NetworkFunctionId[] barFuncs) {
            StatusBarCombinerFunction combinerFuncImpl = new(combinerFuncId);
            // With no bar ids, the function is still created but gets no controls and never
            // receives messages.
            foreach (FunctionId barFunc in barFuncs) {
                // Controls are all 0...
                StatusBarCombinerControl control = new(combinerFuncImpl);
                // The control is added to the list before assignment, so a standing query arriving
                // during assignment already reaches it.
                s_combinerControls.Add(control);
                Assigner.TheAssigner.AssignById(control, barFunc);
            }
        }
    }
}
