namespace DevComponents.WPF.Controls
{
    public abstract partial class AdvTabularControlPanel
    {
        /// <summary>
        /// Whether columns outside the viewport are virtualized: the host virtualizes and does not
        /// suppress cell virtualization.
        /// </summary>
        protected bool IsVirtualizing
        {
            get
            {
                AdvTabularControl control = Host as AdvTabularControl;
                return control != null && control.VirtualizingMode != VirtualizingMode.None && !control.SuppressCellVirtualization;
            }
        }
    }
}
