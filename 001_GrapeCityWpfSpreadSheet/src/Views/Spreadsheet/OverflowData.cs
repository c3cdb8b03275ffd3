/*
 * Holds column ranges for cell overflow, with lookups for a single column and for the span of
 * stored ranges that touch a column interval.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal sealed class OverflowData : List<OverflowData.OverflowRange>
    {
        #region Methods

        /// <summary>
        /// Contains treats Column2 as exclusive, and Empty is marked by a negative Column.
        /// </summary>
        public struct OverflowRange
        {
            public static readonly OverflowRange Empty = new OverflowRange(-1, -1);

            internal OverflowRange(int index1, int index2)
            {
                Column = index1;
                Column2 = index2;
            }

            public int Column { get; set; }

            public int Column2 { get; set; }

            public bool IsEmpty()
            {
                return Column < 0;
            }

            public bool Contains(int index)
            {
                return Column <= index && index < Column2;
            }
        }

        public void Add(int index, int index2)
        {
            Add(new OverflowRange(index, index2));
        }

        public bool Contains(int column)
        {
            for (int i = 0, length = Count; i < length; i++)
            {
                if (this[i].Contains(column)) return true;
            }

            return false;
        }

        /// <summary>
        /// Scans in list order and skips ranges ending before column. It returns Empty if the next
        /// range starts after column2; otherwise it spans from that range's start to the end of the
        /// last following range that starts at or before column2. Example: [2,4), [6,9), [12,15)
        /// queried with 5..10 gives (6,9).
        /// </summary>
        internal OverflowRange GetIntersectedRange(int column, int column2)
        {
            for (int i = 0, count = Count; i < count; i++)
            {
                var cell = this[i];
                if (cell.Column2 < column) continue;

                column = cell.Column;

                if (cell.Column > column2) return OverflowRange.Empty;

                for (int j = i + 1; j < count; j++)
                {
                    cell = this[j];
                    if (cell.Column > column2) return new OverflowRange(column, this[j - 1].Column2);
                }

                return new OverflowRange(column, this[count - 1].Column2);
            }

            return OverflowRange.Empty;
        }

        #endregion
    }
}
