// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>A point in 3-D space, such as where a 3-D shape's camera stands.</summary>
    public partial struct Point3D
    {
        public double X { get; }

        public double Y { get; }

        public double Z { get; }
    }
}
