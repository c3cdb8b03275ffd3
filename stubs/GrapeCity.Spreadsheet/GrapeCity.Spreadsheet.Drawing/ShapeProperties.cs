// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>The fill, outline and text defaults of a shape.</summary>
    public partial class ShapeProperties
    {
        /// <summary>The text fill of the shape's text when a run sets none; null takes the shape's default.</summary>
        public Brush TextFill { get; set; }

        /// <summary>The format a shape's text starts from: the shape's text fill, if it has one.</summary>
        public static TextFormat GetDefaultFont(IWorkbook workbook, ShapeProperties properties)
        {
            return new TextFormat { Fill = properties?.TextFill };
        }
    }
}
