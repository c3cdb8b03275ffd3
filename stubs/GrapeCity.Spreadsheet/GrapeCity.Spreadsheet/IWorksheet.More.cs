// Stands in for the spreadsheet engine, which can't be had: the drawing, chart and printing
// members of a worksheet interface that the parts call (the core of IWorksheet is in IWorksheet.cs).
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Spreadsheet.Printing;

namespace GrapeCity.Spreadsheet
{
    public partial interface IWorksheet
    {
        IShapes Shapes { get; }

        IChartObjects ChartObjects { get; }
    }
}
