// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Spreadsheet;

namespace GrapeCity.Drawing
{
    /// <summary>A surface shapes are drawn on, as the view provides it.</summary>
    public partial interface IDrawingContext
    {
        /// <summary>The workbook being drawn.</summary>
        IWorkbook Workbook { get; }

        /// <summary>The zoom factor of the view (1 is 100 %).</summary>
        double ZoomScale { get; }

        /// <summary>Horizontal dots per inch of the surface.</summary>
        double DpiX { get; }

        /// <summary>The scale shapes are drawn and placed at: the zoom, times the display's scale where the surface's units do not hold it already.</summary>
        double ZoomScaleIncludeDpi();

        /// <summary>The rectangle the shape covers, relative to its own origin.</summary>
        Rectangle MeasureVisualShape(IVisualShape visualShape);
    }
}
