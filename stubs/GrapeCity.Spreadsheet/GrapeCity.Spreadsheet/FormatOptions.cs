// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    [Flags]
    public enum FormatOptions
    {
        None = 0,
        EditFormula = 1,
        AliasMode = 2,
        AutoNumberFormatStringMode = 4,
        Date1904Mode = 8,
        ExcelDateTimeCompatible = 16,
        ForConvertToText = 32,
    }
}
