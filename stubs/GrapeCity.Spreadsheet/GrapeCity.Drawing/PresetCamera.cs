// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Drawing
{
    /// <summary>The camera a 3-D shape is seen through: straight on without perspective, or with it.</summary>
    public enum PresetCamera
    {
        OrthographicFront,
    }
}
