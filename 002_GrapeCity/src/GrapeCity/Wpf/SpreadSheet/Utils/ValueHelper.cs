using System;

namespace GrapeCity.Wpf.SpreadSheet.Utils
{
    /// <summary>
    /// Helpers for comparing layout values.
    /// </summary>
    internal static class ValueHelper
    {
        /// <summary>
        /// Digits kept when a length is scaled for comparison; differences below this come from
        /// DPI scaling and rounding in layout, not from a real size change.
        /// </summary>
        private const int ScaleDigits = 2;

        /// <summary>
        /// The length rounded to the comparison scale, so two lengths that differ only by layout
        /// rounding compare equal. NaN and infinities are returned unchanged.
        /// </summary>
        internal static double GetScaleValue(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            return Math.Round(value, ScaleDigits, MidpointRounding.AwayFromZero);
        }
    }
}
