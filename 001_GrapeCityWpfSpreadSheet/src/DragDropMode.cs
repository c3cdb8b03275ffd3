using System;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Which selections the user may drag to move or copy: cell ranges, whole rows, whole columns.
    /// </summary>
    [Flags]
    public enum DragDropMode
    {
        None = 0,
        Range = 1,
        Row = 2,
        Column = 4,
    }
}
