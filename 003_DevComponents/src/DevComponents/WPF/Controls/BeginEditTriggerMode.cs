namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// What starts editing of a cell.
    /// </summary>
    public enum BeginEditTriggerMode
    {
        DoubleClickOrKeyDown,
        DoubleClick,
        KeyDown,
        SingleClick
    }
}
