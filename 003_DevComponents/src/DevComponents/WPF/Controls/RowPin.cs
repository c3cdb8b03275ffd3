namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Where a row is pinned in a tabular control.
    /// </summary>
    public enum RowPin
    {
        NotPinned = 0,
        None = NotPinned,
        Top,
        Bottom
    }
}
