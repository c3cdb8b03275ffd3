// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Drawing;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>A path a shape's outline is drawn along; the view implements it.</summary>
    public partial interface IGeometry
    {
        GeometryFillMode FillMode { get; set; }

        bool Stroke { get; set; }

        void Close();

        void CubicBezierTo(Point control1, Point control2, Point end);

        void LineTo(Point point);

        void MoveTo(Point point);

        void QuadraticBezierTo(Point control, Point end);
    }
}
