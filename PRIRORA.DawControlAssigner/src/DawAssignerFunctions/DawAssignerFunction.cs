/*
 * Bridges control-surface functions and a DAW. The constructor registers a handler for one primary
 * DAW control message, and AddAdditionalMessageHandler can register more. Handlers flagged for
 * receiving forward each DAW value through DawInputReceived to the overridable ProcessDawInput and
 * record that the DAW has supplied a value. Handlers flagged for sending are stored by message so
 * SendToDaw can find them. Until DAW input arrives, the value from GetDefaultValue is what reaches
 * the displays, and ResetToDefaultValue clears the received flag so the default applies again.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public abstract class DawAssignerFunction : DisableableAssignerFunction
    {
        private readonly DawControlMessage m_primaryDawControlMessage;
        private readonly OutgoingMessagePortBehaviour? m_outgoingMessagePortBehaviour;
        private readonly IncomingMessagePortBehaviour? m_incomingMessagePortBehaviour;

        /// <summary>
        /// Holds only the handlers registered for sending, keyed by message. Dictionary.Add throws
        /// if the same message is registered for sending twice, for example when
        /// AddAdditionalMessageHandler repeats the primary message with sendsToDaw true.
        /// </summary>
        private readonly Dictionary<DawControlMessage, DawControlMessageHandler> m_outgoingMessageHandlers =
            new Dictionary<DawControlMessage, DawControlMessageHandler>();

        /// <summary>
        /// True if the primary handler or any additional handler receives from the DAW. After
        /// construction it can only turn on, never off, and it decides whether ResetToDefaultValue
        /// pushes the default to the displays.
        /// </summary>
        private bool m_receivesFromDaw;
        /// <summary>
        /// Set by every DAW input and cleared by ResetToDefaultValue. While it is set,
        /// UpdateOnDefaultValueChange leaves the DAW-supplied display value in place.
        /// </summary>
        private bool m_dawInputReceived;
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawAssignerFunction");

        /// <summary>
        /// sendsToDaw maps to InputValidity Valid or Ignore on the base, and receivesFromDaw maps
        /// to OutputValidity Output or Ignore. These flags describe the primary message only.
        /// </summary>
        protected DawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, DisplayAs displayAs, DawControlMessage dawControlMessage,
                                      bool sendsToDaw, bool receivesFromDaw, OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
                                      IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId, displayAs, null, 
                sendsToDaw ? InputValidity.Valid : InputValidity.Ignore, 
                receivesFromDaw ? OutputValidity.Output : OutputValidity.Ignore)
        {
            AddLegends(legends);

            m_primaryDawControlMessage = dawControlMessage;
            m_outgoingMessagePortBehaviour = outgoingMessagePortBehaviour;
            m_incomingMessagePortBehaviour = incomingMessagePortBehaviour;
            m_receivesFromDaw = receivesFromDaw;
            m_dawInputReceived = false;

            // Runs last because CreateDawControlMessageHandler reads the port behaviour fields
            // assigned above.
            CreateDawControlMessageHandler(dawControlMessage, sendsToDaw, receivesFromDaw);
        }

        public void AddAdditionalMessageHandler(DawControlMessage dawControlMessage, bool sendsToDaw, bool receivesFromDaw)
        {
            // The OR keeps the flag set once any handler receives, so adding a send-only handler
            // cannot switch default handling off.
            m_receivesFromDaw |= receivesFromDaw;
            CreateDawControlMessageHandler(dawControlMessage, sendsToDaw, receivesFromDaw);
        }

        private void CreateDawControlMessageHandler(DawControlMessage dawControlMessage, bool sendsToDaw, bool receivesFromDaw)
        {
            // Every handler shares the constructor's port behaviours and this function's
            // regularity settings.
            var handler = new DawControlMessageHandler(dawControlMessage, Regularity, Regular, m_outgoingMessagePortBehaviour, m_incomingMessagePortBehaviour);
            if (receivesFromDaw)
            {
                // this is a bit slow, but uses the existing DawControlMessageHandler model and avoids a round trip back through DawAssignerSubsystem
                handler.InputReceived += DawInputReceived;
            }
            if (sendsToDaw)
            {
                m_outgoingMessageHandlers.Add(dawControlMessage, handler);
            }
        }

        /// <summary>
        /// A send-only function only clears the flag here. Nothing is shown on its displays,
        /// because none of its handlers can ever overwrite them.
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
        /// Intended for subclasses whose default changes at run time. The new default is shown only
        /// while no DAW value has arrived since the last reset.
        /// </summary>
        protected void UpdateOnDefaultValueChange()
        {
            if (!m_dawInputReceived)
            {
                ApplyDefaultValue();
            }
        }

        /// <summary>
        /// The base version asserts and returns null. Any subclass that receives from the DAW, or
        /// that calls UpdateOnDefaultValueChange, must override it.
        /// </summary>
        protected virtual ValueEventArgs GetDefaultValue()
        {
            PriroraAssert.Assert(false, "DawAssignerFunction.GetDefaultValue() must be overridden for objects which call it.");
            return null;
        }

        private void ApplyDefaultValue()
        {
            SendToDisplays(GetDefaultValue());
        }

        /// <summary>
        /// Subscribed for every receiving handler, primary or additional. The flag is set before
        /// processing, so a default change raised during ProcessDawInput is ignored.
        /// </summary>
        private void DawInputReceived(object sender, DawInputEventArgs dawInputEventArgs)
        {
            m_dawInputReceived = true;
            ProcessDawInput(dawInputEventArgs.DawControlMessageType, dawInputEventArgs.Value);
        }

        protected virtual void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            PriroraAssert.Assert(false, "DawAssignerFunction.ProcessDawInput() must be overridden for objects which accept DAW input.");
        }

        protected internal override void Input(ValueEventArgs e)
        {
            PriroraAssert.Assert(false, "DawAssignerFunction.Input() must be overridden for objects which accept input from the assigner.");
        }

        /// <summary>
        /// Uses the message passed to the constructor. It fails with a logged error if that message
        /// was not registered for sending.
        /// </summary>
        protected void SendToDaw(DawControlValue newDawValue, out bool? tallyExpected)
        {
            SendToDaw(m_primaryDawControlMessage, newDawValue, out tallyExpected);
        }

        protected void SendToDaw(DawControlValue newDawValue)
        {
            SendToDaw(newDawValue, out var _);
        }

        /// <summary>
        /// tallyExpected comes from the handler. It is false when the message was not registered
        /// for sending, for example a function built with sendsToDaw false.
        /// </summary>
        protected void SendToDaw(DawControlMessage dawControlMessage, DawControlValue newDawValue, out bool? tallyExpected)
        {
            if (m_outgoingMessageHandlers.TryGetValue(dawControlMessage, out var messageHandler))
            {
                messageHandler.SendMessage(newDawValue, out tallyExpected);
            }
            else
            {
                tallyExpected = false;
                s_trace.TraceEvent(TraceEventType.Error, 0, "SendToDaw Requested for {0} but {1} hasn't been registered for sending.", Id, dawControlMessage);
            }
        }
    }
}
