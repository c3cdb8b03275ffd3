using System;
using System.Reflection;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Event handler that holds its target weakly, so a subscription to a long-lived (static) event does
    /// not keep the subscriber alive.
    /// </summary>
    public class WeakEventHandler<TEventArgs> where TEventArgs : EventArgs
    {
        private readonly WeakReference _Target;
        private readonly MethodInfo _Method;

        public WeakEventHandler(EventHandler<TEventArgs> handler)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");
            _Target = handler.Target != null ? new WeakReference(handler.Target) : null;
            _Method = handler.Method;
        }

        /// <summary>
        /// False once the subscriber has been collected.
        /// </summary>
        public bool IsAlive
        {
            get { return _Target == null || _Target.IsAlive; }
        }

        /// <summary>
        /// Calls the handler if its target still lives; returns whether it did.
        /// </summary>
        public bool Invoke(object sender, TEventArgs e)
        {
            object target = null;
            if (_Target != null)
            {
                target = _Target.Target;
                if (target == null)
                    return false;
            }
            _Method.Invoke(target, new object[] { sender, e });
            return true;
        }
    }
}
