// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A color at a position (0..1) of a gradient.</summary>
    public partial struct GradientStop
    {
        public GradientStop(double position, Color color)
        {
            Position = position;
            Color = color;
        }

        public double Position { get; set; }

        public Color Color { get; set; }
    }
}
