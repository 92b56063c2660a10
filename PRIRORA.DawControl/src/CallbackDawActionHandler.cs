/*
 * Keeps callbacks per message and channel for one DAW port and fires them when the port's protocol
 * hands in a message. A registration's behaviour, or the caller's default when it has none,
 * decides whether it fires for messages on its own port (StraightThrough) or only when the DAW's
 * first port receives the message (FirstPortUpdatesAll). The first port then walks every port of
 * its DAW, itself included, through the port manager. A lock guards the registration map, and
 * callbacks run on copies outside it.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// One DAW port's registrations: the callbacks to call when a message arrives for a channel of
    /// the port. A registration with FirstPortUpdatesAll takes its value from the first port of
    /// the DAW, whichever port it is on.
    /// </summary>
    public class CallbackDawActionHandler : IDawActionHandler
    {
        /// <summary>
        /// Behaviour is null when the registrant left the choice to the default that is passed in
        /// at dispatch time.
        /// </summary>
        private class Registration
        {
            public ValueCallback Callback;
            public IncomingMessagePortBehaviour? Behaviour;
        }

        private readonly IManagesDawPorts m_portManager;
        private readonly int m_portNum;
        private readonly object m_lock = new object();
        private readonly Dictionary<ControlMessageAndIndex, List<Registration>> m_registrations = new Dictionary<ControlMessageAndIndex, List<Registration>>();

        public CallbackDawActionHandler(IManagesDawPorts portManager, int portNum)
        {
            m_portManager = portManager;
            m_portNum = portNum;
        }

        /// <summary>
        /// Example: ports 3 and 5 are on one DAW, listed as [3, 5]. A message on port 5 fires only
        /// port 5's StraightThrough callbacks. A message on port 3 fires port 3's StraightThrough
        /// callbacks, then the FirstPortUpdatesAll callbacks of ports 3 and 5.
        /// </summary>
        public void ExecuteAction(DawControlMessage msg, int portChan, DawControlValue value, IncomingMessagePortBehaviour defaultIncomingMessagePortBehaviour)
        {
            var portsOnDaw = m_portManager.GetAllPortsOnSameDawAsPort(m_portNum);
            // An empty port list also counts as first, though the loop below then visits no port,
            // not even this one.
            var isFirstPort = portsOnDaw.Count == 0 || portsOnDaw[0] == m_portNum;
            foreach (var registration in GetRegistrations(msg, portChan))
            {
                if ((registration.Behaviour ?? defaultIncomingMessagePortBehaviour) == IncomingMessagePortBehaviour.StraightThrough)
                {
                    registration.Callback(value);
                }
            }

            if (isFirstPort)
            {
                foreach (var portNum in portsOnDaw)
                {
                    // The port manager may give null for a port; ?. then skips that port.
                    m_portManager.GetCallbackDawActionHandler(portNum)?.ExecuteFirstPortUpdatesAll(msg, portChan, value, defaultIncomingMessagePortBehaviour);
                }
            }
        }

        private void ExecuteFirstPortUpdatesAll(DawControlMessage msg, int portChan, DawControlValue value, IncomingMessagePortBehaviour defaultIncomingMessagePortBehaviour)
        {
            foreach (var registration in GetRegistrations(msg, portChan))
            {
                if ((registration.Behaviour ?? defaultIncomingMessagePortBehaviour) == IncomingMessagePortBehaviour.FirstPortUpdatesAll)
                {
                    registration.Callback(value);
                }
            }
        }

        /// <summary>
        /// Registrations are appended, so registering the same callback twice fires it twice; the
        /// list for a key is created on first use.
        /// </summary>
        public void RegisterCallback(DawControlMessage msg, int portChan, ValueCallback valueCallback, IncomingMessagePortBehaviour? incomingMessagePortBehaviour)
        {
            var key = new ControlMessageAndIndex(msg, portChan);
            lock (m_lock)
            {
                if (!m_registrations.TryGetValue(key, out var registrations))
                {
                    registrations = new List<Registration>();
                    m_registrations.Add(key, registrations);
                }

                registrations.Add(new Registration { Callback = valueCallback, Behaviour = incomingMessagePortBehaviour });
            }
        }

        public void RegisterCallback(DawControlMessage msg, int portChan, PortChanValueCallback portChanValueCallback, IncomingMessagePortBehaviour? incomingMessagePortBehaviour)
        {
            // The wrapper fixes this handler's port number and the registered channel, so the
            // callback learns which port and strip the value came from.
            RegisterCallback(msg, portChan, value => portChanValueCallback(m_portNum, portChan, value), incomingMessagePortBehaviour);
        }

        /// <summary>
        /// A copy, so callbacks run outside the lock and may register more.
        /// </summary>
        private List<Registration> GetRegistrations(DawControlMessage msg, int portChan)
        {
            lock (m_lock)
            {
                return m_registrations.TryGetValue(new ControlMessageAndIndex(msg, portChan), out var registrations)
                    ? registrations.ToList()
                    : new List<Registration>();
            }
        }
    }
}
