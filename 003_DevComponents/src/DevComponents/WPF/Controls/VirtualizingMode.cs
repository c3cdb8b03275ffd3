namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// How a tabular control virtualizes its rows.
    /// </summary>
    public enum VirtualizingMode
    {
        None,
        Recycling
    }
}
