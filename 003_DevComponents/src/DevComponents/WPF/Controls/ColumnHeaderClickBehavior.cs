namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// What a click on a column header does.
    /// </summary>
    public enum ColumnHeaderClickBehavior
    {
        None = 0,
        Nothing = None,
        SortByColumn,
        SelectColumn
    }
}
