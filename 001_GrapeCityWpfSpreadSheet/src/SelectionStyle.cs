using System;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// How selected cells are shown: a coloured background, a border, or both.
    /// </summary>
    public enum SelectionStyle
    {
        Default,
        Color,
        ColorAndBorder,
        Both,
    }
}
