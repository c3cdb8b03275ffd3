namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Which part of a node the selection box covers.
    /// </summary>
    public enum AdvTreeSelectionBoxType
    {
        Contained,
        FullRow
    }
}
