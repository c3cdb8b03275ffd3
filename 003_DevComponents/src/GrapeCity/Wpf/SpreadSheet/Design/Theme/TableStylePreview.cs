using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Design.Theme
{
    /// <summary>
    /// Shows on a gallery entry which parts of a table its style would format: a bold caption for
    /// a header row, and a heavier edge for the first and last column and the total row.
    /// </summary>
    internal static class TableStylePreview
    {
        public static void Apply(Control entry, bool headers, bool totals, bool firstColumn, bool lastColumn)
        {
            entry.FontWeight = headers ? FontWeights.Bold : FontWeights.Normal;
            entry.BorderThickness = new Thickness(firstColumn ? 2 : 1, headers ? 2 : 1, lastColumn ? 2 : 1, totals ? 2 : 1);
        }
    }
}
