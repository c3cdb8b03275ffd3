using System;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// How the control scrolls vertically: by whole rows or by pixels.
    /// </summary>
    public enum VerticalScrollMode
    {
        Default,
        Pixel,
    }
}
