// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    public enum FormatConditionType
    {
        CellValue,
        Expression,
        ColorScale,
        DataBar,
        TopBottom,
        IconSet,
        UniqueValues,
        DuplicateValues,
        SpecificText,
        Blanks,
        NoBlanks,
        Errors,
        NoErrors,
        TimePeriod,
        Averages,
    }
}
