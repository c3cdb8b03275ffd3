namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Where a column is pinned in a tabular control.
    /// </summary>
    public enum ColumnPin
    {
        NotPinned = 0,
        None = NotPinned,
        Left,
        Right
    }
}
