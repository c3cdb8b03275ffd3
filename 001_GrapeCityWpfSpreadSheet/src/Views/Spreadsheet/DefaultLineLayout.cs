/*
 * Turns the endpoints that BorderLineLayoutEngine computes for a plain border line into two
 * parallel arrays, xData and yData, each holding a start and an end coordinate. Layout is the
 * entry point for edge borders. It sends the top and bottom edges to LayoutHorizontal and every
 * other index to LayoutVertical, and both pass the index on to the engine instance's
 * CalcNormalLayout. LayoutDiagonal handles cell diagonals through the engine's static
 * CalcNormalDiagonalLayout, so it needs no engine instance.
 */
using GrapeCity.Spreadsheet;
using System.Runtime.Versioning;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal class DefaultLineLayout
    {
        /// <summary>
        /// isUp and the four edge lines go to the engine unchanged, and the engine alone decides
        /// the endpoints.
        /// </summary>
        public static void LayoutDiagonal(bool isUp, BorderLine mainLine, BorderLine topLine, BorderLine bottomLine, BorderLine leftLine, BorderLine rightLine,
            out double[] xData, out double[] yData)
        {
            // Calcuate position
            double leftTopX, leftTopY, rightBottomX, rightBottomY;
            // The out arguments are passed with both x values first, then both y values. xData and
            // yData regroup them so index 0 is the left-top point and index 1 the right-bottom
            // point.
            BorderLineLayoutEngine.CalcNormalDiagonalLayout(isUp, mainLine, topLine, bottomLine, leftLine, rightLine,
                out leftTopX, out rightBottomX, out leftTopY, out rightBottomY);

            // Position x
            xData = new double[2] { leftTopX, rightBottomX };

            // Position y
            yData = new double[2] { leftTopY, rightBottomY };
            var backData = BorderLineLayoutEngine.GetBorderLineData(ref mainLine);
        }

        public static void Layout(BorderLineLayoutEngine borderLineLayoutEngine, BordersIndex bordersIndex, BorderLine mainLine, BorderLine previousLine, BorderLine nextLine, BorderLine previousBreaker1, BorderLine previousBreaker2, BorderLine nextBreaker1, BorderLine nextBreaker2,
            out double[] xData, out double[] yData)
        {
            // Only EdgeTop and EdgeBottom count as horizontal; any other index, including ones
            // that are not edges, falls to LayoutVertical.
            if (bordersIndex == BordersIndex.EdgeTop || bordersIndex == BordersIndex.EdgeBottom)
            {
                LayoutHorizontal(borderLineLayoutEngine, bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, out xData, out yData);
            }
            else
            {
                LayoutVertical(borderLineLayoutEngine, bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, out xData, out yData);
            }
        }

        public static void LayoutHorizontal(BorderLineLayoutEngine borderLineLayoutEngine, BordersIndex bordersIndex, BorderLine mainLine, BorderLine previousLine, BorderLine nextLine, BorderLine previousBreaker1, BorderLine previousBreaker2, BorderLine nextBreaker1, BorderLine nextBreaker2,
            out double[] xData, out double[] yData)
        {
            // Calcuate position
            double x0, x1, y0, y1;
            // Index 0 of each array is the start point (x0, y0) and index 1 the end point (x1,
            // y1). The horizontal and vertical paths build them the same way, and only
            // bordersIndex tells the engine which edge is meant.
            borderLineLayoutEngine.CalcNormalLayout(bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2,
                out x0, out x1, out y0, out y1);

            // Position x
            xData = new double[2] { x0, x1 };

            // Position y
            yData = new double[2] { y0, y1 };
        }

        public static void LayoutVertical(BorderLineLayoutEngine borderLineLayoutEngine, BordersIndex bordersIndex, BorderLine mainLine, BorderLine previousLine, BorderLine nextLine, BorderLine previousBreaker1, BorderLine previousBreaker2, BorderLine nextBreaker1, BorderLine nextBreaker2,
            out double[] xData, out double[] yData)
        {
            // Calcuate position
            double x0, x1, y0, y1;
            borderLineLayoutEngine.CalcNormalLayout(bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2,
                out x0, out x1, out y0, out y1);

            // Position x
            xData = new double[2] { x0, x1 };

            // Position y
            yData = new double[2] { y0, y1 };
            var backData = BorderLineLayoutEngine.GetBorderLineData(ref mainLine);
        }
    }
}
