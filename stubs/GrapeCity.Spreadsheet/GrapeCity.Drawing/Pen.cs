// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Drawing
{
    /// <summary>How a line or outline is drawn: paint, width in points, strokes and ends.</summary>
    public partial class Pen
    {
        public Pen(Brush brush, double width)
        {
            Brush = brush;
            Width = width;
        }

        public Brush Brush { get; set; }

        public double Width { get; set; }

        public LineStyle Style { get; }

        public LineEnd LineEndHead { get; }

        public LineEnd LineEndTail { get; }
    }
}
