// Stands in for the spreadsheet engine, which can't be had: the chart member of a workbook that
// the parts call (the core of Workbook is in Workbook.cs).
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Drawing;

namespace GrapeCity.Spreadsheet
{
    public partial class Workbook
    {
        /// <summary>The chart whose frame is selected on the active sheet; null when none is.</summary>
        public IChart ActiveChart
        {
            get
            {
                Worksheet sheet = ActiveSheet;
                if (sheet == null)
                {
                    return null;
                }
                foreach (DrawingObject o in ((WorksheetDrawing)sheet.Shapes).GetProcessingDrawingObjects())
                {
                    GraphicFrame frame = o as GraphicFrame;
                    if (frame != null && frame.GraphicObject is ChartObject chart)
                    {
                        return chart;
                    }
                }
                return null;
            }
        }
    }
}
