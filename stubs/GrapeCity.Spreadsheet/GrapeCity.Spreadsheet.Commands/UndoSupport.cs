// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>Whether the command manager keeps a command for undo: Full keeps it, None runs it without a trace.</summary>
    public enum UndoSupport
    {
        Full,
        None
    }
}
