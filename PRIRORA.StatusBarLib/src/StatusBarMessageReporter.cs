using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.StatusBarLib {
    //! A message display that sends user messages to the status bar
    public class StatusBarMessageDisplay : IUserMessageDisplay {

        void IUserMessageDisplay.DisplayUserMessage(MsgEventArgs m) {
            // Every user message goes into the StatusBar singleton and is subject to its queueing
            // and blank-text assertion.
            StatusBar.SendMessage(m);
        }
    }


    ////////////////////////////////////////////////////////////////
    //! The StatusBarMessageReporter
    public class StatusBarMessageReporter : Singleton<StatusBarMessageReporter> {
        public void Init() {
            // Input function from the StatusBar. This makes sure we receive messages from the functions.
            // This Control is EveryFrame as it has a standing query, so that it 
            // can ask for the messages from the functions
            AutoEventAssignerControl control = new( "StatusBarReporterControl", AssignerRegularity.EveryFrameSometimes);
            // The reporter control is bound to a local "StatusBarListener" function. The listener
            // client below feeds that function with messages wrapped as values.
            Assigner.TheAssigner.AssignById(control,
                new NetworkFunctionId("StatusBarListener", AssignerRegularity.Sometimes, 0, 0,
                    AssignerFunctionLocation.Local));
            
            // Create a client that passes them on the the reporter input function
            // This one has AssignById( 3,0) as it doesn't need a standing query, and doesn't send any messages
            StatusBarListenerControl client_control = new("StatusBarListenerControl", control);
            // OnChange regularity is enough here because this client only receives messages from
            // "Combined Status". It doesn't issue the standing query.
            Assigner.TheAssigner.AssignByName(client_control, "Combined Status", AssignerRegularity.OnChange, 0, 0);
        }

        //! Listens for the StatusBar messages, and passes them to the reporter control
        private class StatusBarListenerControl : AssignerControl {
            private readonly AssignerControl m_reporterControl;

            public StatusBarListenerControl(string controlName, AssignerControl reporterControl) :
                base(controlName, AssignerRegularity.EveryFrameSometimes) =>
                m_reporterControl = reporterControl;

            //! Just re-send the message
            public override void DisplayMessage(MsgEventArgs m) {
                // Null messages are dropped rather than wrapped and forwarded.
                if (m != null) {
                    m_reporterControl.Send(new MsgValueEventArgs(m));
                }
            }

            /// <summary>
            /// Value events are ignored. Only messages are forwarded.
            /// </summary>
            public override void Display(ValueEventArgs e) {
            }

            public override void Prepare(PrepareEventArgs e) {
            }
        }
    }
}
