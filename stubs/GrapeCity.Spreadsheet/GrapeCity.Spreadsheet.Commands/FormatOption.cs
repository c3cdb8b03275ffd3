// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>A cell format a style action sets.</summary>
    public enum FormatOption
    {
        WrapText
    }
}
