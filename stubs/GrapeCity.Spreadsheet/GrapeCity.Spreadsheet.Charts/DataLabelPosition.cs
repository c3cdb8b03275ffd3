// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>Where the data labels of a series stand against their points; NotSet leaves it to the chart type.</summary>
    public enum DataLabelPosition
    {
        NotSet,
        BestFit,
        Center,
        InsideBase,
        InsideEnd,
        OutsideEnd,
        Left,
        Right,
        Top,
        Bottom
    }
}
