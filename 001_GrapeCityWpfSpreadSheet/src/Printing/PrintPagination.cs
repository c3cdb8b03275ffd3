using System;
using System.Collections.Generic;

namespace GrapeCity.Wpf.SpreadSheet.Printing
{
    /// <summary>
    /// Splits rows (or columns) into pages: each page takes as many whole lines as fit, and a
    /// line longer than a page gets a page of its own. Hidden lines (size 0) go with the page
    /// they fall on.
    /// </summary>
    internal static class PrintPagination
    {
        /// <summary>
        /// The first and last index (into <paramref name="sizes"/>) of each page, in order.
        /// </summary>
        internal static IList<Tuple<int, int>> Split(IList<double> sizes, double pageSize)
        {
            if (pageSize <= 0)
            {
                throw new ArgumentOutOfRangeException("pageSize");
            }
            var pages = new List<Tuple<int, int>>();
            int start = 0;
            double used = 0;
            for (int i = 0; i < sizes.Count; i++)
            {
                double size = Math.Max(0, sizes[i]);
                if (i > start && used + size > pageSize)
                {
                    pages.Add(Tuple.Create(start, i - 1));
                    start = i;
                    used = 0;
                }
                used += size;
            }
            if (start < sizes.Count)
            {
                pages.Add(Tuple.Create(start, sizes.Count - 1));
            }
            return pages;
        }
    }
}
