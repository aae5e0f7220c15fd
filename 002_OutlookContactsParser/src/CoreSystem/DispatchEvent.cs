using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

namespace CoreSystem
{
    /// <summary>
    /// Event whose handlers run on the dispatcher of the thread that added them, so a view that
    /// subscribed on the UI thread is told of changes made on a worker thread on its own thread.
    /// A handler added on a thread without a dispatcher is called directly.
    /// </summary>
    public class DispatchEvent
    {
        private readonly List<KeyValuePair<Delegate, Dispatcher>> handlers = new List<KeyValuePair<Delegate, Dispatcher>>();

        public void Add(Delegate handler)
        {
            if (handler == null)
                return;
            lock (handlers)
            {
                handlers.Add(new KeyValuePair<Delegate, Dispatcher>(handler, Dispatcher.FromThread(Thread.CurrentThread)));
            }
        }

        public void Remove(Delegate handler)
        {
            lock (handlers)
            {
                int i = handlers.FindLastIndex(entry => entry.Key.Equals(handler));
                if (i >= 0)
                    handlers.RemoveAt(i);
            }
        }

        public void Fire(object sender, EventArgs e)
        {
            KeyValuePair<Delegate, Dispatcher>[] current;
            lock (handlers)
            {
                current = handlers.ToArray();
            }

            foreach (var entry in current)
            {
                if (entry.Value == null || entry.Value.CheckAccess())
                    entry.Key.DynamicInvoke(sender, e);
                else
                    entry.Value.Invoke(DispatcherPriority.Normal, entry.Key, sender, e);
            }
        }
    }
}
