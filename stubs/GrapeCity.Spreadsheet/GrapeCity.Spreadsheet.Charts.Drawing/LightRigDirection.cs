// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Charts.Drawing
{
    /// <summary>Where the light rig shines from.</summary>
    public enum LightRigDirection
    {
        TopLeft
    }
}
