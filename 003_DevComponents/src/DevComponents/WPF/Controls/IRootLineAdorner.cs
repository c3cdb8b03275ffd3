namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Adorner that draws a tree node's root lines.
    /// </summary>
    public interface IRootLineAdorner
    {
        void Attach();

        void Detatch();

        void Refresh();
    }
}
