// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    public enum FormatConditionType
    {
        CellValue,
        Expression,
        ColorScale,
        DataBar,
        /// <summary>The same as DataBar.</summary>
        Databar = DataBar,
        TopBottom,
        IconSet,
        /// <summary>The same as IconSet.</summary>
        IconSets = IconSet,
        UniqueValues,
        DuplicateValues,
        SpecificText,
        TimePeriod,
        Averages,
    }
}
