// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>What a command did, so the view knows how to follow it (select, scroll, show a new item).</summary>
    public enum CommandActions
    {
        None,
        Select,
        SelectAndScroll,
        Insert,
        Add,
        NewRow
    }
}
