// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Spreadsheet.Charts;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>The drawing objects of a worksheet, bottom to top.</summary>
    public partial interface IShapes
    {
        int Count { get; }

        IShape this[int index] { get; }

        /// <summary>Places a new chart of the given type at the given place and size, in points.</summary>
        ChartObject AddChart(ChartType chartType, double left, double top, double width, double height, bool fromSource);

        /// <summary>Removes every drawing object.</summary>
        void Delete();

        /// <summary>The given objects as one range.</summary>
        IShapeRange Range(DrawingObject[] drawingObjects);
    }
}
