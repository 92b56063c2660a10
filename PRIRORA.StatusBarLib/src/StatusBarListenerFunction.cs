using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.StatusBarLib {
    ////////////////////////////////////////////////////////////////
    //! The "StatusBarListener" function the StatusBarMessageReporter sends to
    /*!
     * In this console program the status bar is the console: each message the reporter passes
     * on is written there with its kind.
     */
    public class StatusBarListenerFunction : AssignerFunction {
        public StatusBarListenerFunction() :
            base("StatusBarListener", AssignerRegularity.Sometimes, 0, 0, DisplayAs.StatusBar) {
        }

        protected internal override void Input(ValueEventArgs e) {
            if (e is MsgValueEventArgs msgValue && msgValue.Message != null) {
                Console.WriteLine("[{0}] {1}", msgValue.Message.GetType().Name.Replace("MsgEventArgs", string.Empty), msgValue.Message.Message);
            }
        }
    }
}
