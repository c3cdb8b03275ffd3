// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Drawing
{
    /// <summary>The look of a run of shape text: its fill and outline. Empty has neither.</summary>
    public partial class TextFormat
    {
        public static readonly TextFormat Empty = new TextFormat();

        public Brush Fill { get; set; }

        /// <summary>The outline drawn around the letters; null draws none.</summary>
        public Pen Stroke { get; }
    }
}
