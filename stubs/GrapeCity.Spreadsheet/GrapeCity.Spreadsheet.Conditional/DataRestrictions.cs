// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Conditional
{
    /// <summary>Why a formula cannot be used in a conditional format or data rule; None when it can.</summary>
    public enum DataRestrictions
    {
        None,
        Invalid,
        RelativeReference,
        ExternalReference,
        ArrayOrUnion,
        MultiReference,
        ConstantError,
        UndefiendName
    }
}
