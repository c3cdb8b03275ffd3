using System;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// What the control lets the user do: edit (SpreadsheetMode), only look (ViewOnly), or show the print layout (Print).
    /// Compat is the plain cells view of a control that shows a few cells as a picture (the
    /// designer's style gallery); no mode-specific handling applies to it.
    /// </summary>
    public enum ViewMode
    {
        Normal,
        SpreadsheetMode,
        ViewOnly,
        Print,
        Compat,
    }
}
