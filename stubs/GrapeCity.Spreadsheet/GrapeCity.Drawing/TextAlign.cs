// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Drawing
{
    /// <summary>How a paragraph of shape text is aligned.</summary>
    public enum TextAlign
    {
        Left,
        Center,
        Right,
        Justify
    }
}
