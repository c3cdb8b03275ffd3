// Stands in for the spreadsheet engine, which can't be had: the drawing members of the factory
// that the parts call (the core of Factory is in Factory.cs).
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet.Drawing;

namespace GrapeCity.Spreadsheet
{
    public partial class Factory
    {
        /// <summary>Makes the drawing layer of a worksheet; a view returns its own kind.</summary>
        public virtual WorksheetDrawing CreateWorksheetDrawing(Worksheet worksheet)
        {
            return new WorksheetDrawing(worksheet);
        }

        /// <summary>Makes the picture a shape is copied into; only a view can, so the plain factory gives null.</summary>
        public virtual IDrawingVisual CreateDrawingVisual(int width, int height, CopyPictureFormat displayFormat, bool compatible, IShape shape, bool makeTransparent = false)
        {
            return null;
        }
    }
}
