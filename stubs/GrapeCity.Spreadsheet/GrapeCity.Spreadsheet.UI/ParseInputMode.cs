// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.UI
{
    /// <summary>How typed input is parsed into a cell value: by the engine's own rules or by the system culture.</summary>
    public enum ParseInputMode
    {
        Auto,
        SystemInput
    }
}
