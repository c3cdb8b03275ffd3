/*
 * Lays out double border lines by asking BorderLineLayoutEngine for the coordinates and packing
 * them into flat x and y arrays. Edge borders go through Layout, which sends EdgeTop and
 * EdgeBottom to LayoutHorizontal and all other indexes to LayoutVertical. Both of those call
 * CalcDoubleLayout, which also receives the diagonal lines at each end of the edge. Each edge
 * result describes three parallel segments one unit apart, and the engine supplies each segment's
 * extent along the line. LayoutDiagonal instead yields four points plus clip offsets from
 * CalcDoubleDiagonalLayout.
 */
using GrapeCity.Spreadsheet;
using System.Runtime.Versioning;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
internal class DoubleLineLayout
{

    public static void LayoutDiagonal(bool isUp, BorderLine mainLine, BorderLine topLine, BorderLine bottomLine, BorderLine leftLine, BorderLine rightLine, BorderLine neighborLine,
        out double[] xData, out double[] yData, out double[] clipOffsetXData, out double[] clipOffsetYData)
    {
        // Calcuate position
        double x0, y0, x1, y1, x2, y2, x3, y3;
        // neighborLine goes to the engine along with the four edges, and the clip offset arrays
        // come straight from the engine without being reshaped here.
        BorderLineLayoutEngine.CalcDoubleDiagonalLayout(isUp, mainLine, topLine, bottomLine, leftLine, rightLine, neighborLine,
            out x0, out x1, out x2, out x3, out y0, out y1, out y2, out y3, out clipOffsetXData, out clipOffsetYData);
        // Position x
        xData = new double[4] { x0, x2, x1, x3 };

        // Position y
        yData = new double[4] { y0, y2, y1, y3 };
    }

    /// <summary>
    /// The twelve border lines are forwarded unchanged. Only bordersIndex decides the branch:
    /// EdgeTop and EdgeBottom are horizontal and everything else is vertical.
    /// </summary>
    public static void Layout(BorderLineLayoutEngine borderLineLayoutEngine, BordersIndex bordersIndex, BorderLine mainLine, BorderLine previousLine, BorderLine nextLine, BorderLine previousBreaker1, BorderLine previousBreaker2, BorderLine nextBreaker1, BorderLine nextBreaker2, BorderLine previousDiagonalDown, BorderLine previousDiagonalUp, BorderLine nextDiagonalDown, BorderLine nextDiagonalUp,
        out double[] xData, out double[] yData)
    {
        if (bordersIndex == BordersIndex.EdgeTop || bordersIndex == BordersIndex.EdgeBottom)
        {
            LayoutHorizontal(borderLineLayoutEngine, bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, out xData, out yData);
        }
        else
        {
            LayoutVertical(borderLineLayoutEngine, bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, out xData, out yData);
        }
    }
    
    /// <summary>
    /// The fixed coordinate is y, offset by -1, 0 and +1. With y0 = y1 = 10 the three segments sit
    /// at y 9, 10 and 11, and their x ranges are (x00, x01), (x10, x11) and (x20, x21), so the
    /// outer segments may end at different x than the middle one.
    /// </summary>
    public static void LayoutHorizontal(BorderLineLayoutEngine borderLineLayoutEngine, BordersIndex bordersIndex, BorderLine mainLine, BorderLine previousLine, BorderLine nextLine, BorderLine previousBreaker1, BorderLine previousBreaker2, BorderLine nextBreaker1, BorderLine nextBreaker2, BorderLine previousDiagonalDown, BorderLine previousDiagonalUp, BorderLine nextDiagonalDown, BorderLine nextDiagonalUp,
        out double[] xData, out double[] yData)
    {
        // Calcuate position
        borderLineLayoutEngine.CalcDoubleLayout(bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp,
            out double x0, out double x1, out double y0, out double y1, out double x00, out double x10, out double x20, 
            out double x01, out double x11, out double x21, out double y00, out double y10, out double y20, out double y01, out double y11, out double y21);
        // Position x
        xData = new double[6] { x00, x01, x10, x11, x20, x21 };

        // Position y
        yData = new double[6] { y0 - 1, y1 - 1, y0, y1, y0 + 1, y1 + 1 };
    }

    /// <summary>
    /// Mirror of LayoutHorizontal with the roles of x and y swapped. With x0 = x1 = 20 the segments
    /// sit at x 19, 20 and 21, and each segment's y range comes from (y00, y01), (y10, y11) and
    /// (y20, y21).
    /// </summary>
    public static void LayoutVertical(BorderLineLayoutEngine borderLineLayoutEngine, BordersIndex bordersIndex, BorderLine mainLine, BorderLine previousLine, BorderLine nextLine, BorderLine previousBreaker1, BorderLine previousBreaker2, BorderLine nextBreaker1, BorderLine nextBreaker2, BorderLine previousDiagonalDown, BorderLine previousDiagonalUp, BorderLine nextDiagonalDown, BorderLine nextDiagonalUp,
        out double[] xData, out double[] yData)
    {
        // Calcuate position
        borderLineLayoutEngine.CalcDoubleLayout(bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp,
            out double x0, out double x1, out double y0, out double y1, out double x00, out double x10, out double x20,
            out double x01, out double x11, out double x21, out double y00, out double y10, out double y20, out double y01, out double y11, out double y21);
        // Position x
        xData = new double[6] { x0 - 1, x1 - 1, x0, x1, x0 + 1, x1 + 1 };

        // Position y
        yData = new double[6] { y00, y01, y10, y11, y20, y21 };
    }

}
