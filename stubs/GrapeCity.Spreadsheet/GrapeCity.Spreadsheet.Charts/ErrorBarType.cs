// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>How the error bars of a series are sized.</summary>
    public enum ErrorBarType
    {
        None,
        StandardError,
        Percentage,
        StandardDeviation
    }
}
