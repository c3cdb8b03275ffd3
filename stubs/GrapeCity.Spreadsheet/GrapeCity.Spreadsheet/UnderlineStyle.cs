// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    public enum UnderlineStyle
    {
        None,
        Single,
        Double,
        SingleAccounting,
        DoubleAccounting,
        AccountingSingle = SingleAccounting,
        AccountingDouble = DoubleAccounting,
    }
}
