/*
 * Keeps a lock-guarded list of handler wrappers. Raise first drops the wrappers that report they
 * are no longer alive, then copies the rest and calls them outside the lock.
 */
using System;
using System.Collections.Generic;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// An event whose subscribers are held weakly; dead subscribers are dropped when the event is raised.
    /// </summary>
    public class WeakEvent<TEventArgs> where TEventArgs : EventArgs
    {
        private readonly List<WeakEventHandler<TEventArgs>> _Handlers = new List<WeakEventHandler<TEventArgs>>();

        public void AddHandler(WeakEventHandler<TEventArgs> handler)
        {
            lock (_Handlers)
                _Handlers.Add(handler);
        }

        public void AddHandler(EventHandler<TEventArgs> handler)
        {
            // The wrapper created here is the only reference this list holds for the delegate.
            AddHandler(new WeakEventHandler<TEventArgs>(handler));
        }

        public void Raise(object sender, TEventArgs e)
        {
            WeakEventHandler<TEventArgs>[] handlers;
            // The copy lets a handler add handlers, or raise the event again, without altering the
            // list being walked. Running handlers outside the lock also means a slow handler does
            // not hold up AddHandler on another thread.
            lock (_Handlers)
            {
                // Dead entries are pruned only here, so an event that is never raised keeps every
                // entry it was given.
                _Handlers.RemoveAll(h => !h.IsAlive);
                handlers = _Handlers.ToArray();
            }
            foreach (WeakEventHandler<TEventArgs> handler in handlers)
                handler.Invoke(sender, e);
        }
    }
}
