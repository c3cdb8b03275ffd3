// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.CalcEngine
{
    [Flags]
    public enum CellRelation
    {
        None = 0,
        Row = 1,
        Column = 2,
        Both = 3,
        RelativeRow = Row,
        Absolute = None,
        Indeterminate = 4,
    }
}
