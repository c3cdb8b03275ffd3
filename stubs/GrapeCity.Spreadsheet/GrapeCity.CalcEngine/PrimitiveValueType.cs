// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.CalcEngine
{
    public enum PrimitiveValueType
    {
        Empty,
        Number,
        Text,
        Boolean,
        Error,
    }
}
