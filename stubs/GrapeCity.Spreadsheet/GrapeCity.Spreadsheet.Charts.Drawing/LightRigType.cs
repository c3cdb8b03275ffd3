// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Charts.Drawing
{
    /// <summary>The set of lights a 3-D shape or chart is lit with.</summary>
    public enum LightRigType
    {
        ThreePoint,
        Balanced,
        TwoPoint,
        Chilly
    }
}
