// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Core
{
    public enum ColorTransformType
    {
        Tint,
        Shade,
        LumMod,
        LumOff,
    }
}
