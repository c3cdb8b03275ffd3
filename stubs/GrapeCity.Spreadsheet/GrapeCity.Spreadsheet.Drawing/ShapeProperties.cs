// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>The fill, outline and text defaults of a shape.</summary>
    public partial class ShapeProperties
    {
        /// <summary>
        /// The format a shape's text starts from. The stand-in keeps no text defaults per shape,
        /// so it sets nothing and the view takes the shape's default text fill.
        /// </summary>
        public static TextFormat GetDefaultFont(IWorkbook workbook, ShapeProperties properties)
        {
            return new TextFormat();
        }
    }
}
