// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Drawing
{
    /// <summary>Small geometry helpers.</summary>
    public static partial class GeometryHelper
    {
        public static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
