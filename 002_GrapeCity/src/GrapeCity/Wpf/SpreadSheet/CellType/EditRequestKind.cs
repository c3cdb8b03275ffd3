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
        /// <summary>
        /// A spin of the editor's value (EditRequest.FromFlag makes it under the name
        /// TemplateApplied; the mask cell type reads it under this one).
        /// </summary>
        _byw = TemplateApplied,
    }
}
