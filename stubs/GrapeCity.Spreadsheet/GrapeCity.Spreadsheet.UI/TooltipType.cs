// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.UI
{
    /// <summary>What a tooltip is shown for.</summary>
    public enum TooltipType
    {
        Others,
        ChartElement
    }
}
