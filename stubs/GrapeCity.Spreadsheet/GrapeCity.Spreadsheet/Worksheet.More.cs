// Stands in for the spreadsheet engine, which can't be had: the drawing, chart and printing
// members of a worksheet that the parts call (the core of Worksheet is in Worksheet.cs).
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Spreadsheet.Printing;

namespace GrapeCity.Spreadsheet
{
    public partial class Worksheet
    {
        private WorksheetDrawing _drawing;
        private PageSetup _pageSetup;

        /// <summary>The sheet's drawing objects; the factory makes the drawing layer the first time it is asked for.</summary>
        public IShapes Shapes
        {
            get { return Drawing; }
        }

        /// <summary>The sheet's charts, in the order they were added.</summary>
        public IChartObjects ChartObjects
        {
            get { return Drawing; }
        }

        public IPageSetup PageSetup
        {
            get { return _pageSetup ?? (_pageSetup = new PageSetup(Xl.PageSetup)); }
        }

        private WorksheetDrawing Drawing
        {
            get { return _drawing ?? (_drawing = (Factory ?? Factory.Default).CreateWorksheetDrawing(this)); }
        }
    }
}
