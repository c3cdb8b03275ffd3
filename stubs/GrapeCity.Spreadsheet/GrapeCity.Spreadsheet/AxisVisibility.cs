// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>Which rows (or columns) of a sheet are visible.</summary>
    public partial class AxisVisibility
    {
        private readonly Func<int, bool> _isVisible;

        internal AxisVisibility(Func<int, bool> isVisible)
        {
            _isVisible = isVisible;
        }

        /// <summary>True when no index from start to end is visible.</summary>
        public bool IsEmpty(int start, int end)
        {
            for (int i = Math.Min(start, end); i <= Math.Max(start, end); i++)
            {
                if (_isVisible(i))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
