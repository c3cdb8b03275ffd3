using System;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Whether selecting a merged block highlights the whole area or just the anchor.
    /// </summary>
    public enum MergedCellSelectionPolicy
    {
        Default,
        Area,
    }
}
