// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>A fixed list of drawing objects.</summary>
    internal sealed partial class ShapeRange : IShapeRange
    {
        private readonly DrawingObject[] _items;

        internal ShapeRange(DrawingObject[] items)
        {
            _items = items;
        }
    }
}
