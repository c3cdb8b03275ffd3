// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Drawing.Effects
{
    /// <summary>A visual effect (shadow, glow, ...) applied to a shape.</summary>
    public partial class Effect
    {
    }
}
