// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    [Flags]
    public enum FontAttributes
    {
        None = 0,
        Name = 1,
        Size = 2,
        Bold = 4,
        Italic = 8,
        Strikethrough = 16,
        Color = 32,
        Underline = 64,
        VerticalAlign = 128,
        /// <summary>The same as VerticalAlign.</summary>
        VerticalTextAlignment = VerticalAlign,
        ThemeFont = 256,
    }
}
