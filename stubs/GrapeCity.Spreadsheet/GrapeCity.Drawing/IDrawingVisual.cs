// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Drawing
{
    /// <summary>A picture the view renders a shape into, for copying it as an image.</summary>
    public partial interface IDrawingVisual
    {
    }
}
