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

        /// <summary>
        /// Where the line through a1 and a2 meets the line through b1 and b2; both coordinates are
        /// NaN when the lines are parallel.
        /// </summary>
        public static Point IntersectionVector(Point a1, Point a2, Point b1, Point b2)
        {
            double dax = a2.X - a1.X;
            double day = a2.Y - a1.Y;
            double dbx = b2.X - b1.X;
            double dby = b2.Y - b1.Y;
            double det = dax * dby - day * dbx;
            if (Math.Abs(det) < 1e-12)
            {
                return new Point(double.NaN, double.NaN);
            }
            double t = ((b1.X - a1.X) * dby - (b1.Y - a1.Y) * dbx) / det;
            return new Point(a1.X + t * dax, a1.Y + t * day);
        }
    }
}
