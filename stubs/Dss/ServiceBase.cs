// Stand-in for the robot service host's runtime (the service base class), not the host itself: only
// the members that the XBee service and its proxy call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Ccr.Core;
using Microsoft.Dss.Core.Attributes;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.Services.SubscriptionManager;
using W3C.Soap;

namespace Microsoft.Dss.ServiceModel.DsspServiceBase
{
    public class DsspServiceCreationPort
    {
    }

    public class DsspServiceBase
    {
        private readonly ReaderWriterLockSlim _running = new ReaderWriterLockSlim();
        private bool _dropped;

        public DsspServiceBase(DsspServiceCreationPort creationPort)
        {
        }

        // Set by the node before Start.
        internal PortSet MainPort;
        internal string Contract;
        internal string Address;
        internal string StatePath;

        internal void StartService()
        {
            Start();
        }

        /// <summary>
        /// Attaches every [ServiceHandler] method to the main port, by the operation type it takes.
        /// </summary>
        protected virtual void Start()
        {
            Dictionary<Type, MethodInfo> handlers = GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.IsDefined(typeof(ServiceHandlerAttribute)))
                .ToDictionary(m => m.GetParameters()[0].ParameterType);
            MainPort.Attach(item => Handle((DsspOperation)item, handlers));
        }

        /// <summary>
        /// Exclusive handlers, and drop, run alone; concurrent ones together. An iterator handler
        /// runs to its end.
        /// </summary>
        private void Handle(DsspOperation operation, Dictionary<Type, MethodInfo> handlers)
        {
            MethodInfo handler;
            handlers.TryGetValue(operation.GetType(), out handler);
            bool exclusive = operation is DsspDefaultDrop ||
                (handler != null && handler.GetCustomAttribute<ServiceHandlerAttribute>().Behavior == ServiceHandlerBehavior.Exclusive);
            if (exclusive) _running.EnterWriteLock(); else _running.EnterReadLock();
            try
            {
                if (_dropped)
                    operation.ResponsePortSet.PostUnknownType(Fault.FromReason("The service " + Address + " has been dropped."));
                else if (operation is DsspDefaultLookup)
                    operation.ResponsePortSet.PostUnknownType(new LookupResponse(Contract, Address));
                else if (operation is DsspDefaultDrop)
                {
                    _dropped = true;
                    operation.ResponsePortSet.PostUnknownType(new DefaultDropResponseType());
                }
                else if (handler != null)
                {
                    IEnumerator<ITask> steps = handler.Invoke(this, new object[] { operation }) as IEnumerator<ITask>;
                    while (steps != null && steps.MoveNext())
                    {
                    }
                }
            }
            catch (Exception e)
            {
                LogError(e.ToString());
            }
            finally
            {
                if (exclusive) _running.ExitWriteLock(); else _running.ExitReadLock();
            }
        }

        protected void LogInfo(string message)
        {
            Console.WriteLine("[info] " + message);
        }

        protected void LogError(string message)
        {
            Console.WriteLine("[error] " + message);
        }

        /// <summary>
        /// Writes the state file that the node loads when it next creates the service.
        /// </summary>
        protected void SaveState(object state)
        {
            if (StatePath == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(StatePath));
            using (FileStream file = File.Create(StatePath))
                new XmlSerializer(state.GetType()).Serialize(file, state);
        }

        protected void SubscribeHelper(SubscriptionManagerPort subscriptions, SubscribeRequestType request, PortSet<SubscribeResponseType, Fault> responsePort)
        {
            lock (subscriptions.Subscribers)
                subscriptions.Subscribers.Add(request);
            responsePort.Post(new SubscribeResponseType());
        }

        /// <summary>
        /// Posts to each subscriber whose filter takes T, as the type of that name its port takes.
        /// </summary>
        protected void SendNotification<T>(SubscriptionManagerPort subscriptions, T notification) where T : DsspOperation
        {
            string description = GetTypeFilterDescription(typeof(T));
            SubscribeRequestType[] subscribers;
            lock (subscriptions.Subscribers)
                subscribers = subscriptions.Subscribers.ToArray();
            foreach (SubscribeRequestType subscriber in subscribers)
            {
                PortSet port = subscriber.NotificationPort as PortSet;
                Type type = port == null ? null : port.Types.FirstOrDefault(t => t.Name == typeof(T).Name);
                if (type != null && (subscriber.TypeFilter == null || subscriber.TypeFilter.Length == 0 || subscriber.TypeFilter.Contains(description)))
                    port.PostUnknownType(notification.ConvertTo(type));
            }
        }

        /// <summary>
        /// The same text for the proxy type and the service type of one name.
        /// </summary>
        public static string GetTypeFilterDescription(Type type)
        {
            return type.Name;
        }
    }
}
