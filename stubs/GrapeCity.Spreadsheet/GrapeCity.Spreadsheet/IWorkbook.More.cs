// Stands in for the spreadsheet engine, which can't be had: the chart member of a workbook
// interface that the parts call (the core of IWorkbook is in IWorkbook.cs).
using GrapeCity.Spreadsheet.Charts;

namespace GrapeCity.Spreadsheet
{
    public partial interface IWorkbook
    {
        /// <summary>The chart selected on the active sheet; null when none is.</summary>
        IChart ActiveChart { get; }
    }
}
