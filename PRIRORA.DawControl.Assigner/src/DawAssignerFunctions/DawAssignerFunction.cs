/*
 * Provides the shared plumbing for assigner functions that exchange one or more DAW control
 * messages with a DAW. The constructor turns the send and receive flags into the base input and
 * output validity, and it builds a DawControlMessageHandler for the primary message;
 * AddAdditionalMessageHandler can add more. Values from the DAW flow from a handler's
 * InputReceived event through DawInputReceived to the subclass's ProcessDawInput. Outgoing values
 * go through SendToDaw, which looks up the handler registered for sending that message. Displays
 * show the subclass's default value until DAW input arrives, and ResetToDefaultValue restores that
 * state.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Base class for all DAW control functions.
    /// </summary>
    public abstract class DawAssignerFunction : DisableableAssignerFunction
    {
        /// <summary>
        /// Used by the SendToDaw overloads that take no message argument.
        /// </summary>
        private readonly DawControlMessage m_primaryDawControlMessage;
        /// <summary>
        /// Both port behaviours are passed to every handler this function creates, including
        /// handlers added later with AddAdditionalMessageHandler.
        /// </summary>
        private readonly OutgoingMessagePortBehaviour? m_outgoingMessagePortBehaviour;
        private readonly IncomingMessagePortBehaviour? m_incomingMessagePortBehaviour;
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawAssignerFunction");

        /// <summary>
        /// Holds only the handlers registered for sending. Registering the same message for sending
        /// a second time makes Dictionary.Add throw an ArgumentException.
        /// </summary>
        private readonly Dictionary<DawControlMessage, DawControlMessageHandler> m_outgoingMessageHandlers =
            new Dictionary<DawControlMessage, DawControlMessageHandler>();

        /// <summary>
        /// True if any registered message receives from the DAW. It is only ever widened by OR, so
        /// adding a send-only message never clears it.
        /// </summary>
        private bool m_receivesFromDaw;

        /// <summary>
        /// Set by the first DAW input and cleared by ResetToDefaultValue. While it is set, a change
        /// to the default value is not shown on the displays.
        /// </summary>
        private bool m_dawInputReceived;

        /// <summary>
        /// sendsToDaw sets the base input validity, because assigner input is what gets sent to the
        /// DAW. receivesFromDaw sets the output validity, because DAW values are what get shown.
        /// </summary>
        protected DawAssignerFunction(FunctionId functionId, string[] legends, DisplayAs displayAs,
            DawControlMessage dawControlMessage, bool sendsToDaw, bool receivesFromDaw,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null) :
            base(functionId, displayAs, null,
                sendsToDaw ? InputValidity.IsValid : InputValidity.Unavailable,
                receivesFromDaw ? OutputValidity.IsValid : OutputValidity.Unavailable,
                DisplayUnits.Default, LedColourType.None)
        {
            AddLegends(legends);
            m_primaryDawControlMessage = dawControlMessage;
            m_outgoingMessagePortBehaviour = outgoingMessagePortBehaviour;
            m_incomingMessagePortBehaviour = incomingMessagePortBehaviour;

            m_receivesFromDaw = receivesFromDaw;
            m_dawInputReceived = false;

            // The handler works out its port and channel from this function's Regularity and
            // Regular.
            CreateDawControlMessageHandler(dawControlMessage, sendsToDaw, receivesFromDaw);
        }

        public void AddAdditionalMessageHandler(DawControlMessage dawControlMessage, 
            bool sendsToDaw, bool receivesFromDaw)
        {
            // Receiving is ORed in, so a function that already receives keeps doing so.
            m_receivesFromDaw |= receivesFromDaw;
            CreateDawControlMessageHandler(dawControlMessage, sendsToDaw, receivesFromDaw);
        }

        private void CreateDawControlMessageHandler(DawControlMessage dawControlMessage,
            bool sendsToDaw, bool receivesFromDaw)
        {
            // The handler registers itself with the port's callback handler while it is being
            // constructed. This happens even when the message neither sends nor receives, in which
            // case the handler is not stored here.
            var dawControlMessageHandler = new DawControlMessageHandler(dawControlMessage,
                Regularity, Regular, m_outgoingMessagePortBehaviour, m_incomingMessagePortBehaviour);
            if (receivesFromDaw)
            {
                dawControlMessageHandler.InputReceived += DawInputReceived;
            }

            if (sendsToDaw)
            {
                m_outgoingMessageHandlers.Add(dawControlMessage, dawControlMessageHandler);
            }
        }

        /// <summary>
        /// Clears the received flag so that later default-value changes reach the displays again.
        /// The default is pushed immediately only for functions that receive from the DAW.
        /// </summary>
        public virtual void ResetToDefaultValue()
        {
            m_dawInputReceived = false;

            if (m_receivesFromDaw)
            {
                ApplyDefaultValue();
            }
        }

        /// <summary>
        /// Subclasses call this after their default changes. It does nothing once the DAW has
        /// supplied a value, so a live DAW value is not overwritten by the default.
        /// </summary>
        protected void UpdateOnDefaultValueChange()
        {
            if (!m_dawInputReceived)
            {
                ApplyDefaultValue();
            }
        }

        /// <summary>
        /// Subclasses whose defaults can be applied must override this. The base asserts and
        /// returns null.
        /// </summary>
        protected virtual ValueEventArgs GetDefaultValue()
        {
            PriroraAssert.Assert(false,
                "DawAssignerFunction.GetDefaultValue() must be overridden for objects which call it.");
            return null;
        }

        private void ApplyDefaultValue()
        {
            SendToDisplays(GetDefaultValue());
        }

        /// <summary>
        /// The flag is set before the subclass processes the value, so any default-value change
        /// made during processing is already suppressed.
        /// </summary>
        private void DawInputReceived(object sender, DawInputEventArgs dawInputEventArgs)
        {
            m_dawInputReceived = true;

            ProcessDawInput(dawInputEventArgs.DawControlMessageType, dawInputEventArgs.Value);
        }

        /// <summary>
        /// The message type is passed in so that a function with additional handlers can tell which
        /// message the value belongs to.
        /// </summary>
        protected virtual void ProcessDawInput(DawControlMessage dawControlMessage,
            DawControlValue valueToProcess)
        {
            PriroraAssert.Assert(false,
                "DawAssignerFunction.ProcessDawInput() must be overridden for objects which accept DAW input.");
        }

        protected override void Input(ValueEventArgs e)
        {
            PriroraAssert.Assert(false,
                "DawAssignerFunction.Input() must be overridden for objects which accept input from the assigner.");
        }

        protected void SendToDaw(DawControlValue newDawValue, out bool? tallyExpected)
        {
            SendToDaw(m_primaryDawControlMessage, newDawValue, out tallyExpected);
        }

        protected void SendToDaw(DawControlValue newDawValue)
        {
            SendToDaw(newDawValue, out bool? _);
        }

        /// <summary>
        /// If the message was not registered for sending, nothing is sent, tallyExpected is false
        /// and an error is traced. Otherwise the tally expectation comes from
        /// DawControlManager.SendMessage.
        /// </summary>
        protected void SendToDaw(DawControlMessage dawControlMessage, DawControlValue newDawValue, out bool? tallyExpected)
        {
            if (m_outgoingMessageHandlers.TryGetValue(dawControlMessage,
                out DawControlMessageHandler dawControlMessageHandler))
            {
                dawControlMessageHandler.SendMessage(newDawValue, out tallyExpected);
            }
            else
            {
                tallyExpected = false;

                s_trace.TraceEvent(TraceEventType.Error,
                    "SendToDaw Requested for {0} but {1} hasn't been registered for sending.", Id, dawControlMessage);
            }
        }
    }
}
