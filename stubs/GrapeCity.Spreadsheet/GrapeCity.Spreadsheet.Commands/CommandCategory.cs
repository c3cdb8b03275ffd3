// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>Which part of the model a command changed; Content means cell values or formulas.</summary>
    [Flags]
    public enum CommandCategory
    {
        None = 0,
        Content = 1
    }
}
