using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Base of the panels that host an IItemsControl's item containers. The host is the templated
    /// parent (or the nearest IItemsControl above the panel); on initialization the panel registers as
    /// the host's items panel.
    /// </summary>
    public abstract class ItemsControlPanel : Panel
    {
        private IItemsControl _host;

        /// <summary>
        /// The control whose containers this panel lays out.
        /// </summary>
        public IItemsControl Host
        {
            get
            {
                if (_host == null)
                    _host = FindHost();
                return _host;
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            IItemsControl host = Host;
            if (host != null)
                RegisterWithHost(host);
            base.OnInitialized(e);
        }

        /// <summary>
        /// Makes this panel the host's items panel when the host has none yet.
        /// </summary>
        private void RegisterWithHost(IItemsControl host)
        {
            if (host.ItemsHost != null)
                return;
            AdvTabularControl table = host as AdvTabularControl;
            if (table != null)
            {
                table.ItemsHost = this;
                return;
            }
            AdvTreeNode node = host as AdvTreeNode;
            if (node != null)
                node.ItemsHost = this;
        }

        private IItemsControl FindHost()
        {
            IItemsControl host = TemplatedParent as IItemsControl;
            if (host != null)
                return host;
            DependencyObject current = this;
            while (current != null)
            {
                current = (current is Visual) ? VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
                host = current as IItemsControl;
                if (host != null)
                    return host;
            }
            return null;
        }
    }
}
