using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Comparison of layout doubles that tolerates rounding noise.
    /// </summary>
    internal static class DoubleHelper
    {
        private const double Epsilon = 2.2204460492503131E-16;

        /// <summary>
        /// True when the two values are equal within a relative tolerance of about ten machine
        /// epsilons.
        /// </summary>
        public static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }
            double tolerance = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * Epsilon;
            double delta = value1 - value2;
            return -tolerance < delta && tolerance > delta;
        }
    }
}
