#if LGXBUILD
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.EvratixComms;
using PRIRORA.CyrefenProperties;
using PRIRORA.UtilsLib.Hashing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib;


namespace PRIRORA.PropertyNotification
{
    public sealed class NotificationManager : Singleton<NotificationManager>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NotificationManager");

        private class ReferenceCountedRemoteConnectionListing
        {
            public ReferenceCountedRemoteConnectionListing(RemoteConnection remoteConn)
            {
                RemoteConn = remoteConn;
                m_count = 1;
            }

            public RemoteConnection RemoteConn { get; }


            public void IncrementListenerCount()
            {
                ++m_count;
            }

            public void DecrementListenerCount()
            {
                --m_count;
            }

            public bool HasReferences()
            {
                return m_count > 0;
            }


            private int m_count;
        }

        private int m_viewModelVersion;
        private readonly Dictionary<long, PropertyRegistration> m_availableProperties = new Dictionary<long, PropertyRegistration>();
        private readonly Dictionary<long, MethodRegistration> m_availableMethods = new Dictionary<long, MethodRegistration>();
        private readonly VersionMapper m_versionMapper = new VersionMapper();
        private readonly object m_propertyRegistrationLock = new object();
        private readonly object m_methodRegistrationLock = new object();

        private class PropertyRegistration
        {
            public PropertyRegistration(BaseCyrefenProperty cyrefenProperty)
            {
                CyrefenProperty = cyrefenProperty;
                Listeners = new Dictionary<int, ReferenceCountedRemoteConnectionListing>();
            }
            
            public BaseCyrefenProperty CyrefenProperty { get; }
            public Dictionary<int, ReferenceCountedRemoteConnectionListing> Listeners { get; }
        }

        private class MethodRegistration
        {
            public MethodRegistration(Action theAction)
            {
                TheAction = theAction;
            }

            public Action TheAction { get; }
        }

        public NotificationManager()
        {
            InitCommands();
            BaseCyrefenProperty.ChangeNotified += CyrefenPropertyChangeNotified;
        }

        private void CyrefenPropertyChangeNotified(object sender, EventArgs e)
        {
            NotifyListeners((BaseCyrefenProperty) sender);
        }



        private void InitCommands()
        {
            var cmdLevel = Interp.Instance.FindOrAddLevel("NotificationManager", "Access to Notification Manager commands.");
            
            cmdLevel.AddCmd(
                new Cmd("ListAllProperties", "[Options] Lists all the properties that have been" +
                                             " registered as 'connectable', alongside the unique identifiers" +
                                             " of listeners registered against them",
                ListRegistrablePropertiesCmd, 
                new SwitchValueArgument('n', "partName", "Part of name to match"),
                new SwitchArgument('u', "inUse", "Just show in use properties")));

            cmdLevel.AddCmd(new Cmd("ListUnusedProperties", "Lists the properties that have no registrations" +
                                                            " against them",
                ListUnusedRegistrablePropertiesCmd));
            
            cmdLevel.AddCmd(
                new Cmd("ListMethods", "[Options] List all the available methods which a remote can call",
                ListMethodsCmd,
                new OptionalArgument("partName", "Part of the name to match")
                ));
        }

        public void SetViewModelVersion(int viewModelVersion)
        {
            m_viewModelVersion = viewModelVersion;
        }
        
