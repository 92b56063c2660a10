using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.StatusBarLib {

    ////////////////////////////////////////////////////////////////
    //! The StatusBar Singleton
    /*!
     * The internal workings of the StatusBar.
     */
    public class StatusBar : Singleton<StatusBar> {

        public void Initialise(string name, AssignerRegularity regularity, int regular) {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "Creating StatusBarAssignerFunction with name \"" + name + "\"");
            // The index passed here is always 0. Terminal commands are registered only after the
            // function exists, because they send through it.
            m_statusBarFunc = new(this, name, regularity, regular, 0);
            AddTerminalCommands();
        }

        //! Pass a generic message
        public static void SendMessage(MsgEventArgs msg) {
            Instance.InternalSendMessage(msg);
        }

        //! Pass an info message
        public static void SendInfoMessage(InfoMsgEventArgs statusMsg) {
            Instance.InternalSendMessage(statusMsg);
        }

        //! Pass a warning message
        public static void SendWarningMessage(WarningMsgEventArgs warningMsg) {
            Instance.InternalSendMessage(warningMsg);
        }

        //! Pass an error message
        public static void SendErrorMessage(ErrorMsgEventArgs errorMsg) {
            Instance.InternalSendMessage(errorMsg);
        }

        //! Send a message to the StatusBarAssignerFunction to be delivered to the clients
        private void SendMessageToFunction(MsgEventArgs msg) {
            // Send the message on
            if (m_statusBarFunc != null) {
                m_statusBarFunc.AllSendMessage(msg);
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "StatusBar sending message {0}", msg.Message);
            }
        }

        //! Send a message to clients, and also queue it if we are not yet initialised
        private void InternalSendMessage(MsgEventArgs msg) {
            // Acknowledgements may carry no text, so only other kinds are checked for a blank
            // message.
            if (msg is not AcknowledgeMsgEventArgs /* IsAcknowledge() */) {
                PriroraAssert.Assert(!string.IsNullOrEmpty(msg.Message) && !string.IsNullOrWhiteSpace(msg.Message),
                    "Blank message supplied to StatusBar");
            }

            // Trace messages sent to the StatusBar when in development mode, otherwise debug messages are obstructive
            if (ProcessUtil.IsInDevelopmentMode || (msg is not DebugMsgEventArgs &&
                                                    msg is not DebugErrorMsgEventArgs)) {
                // Errors trace as Error, warnings as Warning, debug as Verbose and everything else
                // as Information. A DebugErrorMsgEventArgs reaches this line only in development
                // mode.
                s_trace.TraceEvent(msg is ErrorMsgEventArgs ? TraceEventType.Error : // IsError()
                    msg is WarningMsgEventArgs /* IsWarning()*/ ? TraceEventType.Warning :
                    msg is DebugMsgEventArgs /* IsDebug()*/ ? TraceEventType.Verbose :
                    TraceEventType.Information, 0, "StatusBar got message {0}", msg.Message);
            }
            
            // Maintain a queue of all messages sent to the StatusBar until Setup() is called
            if (m_shouldQueueMessages) {
                // The queue is bounded at MessageQueueMaxLength and drops the oldest first. With
                // 100 queued, a 101st message evicts the earliest and logs it.
                lock (m_messageQueueLock) {
                    m_messageQueue.Enqueue(msg);
                    // A while loop rather than an if keeps the bound as a hard rule even if the
                    // queue somehow grew past it.
                    while (m_messageQueue.Count > MessageQueueMaxLength) {
                        MsgEventArgs sb = m_messageQueue.Dequeue();
                        s_trace.TraceEvent(TraceEventType.Information, 0, "{0} exceeded, discarding message: {1}",
                            nameof(MessageQueueMaxLength), sb.Message);
                    }
                }
            }

            // Send the message in any case. This will discard the message if
            // there are no clients listening.
            SendMessageToFunction(msg);
        }

        //! Resend all the queued status bar messages
        private void SendAllQueuedMessages() {
            // Each queued message is delivered again even if clients already saw it when first
            // sent, so a display can receive duplicates.
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "StatusBar sending all queued messages");
            // Sending and clearing the flag happen under one lock, so no message can be queued
            // between the replay and the end of queueing.
            lock (m_messageQueueLock) {
                foreach (MsgEventArgs msg in m_messageQueue) {
                    SendMessageToFunction(msg);
                }

                // After the first replay, messages are no longer queued but the existing queue is
                // kept. Later Resend commands and standing queries replay that frozen set.
                m_shouldQueueMessages = false;
            }
        }

        //! Add commands to the terminal for testing
        private void AddTerminalCommands() {
            CmdLevel sbLevel = Interp.Instance.FindOrAddLevel("StatusBar", "Status Bar commands");
            sbLevel.AddCmd(new Cmd("Error",
                "<message> [time] Send an error message to the Status Bar",
                ErrorCmd,
                new MandatoryArgument("mess", "An error message"),
                new OptionalArgument("time", "Time to display message for: Persistent, Short, Standard, Long")));
            sbLevel.AddCmd(new Cmd("Spam", "Generate some spam status messages", SpamCmd));
            sbLevel.AddCmd(new Cmd("Resend", "Resends all the messages in the message queue", ResendCmd));
            sbLevel.AddCmd(new Cmd("ShowQueue", "Display the queued messages", ShowMessageQueueCmd));
        }

        //! Internal terminal commands
        private void ResendCmd() {
            Console.WriteLine("Resending message queue:");
            SendAllQueuedMessages();
        }

        //! Internal terminal commands
        private void ShowMessageQueueCmd() {
            Console.WriteLine("Displaying message queue:");
            lock (m_messageQueueLock) {
                foreach (MsgEventArgs msg in m_messageQueue) {
                    Console.WriteLine("Message at " + msg.Timestamp.ToLongTimeString() + " is '" + msg.Message + "'");
                }
            }
        }

        //! Internal terminal commands
        private void SpamCmd() {
            // Sending exactly MessageQueueMaxLength messages fills the queue, evicting everything
            // older while queueing is still on.
            for (int i = 0; i < MessageQueueMaxLength; i++) {
                SendMessage(new InfoMsgEventArgs($"Spam message number {i}.", MsgAssignerArgs.StatusMessageDuration.Standard));
            }
        }

        //! Internal terminal commands
        private void ErrorCmd(UserArgumentValues args) {
            args.GetValueForArgument("mess", out string message);
            // Without a time argument, the ErrorMsgEventArgs constructor's default duration
            // applies.
            if (args.ArgumentIsPresent("time")) {
                args.GetEnumValueForArgument("time", out MsgAssignerArgs.StatusMessageDuration duration);
                SendMessage(new ErrorMsgEventArgs(message, duration));
            } else {
                SendMessage(new ErrorMsgEventArgs(message));
            }
        }

        //! Assigner function for the StatusBarMessageReporter
        private class StatusBarAssignerFunction : AssignerFunction {
            private readonly StatusBar m_statusBar;

            public StatusBarAssignerFunction(StatusBar statusBar, string name, AssignerRegularity regularity,
                int regular, int index) :
                base(name, regularity, regular, index, DisplayAs.StatusBar) =>
                m_statusBar = statusBar;

            //! Receive a value (the standing query)
            protected internal override void Input(ValueEventArgs e) {
                if (e is BoolValueEventArgs
                        boolValue &&
                    boolValue.BoolValue) {
                    // A true boolean is the standing query from a display, which triggers the
                    // replay of queued messages. False and other values are ignored.
                    m_statusBar.SendAllQueuedMessages();
                }
            }
        }

        private StatusBarAssignerFunction m_statusBarFunc;
        private const int MessageQueueMaxLength = 100;
        private readonly Queue<MsgEventArgs> m_messageQueue = new(MessageQueueMaxLength);
        private readonly object m_messageQueueLock = new();
        private bool m_shouldQueueMessages = true;

        private static readonly SeverityTraceSource s_trace = new(nameof(StatusBar), SourceLevels.Information);
    }
}
