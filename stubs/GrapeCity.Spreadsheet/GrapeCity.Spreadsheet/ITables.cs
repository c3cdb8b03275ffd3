// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The tables of a worksheet.</summary>
    public partial interface ITables : IEnumerable<ITable>
    {
        ITable this[int index] { get; }

        ITable this[string name] { get; }
    }
}
