// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.UI
{
    /// <summary>Whether a range is marked on the clipboard, and for cutting or copying.</summary>
    public enum CutCopyMode
    {
        None,
        Copy,
        Cut
    }
}
