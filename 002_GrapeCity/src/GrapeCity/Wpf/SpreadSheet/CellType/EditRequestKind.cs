namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// What started or drives a cell edit.
    /// </summary>
    public enum EditRequestKind
    {
        KeyDown,
        KeyPress,
        LostFocus,
        MouseDown,
        MouseUp,
        PreviewKeyDown,
        PreviewMouseDown,
        DropDownButtonClick,
        TemplateApplied,
        _byw,
    }
}
