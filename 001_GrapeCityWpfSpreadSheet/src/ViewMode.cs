using System;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// What the control lets the user do: edit (SpreadsheetMode), only look (ViewOnly), or show the print layout (Print).
    /// </summary>
    public enum ViewMode
    {
        Normal,
        SpreadsheetMode,
        ViewOnly,
        Print,
    }
}
