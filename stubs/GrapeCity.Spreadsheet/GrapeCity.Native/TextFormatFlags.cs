// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Native
{
    /// <summary>How text is measured: without the space the system leaves around it, or with that space on both sides.</summary>
    [Flags]
    public enum TextFormatFlags
    {
        NoPadding = 1,
        LeftAndRightPadding = 2
    }
}
