using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Lays out the slanted dash-dot style: two one-pixel strokes side by side, entries 0-1 for
    /// the outer stroke and 2-3 for the inner one, each placed like a default line and the second
    /// one pixel further across the line.
    /// </summary>
    internal static class SlantedLinelayout
    {
        public static void LayoutDiagonal(bool isUp, BorderLine mainLine, BorderLine topLine, BorderLine bottomLine, BorderLine leftLine, BorderLine rightLine,
            out double[] xData, out double[] yData)
        {
            DefaultLineLayout.LayoutDiagonal(isUp, mainLine, topLine, bottomLine, leftLine, rightLine, out double[] x, out double[] y);
            // A diagonal gets its width sideways, so the second stroke is one pixel to the right.
            xData = new double[4] { x[0], x[1], x[0] + 1, x[1] + 1 };
            yData = new double[4] { y[0], y[1], y[0], y[1] };
        }

        public static void Layout(BorderLineLayoutEngine borderLineLayoutEngine, BordersIndex bordersIndex, BorderLine mainLine, BorderLine previousLine, BorderLine nextLine, BorderLine previousBreaker1, BorderLine previousBreaker2, BorderLine nextBreaker1, BorderLine nextBreaker2,
            out double[] xData, out double[] yData)
        {
            DefaultLineLayout.Layout(borderLineLayoutEngine, bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2,
                out double[] x, out double[] y);
            if (bordersIndex == BordersIndex.EdgeTop || bordersIndex == BordersIndex.EdgeBottom)
            {
                xData = new double[4] { x[0], x[1], x[0], x[1] };
                yData = new double[4] { y[0], y[1], y[0] + 1, y[1] + 1 };
            }
            else
            {
                xData = new double[4] { x[0], x[1], x[0] + 1, x[1] + 1 };
                yData = new double[4] { y[0], y[1], y[0], y[1] };
            }
        }
    }
}
