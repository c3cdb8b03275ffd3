namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Sort state of a column.
    /// </summary>
    public enum ColumnSort
    {
        None,
        Ascending,
        Descending,
        Unsortable
    }
}
