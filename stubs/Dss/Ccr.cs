// Stand-in for the robot service host's runtime (CCR ports), not the host itself: only the types and
// members that the XBee service, its proxy, its transforms and the example call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Microsoft.Ccr.Core
{
    /// <summary>
    /// What an iterator handler yields.
    /// </summary>
    public interface ITask
    {
    }

    public interface IPort
    {
        void PostUnknownType(object item);
    }

    /// <summary>
    /// Items queue until a receiver is attached; from then on each item goes to the receiver on the
    /// thread pool.
    /// </summary>
    public class PortSet : IPort
    {
        private readonly Queue<object> _items = new Queue<object>();
        private Action<object> _receiver;

        public PortSet(params Type[] types)
        {
            Types = types;
        }

        internal Type[] Types { get; private set; }

        public void PostUnknownType(object item)
        {
            if (item == null || !Types.Any(t => t.IsInstanceOfType(item)))
                throw new ArgumentException("The port takes no " + (item == null ? "null" : item.GetType().FullName));
            lock (_items)
            {
                if (_receiver == null)
                {
                    _items.Enqueue(item);
                    Monitor.PulseAll(_items);
                    return;
                }
            }
            Dispatch(_receiver, item);
        }

        /// <summary>
        /// The first queued item, or null when none comes within the timeout.
        /// </summary>
        public object Receive(TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            lock (_items)
            {
                while (_items.Count == 0)
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(_items, left))
                        return null;
                }
                return _items.Dequeue();
            }
        }

        public void Attach(Action<object> receiver)
        {
            lock (_items)
            {
                _receiver = receiver;
                while (_items.Count > 0)
                    Dispatch(receiver, _items.Dequeue());
            }
        }

        private static void Dispatch(Action<object> receiver, object item)
        {
            ThreadPool.QueueUserWorkItem(_ => receiver(item));
        }
    }

    public class PortSet<T0, T1> : PortSet
    {
        public PortSet() : base(typeof(T0), typeof(T1))
        {
        }

        public void Post(T0 item) { PostUnknownType(item); }
        public void Post(T1 item) { PostUnknownType(item); }

        public static explicit operator Choice(PortSet<T0, T1> port)
        {
            return new Choice(port);
        }
    }

    public class PortSet<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9> : PortSet
    {
        public PortSet() : base(typeof(T0), typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9))
        {
        }

        public void Post(T0 item) { PostUnknownType(item); }
        public void Post(T1 item) { PostUnknownType(item); }
        public void Post(T2 item) { PostUnknownType(item); }
        public void Post(T3 item) { PostUnknownType(item); }
        public void Post(T4 item) { PostUnknownType(item); }
        public void Post(T5 item) { PostUnknownType(item); }
        public void Post(T6 item) { PostUnknownType(item); }
        public void Post(T7 item) { PostUnknownType(item); }
        public void Post(T8 item) { PostUnknownType(item); }
        public void Post(T9 item) { PostUnknownType(item); }
    }

    /// <summary>
    /// A reply port seen as one choice between its types.
    /// </summary>
    public class Choice
    {
        public Choice(PortSet port)
        {
            Port = port;
        }

        public PortSet Port { get; private set; }
    }
}