        public void RegisterProperty(BaseCyrefenProperty cyrefenProperty, VmPath path)
        {
            lock (m_propertyRegistrationLock)
            {
                cyrefenProperty.Id = path.GetHash();

                if (!m_availableProperties.ContainsKey(cyrefenProperty.Id))
                {
                    //add it to our core dict:
                    var newReg = new PropertyRegistration(cyrefenProperty);

                    // add an entry for the listeners
                    m_availableProperties.Add(cyrefenProperty.Id, newReg);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Attempt to add duplicate property hash - possible hash collision for hashcode '{0}'" +
                        " - generated from string '{1}'",
                        cyrefenProperty.Id, path);
                }
            }
        }

        public void UnregisterProperty(long hashId)
        {
            lock (m_propertyRegistrationLock)
            {
                try
                {
                    m_availableProperties.Remove(hashId);
                }
                catch (Exception x)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Exception whilst attempting to remove property hash '{0}' - '{1}'",
                        hashId, x);
                    throw;
                }
            }
        }
        
        public void RegisterDependency(RemoteConnection server, ushort targetViewModelVersion, VmPath targetProperty)
        {            
            lock (m_propertyRegistrationLock)
            {
                long hashId;

                // if the targetViewModelVersion we're asked for matches what we actually have..
                if (targetViewModelVersion == m_viewModelVersion)
                {
                   hashId = targetProperty.Path.GetJuceHash();
                }
                else
                {
                    hashId = m_versionMapper.MapPathToHash(targetProperty.Path);
                }

                if (m_availableProperties.TryGetValue(hashId, out var forClient))
                {
                    // look for the right connection - if it's already in there, then just update the ref count
                    if (forClient.Listeners.ContainsKey(server.InstanceIdentifier))
                    {
                        forClient.Listeners[server.InstanceIdentifier].IncrementListenerCount();
                    }
                    else
                    {
                        forClient.Listeners.Add(server.InstanceIdentifier, new ReferenceCountedRemoteConnectionListing(server));
                    }
                    
                    // force notification right-away
                    NotifyListeners(forClient.CyrefenProperty);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Attempt to register against a missing hashcode - String path '{0}'" +
                        " - generated hashcode '{1}'",
                        targetProperty.Path, hashId);
                }
            }
        }
        
        public void UnregisterDependency(RemoteConnection server, ushort targetViewModelVersion, long hashId)
        {
            
            lock (m_propertyRegistrationLock)
            {
                long thisVersionHash;
                
                // if the targetViewModelVersion we're asked for matches what we actually have..
                if (targetViewModelVersion == m_viewModelVersion)
                {
                    thisVersionHash = hashId;
                }
                else
                {
                    thisVersionHash = m_versionMapper.OldHashToNewHash(hashId);
                }
                
                if (m_availableProperties.TryGetValue(thisVersionHash, out var forClient))
                {
                    if (forClient.Listeners.ContainsKey(server.InstanceIdentifier))
                    {
                        forClient.Listeners[server.InstanceIdentifier].DecrementListenerCount();

                        if (!forClient.Listeners[server.InstanceIdentifier].HasReferences())
                        {
                            forClient.Listeners.Remove(server.InstanceIdentifier);
                        }
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        "Couldn't remove a listener, doesn't exist - hashcode '{0}'", thisVersionHash);
                }
            }
        }


        public void NotifyListeners(BaseCyrefenProperty cyrefenProperty)
        {
            /* We will find the registration entry for the hashcode of the target property, then iterate
             over the list of listeners requesting updates.
            */
            lock (m_propertyRegistrationLock)
            {
                if (m_availableProperties.TryGetValue(cyrefenProperty.Id, out var forClient))
                {
                    foreach (var notificationClient in forClient.Listeners)
                    {
                        notificationClient.Value.RemoteConn.SendNewMessage(EMessageEventType.ValueChanged,
                            cyrefenProperty.Id, cyrefenProperty);
                    }
                }
            }
        }

        public void RegisterMethod(Action method, VmPath path)
        {
            lock (m_methodRegistrationLock)
            {
                var pathHash = path.GetHash();

                if (!m_availableMethods.ContainsKey(pathHash))
                {
                    //add it to our core dict:
                    var newReg = new MethodRegistration(method);

                    m_availableMethods.Add(pathHash, newReg);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Attempt to add duplicate method hash - possible hash collision for hashcode '{0}'" +
                        " - generated from string '{1}'",
                        pathHash, path);
                }
            }
        }

        public void UnregisterMethod(long hashId)
        {
            lock (m_methodRegistrationLock)
            {
                try
                {
                    m_availableMethods.Remove(hashId);
                }
                catch (Exception x)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Exception whilst attempting to remove property hash '{0}' - '{1}'",
                        hashId, x);
                    throw;
                }
            }
        }

        public void InvokeMethod(string methodPath)
        {
            var hashId = methodPath.GetJuceHash();

            lock (m_methodRegistrationLock)
            {
                if (m_availableMethods.TryGetValue(hashId, out var method))
                {
                    method.TheAction();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Unable to invoke method {0} with hashId '{1}'"
                        + " - has it been registered with RegisterMethod?", methodPath, hashId);
                }
            }
        }
        
        public void SetPropertyValue(long hashId, MemoryStream stream)
        {
            lock (m_propertyRegistrationLock)
            {
                // get it based on the given hashId
                if (m_availableProperties.ContainsKey(hashId))
                {
                    // deserialize the value out of the stream into our lgxproperty
                    m_availableProperties[hashId].CyrefenProperty.DeserializeThis(stream);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Could not set property value for hashId {0}, no entry found", hashId);
                }
            }
        }

        private static string GetTraceIdentifier(KeyValuePair<long, PropertyRegistration> prop) => prop.Key.ToString(System.Globalization.CultureInfo.InvariantCulture);

        private void ListMethodsCmd(UserArgumentValues args)
        {
            if (args.GetValueForArgument("partName", out var partName))
            {
                Console.WriteLine("Unfortunately you may specify part of the method name to match only in DEBUG builds.");
                return;
            }

            lock (m_methodRegistrationLock)
            {
                foreach (var prop in m_availableMethods)
                {
                    var nameMatched = " ";

                    Console.WriteLine($"  {prop.Key}{nameMatched}calls {prop.Value.TheAction.Method.DeclaringType}.{prop.Value.TheAction.Method.Name}");
                }
            }
        }
        
        private void ListRegistrablePropertiesCmd(UserArgumentValues args)
        {
            var inUse = args.ArgumentIsPresent("inUse");
            
            if (args.GetValueForArgument("partName", out var partName))
            {
                Console.WriteLine("Unfortunately you may specify part of the property name to match only in DEBUG builds.");
                return;
            }
            
            var nameMatched = " ";
            
            Console.WriteLine("The following 'Property's" + nameMatched + (inUse ? "are in use" : "exist") + ":");

            lock (m_propertyRegistrationLock)
            {
                foreach (var prop in m_availableProperties)
                {
                    if (inUse && prop.Value.Listeners.Count == 0)
                    {
                        continue;
                    }

                    List<int> serverIds = new List<int>(prop.Value.Listeners.Count);
                    foreach (var listingEntry in prop.Value.Listeners)
                    {
                        serverIds.Add(listingEntry.Key);
                    }
                    
                    Console.WriteLine("  Property [" + GetTraceIdentifier(prop)
                                                     + "] - listened to by server id(s) ["
                                                     + serverIds.AsString() + "] Value:["
                                                         + prop.Value.CyrefenProperty.GetDiagValueString() + "]");
                }
            }
        }

        private void ListUnusedRegistrablePropertiesCmd()
        {
            Console.WriteLine("The following 'Property's are not referenced:");

            lock (m_propertyRegistrationLock)
            {
                foreach (var prop in m_availableProperties)
                {
                    // only those without listeners are listed
                    if (prop.Value.Listeners.Count == 0)
                    {
                        Console.WriteLine("  Property [" + GetTraceIdentifier(prop) + "] Value:["
                                          + prop.Value.CyrefenProperty.GetDiagValueString() + "]");
                    }
                }
            }
        }
    }

}
#endif
