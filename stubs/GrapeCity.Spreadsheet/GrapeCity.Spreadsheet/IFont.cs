// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The font of a range or style; reading gives the first cell's, setting changes all.</summary>
    public partial interface IFont
    {
        string Name { get; set; }

        double Size { get; set; }

        bool Bold { get; set; }

        bool Italic { get; set; }

        bool Strikethrough { set; }

        UnderlineStyle Underline { get; set; }

        Color Color { set; }

        bool Superscript { get; set; }

        bool Subscript { get; set; }

        /// <summary>Sets every attribute the font has set.</summary>
        void ApplyFont(Font font);
    }
}
