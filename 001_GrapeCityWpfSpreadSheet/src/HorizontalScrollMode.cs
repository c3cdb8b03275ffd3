using System;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// How the control scrolls horizontally.
    /// </summary>
    public enum HorizontalScrollMode
    {
        Default,
    }
}
