// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet
{
    public partial interface IWorksheets : IEnumerable<IWorksheet>
    {
        int Count { get; }

        IWorksheet this[int index] { get; }

        IWorksheet this[string name] { get; }

        IWorksheet Add();
    }
}
