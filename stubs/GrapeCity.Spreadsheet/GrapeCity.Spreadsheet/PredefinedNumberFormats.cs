// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    public enum PredefinedNumberFormats
    {
        None = -1,
        Number,
        Currency,
        Accounting,
        ShortDate,
        LongDate,
        Time,
        Percentage,
        Fraction,
        Scientific,
        Text,
        Special2,
        Standard,
    }
}
