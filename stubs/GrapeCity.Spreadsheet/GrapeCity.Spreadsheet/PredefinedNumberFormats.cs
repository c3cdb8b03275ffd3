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

        /// <summary>The first of the categories a number format list shows (Number).</summary>
        Standard = Number,

        /// <summary>The last of the categories a number format list shows (Text).</summary>
        Special2 = Text,
    }
}
