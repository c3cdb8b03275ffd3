/*
 * Computes pixel offsets for cell border strokes in a grid view and builds the border presenters
 * that draw them. Each layout method starts from a base offset set by the line's drawing
 * thickness. It then moves the stroke's two ends according to the lines that meet at each end: the
 * neighbor continuing the same edge and the two breakers crossing it. These lines are ranked by
 * CompareGreater (weight first, darker color on ties), and double lines get rules of their own.
 * GetBorderLine and GetCellActualBorderLine supply the lines by resolving a cell edge through
 * merged ranges, viewport type, overflow data and cell or normal-style formats. DrawBorderGridLine
 * walks the visible rows and columns, creating or refreshing sorted row and cell presenters, then
 * revisits merged ranges that begin outside the viewport.
 */
namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;

using System;
using System.ComponentModel;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using Color = GrapeCity.Spreadsheet.Color;

/// <summary>
/// An instance is bound to one spreadsheet only so colors can be resolved for brightness ranking;
/// most layout helpers are static.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
internal sealed class BorderLineLayoutEngine
{
  #region Constants

  /// <summary>
  /// Only the low seven bits of a style decide emptiness: IsEmptyOrNoLine treats any style whose
  /// masked value is zero as no border, whatever the higher bits hold.
  /// </summary>
  private const BorderLineStyle BORDER_LINE_STYLE_MASK = (BorderLineStyle)0x7F;//127

  /// <summary>
  /// HORIZONTAL and VERTICAL select the axis the end offsets act on: top and bottom edges are
  /// shifted along x, left and right edges along y.
  /// </summary>
  public const int HORIZONTAL = 0;
  public const int VERTICAL = 1;
  /// <summary>
  /// PREVIOUS and NEXT name a stroke's two ends and double as signs: the helpers write "o -= type *
  /// k", which adds k at the previous end (type -1) and subtracts k at the next end (type 1), so
  /// one formula serves both ends.
  /// </summary>
  internal const int PREVIOUS = -1;
  internal const int NEXT = 1;

  #endregion

  /// <summary>
  /// Read only by GetBrightness, which resolves colors through this spreadsheet's workbook color
  /// manager.
  /// </summary>
  private BelnoRex _spread;

  #region Constructors

  public BorderLineLayoutEngine(BelnoRex spread)
  {
    _spread = spread;
  }

  #endregion

  #region Methods

  /// <summary>
  /// Ties go to line2: when CompareGreater does not rank line1 above line2, line2 is returned, so
  /// two equal lines yield the second argument.
  /// </summary>
  public BorderLine Max(BorderLine line1, BorderLine line2)
  {
    if (this.CompareGreater(line1, line2))
      return line1;

    return line2;
  }

  /// <summary>
  /// Two lines may be joined only when both are drawn, the first is not double, and they are equal;
  /// equality then means the second is not double either. Example: Thin black beside Thin black
  /// links, Thin black beside Thin red does not.
  /// </summary>
  public static bool CanLink(ref BorderLine borderLine1, ref BorderLine borderLine2)
  {
    if (IsEmptyOrNoLine(borderLine1.Style) || IsEmptyOrNoLine(borderLine2.Style))
      return false;

    if (IsDoubleLine(borderLine1))
      return false;

    return borderLine1.Equals(borderLine2);
  }

  public static bool IsDoubleLine(BorderLine line)
  {
    return line.Style == BorderLineStyle.Double;
  }

  /// <summary>
  /// Ranks by the style's Weight; only on equal weight does color decide, and then the darker line
  /// wins. Example: equal weight, black (brightness 0) against white (255): CompareGreater(black,
  /// white) is true. Equal weight and equal brightness return false in both orders, so neither line
  /// is greater.
  /// </summary>
  public bool CompareGreater(BorderLine line1, BorderLine line2)
  {
    BorderLineData data1 = GetBorderLineData(ref line1);
    BorderLineData data2 = GetBorderLineData(ref line2);
    if (data1.Weight == data2.Weight)
    {
      int brightness1 = this.GetBrightness(line1.Color);
      int brightness2 = this.GetBrightness(line2.Color);
      return brightness1 < brightness2;
    }

    return data1.Weight > data2.Weight;
  }

  /// <summary>
  /// Double lines always win here: a double borderLine2 beats a non-double borderLine1, and a double
  /// borderLine1 is kept against a non-double borderLine2, regardless of weight. Otherwise true when
  /// borderLine2 outranks borderLine1 by CompareGreater; a tie returns false.
  /// </summary>
  public bool CompareBorderLine(BorderLine borderLine1, BorderLine borderLine2)
  {
    bool b1 = IsDoubleLine(borderLine1);
    bool b2 = IsDoubleLine(borderLine2);
    if (!b1 && b2)
      return true;
    if (b1 && !b2)
      return false;

    if (this.CompareGreater(borderLine2, borderLine1))
      return true;

    return false;
  }

  /// <summary>
  /// Resolves the color to ARGB through the workbook's color manager, then takes an integer
  /// weighted channel sum whose weights total 1000, so 0-255 channels give 0 to 255. Example: pure
  /// red (255, 0, 0) gives 255 * 299 / 1000 = 76 after integer division; white gives 255, black 0.
  /// </summary>
  private int GetBrightness(Color color)
  {
    color = _spread.Workbook.WorkbookSet.ColorManager.ToArgbColor(_spread.Workbook, color);
    return (color.R * 299 + color.G * 587 + color.B * 114) / 1000;
  }

  /// <summary>
  /// Lays out the two parallel strokes of a double diagonal; in each name the first digit is the
  /// end (1 start, 2 end) and the second the stroke. It starts from CalcNormalDiagonalLayout, whose
  /// base is all zeros for a double main line. It spreads the strokes three units apart in x and
  /// one in y. Then it shifts the ends where a double top or bottom edge, or a side edge thicker
  /// than one unit, meets the corner. The clip arrays hold first-stroke start, first-stroke end,
  /// second-stroke start, second-stroke end.
  /// </summary>
  public static void CalcDoubleDiagonalLayout(bool isUp, BorderLine mainLine, BorderLine topLine, BorderLine bottomLine, BorderLine leftLine, BorderLine rightLine, BorderLine neighborLine, out double x1_1, out double x1_2, out double x2_1, out double x2_2, out double y1_1, out double y1_2, out double y2_1, out double y2_2, out double[] clipOffsetXData, out double[] clipOffsetYData)
  {
    double x1, x2, y1, y2;
    CalcNormalDiagonalLayout(isUp, mainLine, topLine, bottomLine, leftLine, rightLine, out x1, out x2, out y1, out y2);
    // Example for a double upward diagonal on a zero base: stroke 1 gets x -2 and y -1 at both
    // ends, stroke 2 gets x +1 and y 0; the downward branch swaps the x offsets, giving +1 and -2.
    if (isUp)
    {
      x1_1 = x1 - 2;
      x1_2 = x1 + 1;
      x2_1 = x2 - 2;
      x2_2 = x2 + 1;
      y1_1 = y1 - 1;
      y1_2 = y1;
      y2_1 = y2 - 1;
      y2_2 = y2;
    }
    else
    {
      x1_1 = x1 + 1;
      x1_2 = x1 - 2;
      x2_1 = x2 + 1;
      x2_2 = x2 - 2;
      y1_1 = y1 - 1;
      y1_2 = y1;
      y2_1 = y2 - 1;
      y2_2 = y2;
    }

    BorderLineData leftData = GetBorderLineData(ref leftLine);
    BorderLineData rightData = GetBorderLineData(ref rightLine);
    if (isUp)
    {
      // At the start of an upward diagonal, a double bottom edge lowers y of both strokes by one
      // and a left edge thicker than one unit raises x by one; both shifts apply together when
      // both hold. Example: x1_1 goes from -2 to -1 and y1_1 from -1 to -2.
      if (IsDoubleLine(bottomLine) && leftData.DrawingThickness > 1)
      {
        x1_1 += 1;
        y1_1 -= 1;
        y1_2 -= 1;
        x1_2 += 1;
      }
      else if (IsDoubleLine(bottomLine))
      {
          y1_1 -= 1;
          y1_2 -= 1;
      }
      else if (leftData.DrawingThickness > 1)
      {
        x1_1 += 1;
        x1_2 += 1;
      }

      // The end of an upward diagonal is handled the same way against the top and right edges with
      // the signs reversed: a double top edge raises y of both strokes by one, and a thick right
      // edge lowers x by one.
      if (IsDoubleLine(topLine) && rightData.DrawingThickness > 1)
      {
        y2_1 += 1;
        x2_1 -= 1;
        x2_2 -= 1;
        y2_2 += 1;
      }
      else if (IsDoubleLine(topLine))
      {
        y2_1 += 1;
        y2_2 += 1;
      }
      else if (rightData.DrawingThickness > 1)
      {
        x2_1 -= 1;
        x2_2 -= 1;
      }
    }
    else
    {
      // For a downward diagonal only a double top or bottom edge moves the ends; a thick side edge
      // on its own leaves them alone. A double top edge without a thick left edge still shifts
      // x1_1 by one but not x1_2.
      if (IsDoubleLine(topLine) && leftData.DrawingThickness > 1)
      {
        x1_1 += 1;
        y1_1 += 1;
        x1_2 += 1;
        y1_2 += 1;
      }
      else if (IsDoubleLine(topLine))
      {
        y1_1 += 1;
        x1_1 += 1;
        y1_2 += 1;
      }

      // A double bottom edge lowers y2 of both strokes by one, and with a thick right edge x2 of
      // both strokes drops by one too.
      if (IsDoubleLine(bottomLine) && rightData.DrawingThickness > 1)
      {
        y2_1 -= 1;
        y2_2 -= 1;
        x2_1 -= 1;
        x2_2 -= 1;
      }
      else if (IsDoubleLine(bottomLine))
      {
        y2_1 -= 1;
        y2_2 -= 1;
      }
    }

    // 裁剪线布局
    if (isUp)
    {
      // Clip x values are the stroke x offsets moved by fixed amounts: +2 at the start and -1 at
      // the end for upward diagonals, +1 and -2 for downward ones. Clip y values are copied
      // unchanged. Example: an upward double on a zero base has x1_1 = -2, so the first clip x is
      // 0.
      clipOffsetXData = new double[] { x1_1 + 2, x2_1 - 1, x1_2 + 2, x2_2 - 1 };
    }
    else
    {
      clipOffsetXData = new double[] { x1_1 + 1, x2_1 - 2, x1_2 + 1, x2_2 - 2 };
    }

    clipOffsetYData = new double[] { y1_1, y2_1, y1_2, y2_2 };
  }

  /// <summary>
  /// Lays out a double edge as three strokes: _1 and _3 are the two outer lines and _2 sits midway
  /// between them. All three start from the normal single-stroke layout of the edge. Each end is
  /// then classified by which lines meet there and adjusted by one of the Layout4 helpers. Only the
  /// coordinate along the edge changes: x for top and bottom edges, y for left and right. Diagonal
  /// edge indices throw InvalidOperationException before anything is assigned.
  /// </summary>
  public void CalcDoubleLayout(
    BordersIndex bordersIndex,
    BorderLine mainLine, BorderLine previousLine, BorderLine nextLine,
    BorderLine previousBreaker1, BorderLine previousBreaker2,
    BorderLine nextBreaker1, BorderLine nextBreaker2,
    BorderLine previousDiagonalDown, BorderLine previousDiagonalUp,
    BorderLine nextDiagonalDown, BorderLine nextDiagonalUp,
    out double x1, out double x2, out double y1, out double y2,
    out double x1_1, out double x1_2, out double x1_3, out double x2_1, out double x2_2, out double x2_3,
    out double y1_1, out double y1_2, out double y1_3, out double y2_1, out double y2_2, out double y2_3)
  {
    // 普通布局
    if (bordersIndex == BordersIndex.EdgeTop || bordersIndex == BordersIndex.EdgeBottom)
      this.CalcLayoutHorizontal(bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, out x1, out x2, out y1, out y2);
    else if (bordersIndex == BordersIndex.EdgeLeft || bordersIndex == BordersIndex.EdgeRight)
      this.CalcLayoutVertical(bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, out x1, out x2, out y1, out y2);
    else
      throw new System.InvalidOperationException();

    // The perpendicular coordinates are never touched after this copy, so all three strokes keep
    // the normal layout's offset across the edge.
    x1_1 = x1;
    x1_2 = x1;
    x1_3 = x1;
    x2_1 = x2;
    x2_2 = x2;
    x2_3 = x2;
    y1_1 = y1;
    y1_2 = y1;
    y1_3 = y1;
    y2_1 = y2;
    y2_2 = y2;
    y2_3 = y2;

    // HORIZONTAL means the offsets below act on x; VERTICAL, on y. Only the coordinate along the
    // line is adjusted.
    int direction = bordersIndex == BordersIndex.EdgeTop || bordersIndex == BordersIndex.EdgeBottom ? HORIZONTAL : VERTICAL;

    // Classifies the previous end. It is a crossroad when both breakers and the previous neighbor
    // are double, and a turn when exactly one breaker is double. It is a T when both breakers are
    // double but the neighbor is not. Otherwise it is connected: neither breaker is double,
    // whatever the neighbor. The crossroad test runs first, so by the T branch the neighbor is
    // already known not to be double.
    bool isDoubleBreaker1 = IsDoubleLine(previousBreaker1);
    bool isDoubleBreaker2 = IsDoubleLine(previousBreaker2);
    bool isDoubleLine = IsDoubleLine(previousLine);
    if (isDoubleBreaker1 && isDoubleBreaker2 && isDoubleLine)
    {
      if (direction == HORIZONTAL)
      {
        Layout4CrossRoad(direction, mainLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, PREVIOUS, ref x1_1, ref x1_3);
      }
      else if (direction == VERTICAL)
      {
        Layout4CrossRoad(direction, mainLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, PREVIOUS, ref y1_1, ref y1_3);
      }
    }
    else if (isDoubleBreaker1 && !isDoubleBreaker2)
    {
      if (direction == HORIZONTAL)
      {
        // In a turn the ref order follows which breaker is double. With breaker 1 the helper's o1
        // is stroke _3 and o3 is stroke _1; with breaker 2 they are _1 and _3. The double-breaker
        // rule therefore always lands on the helper's o3.
        Layout4TurnRoad(direction, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, PREVIOUS, 1, ref x1_3, ref x1_1);
      }
      else if (direction == VERTICAL)
      {
        Layout4TurnRoad(direction, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, PREVIOUS, 1, ref y1_3, ref y1_1);
      }
    }
    else if (!isDoubleBreaker1 && isDoubleBreaker2)
    {
      if (direction == HORIZONTAL)
      {
        Layout4TurnRoad(direction, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, PREVIOUS, 2, ref x1_1, ref x1_3);
      }
      else if (direction == VERTICAL)
      {
        Layout4TurnRoad(direction, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, PREVIOUS, 2, ref y1_1, ref y1_3);
      }
    }
    else if (isDoubleBreaker1 && isDoubleBreaker2 && !isDoubleLine)
    {
      if (direction == HORIZONTAL)
      {
        Layout4TRoad(direction, mainLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, PREVIOUS, ref x1_1, ref x1_3);
      }
      else if (direction == VERTICAL)
      {
        Layout4TRoad(direction, mainLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, PREVIOUS, ref y1_1, ref y1_3);
      }
    }
    else
    {
      if (direction == HORIZONTAL)
      {
        Layout4Connected(direction, mainLine, previousLine, nextLine, previousBreaker1, nextBreaker1, previousBreaker2, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, PREVIOUS, ref x1_1, ref x1_3);
      }
      else if (direction == VERTICAL)
      {
        Layout4Connected(direction, mainLine, previousLine, nextLine, previousBreaker1, nextBreaker1, previousBreaker2, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, PREVIOUS, ref y1_1, ref y1_3);
      }
    }

    // The next end repeats the same classification with the next breakers and neighbor; passing
    // NEXT makes every helper subtract where it added at the previous end.
    isDoubleBreaker1 = IsDoubleLine(nextBreaker1);
    isDoubleBreaker2 = IsDoubleLine(nextBreaker2);
    bool isDoubleNext = IsDoubleLine(nextLine);
    if (isDoubleBreaker1 && isDoubleBreaker2 && isDoubleNext)
    {
      if (direction == HORIZONTAL)
      {
        Layout4CrossRoad(direction, mainLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, NEXT, ref x2_1, ref x2_3);
      }
      else if (direction == VERTICAL)
      {
        Layout4CrossRoad(direction, mainLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, NEXT, ref y2_1, ref y2_3);
      }
    }
    else if (isDoubleBreaker1 && !isDoubleBreaker2)
    {
      if (direction == HORIZONTAL)
      {
        Layout4TurnRoad(direction, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, NEXT, 1, ref x2_3, ref x2_1);
      }
      else if (direction == VERTICAL)
      {
        Layout4TurnRoad(direction, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, NEXT, 1, ref y2_3, ref y2_1);
      }
    }
    else if (!isDoubleBreaker1 && isDoubleBreaker2)
    {
      if (direction == HORIZONTAL)
      {
        Layout4TurnRoad(direction, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, NEXT, 2, ref x2_1, ref x2_3);
      }
      else if (direction == VERTICAL)
      {
        Layout4TurnRoad(direction, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, NEXT, 2, ref y2_1, ref y2_3);
      }
    }
    else if (isDoubleBreaker1 && isDoubleBreaker2 && !isDoubleNext)
    {
      if (direction == HORIZONTAL)
      {
        Layout4TRoad(direction, mainLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, NEXT, ref x2_1, ref x2_3);
      }
      else if (direction == VERTICAL)
      {
        Layout4TRoad(direction, mainLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, NEXT, ref y2_1, ref y2_3);
      }
    }
    else
    {
      if (direction == HORIZONTAL)
      {
        Layout4Connected(direction, mainLine, previousLine, nextLine, previousBreaker1, nextBreaker1, previousBreaker2, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, NEXT, ref x2_1, ref x2_3);
      }
      else if (direction == VERTICAL)
      {
        Layout4Connected(direction, mainLine, previousLine, nextLine, previousBreaker1, nextBreaker1, previousBreaker2, nextBreaker2, previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, NEXT, ref y2_1, ref y2_3);
      }
    }

    // The middle stroke is recomputed as the average of the outer strokes at each end. Example:
    // x1_1 = 2 and x1_3 = 3 give x1_2 = 2.5.
    if (direction == HORIZONTAL)
    {
      x1_2 = (x1_1 + x1_3) / 2;
      x2_2 = (x2_1 + x2_3) / 2;
    }
    else
    {
      y1_2 = (y1_1 + y1_3) / 2;
      y2_2 = (y2_1 + y2_3) / 2;
    }
  }

  /// <summary>
  /// Breaker 1 maps to the previous diagonal pair and breaker 2 to the next pair, so the diagonal
  /// Layout4TurnRoad compares with the main line follows the breaker number; any other value yields
  /// NoLine.
  /// </summary>
  private static BorderLine GetDiagonal(BorderLine previousDiagonalDown, BorderLine previousDiagonalUp, BorderLine nextDiagonalDown, BorderLine nextDiagonalUp, int type, int breaker)
  {
    if (breaker == 1)
    {
      return GetPreviousDiagonal(previousDiagonalDown, previousDiagonalUp, type);
    }
    else if (breaker == 2)
    {
      return GetNextDiagonal(nextDiagonalDown, nextDiagonalUp, type);
    }

    return BorderLine.NoLine;
  }

  private static BorderLine GetBreaker(BorderLine previousBreaker1, BorderLine nextBreaker1, BorderLine previousBreaker2, BorderLine nextBreaker2, int type, int breaker)
  {
    if (breaker == 1)
    {
      return GetBreaker1(previousBreaker1, nextBreaker1, type);
    }
    else if (breaker == 2)
    {
      return GetBreaker2(previousBreaker2, nextBreaker2, type);
    }

    return BorderLine.NoLine;
  }

  /// <summary>
  /// In the previous diagonal pair, the previous end reads the upward diagonal and the next end the
  /// downward one; GetNextDiagonal uses the opposite pairing. Any type other than PREVIOUS or NEXT
  /// yields NoLine, as in the breaker and neighbor getters below.
  /// </summary>
  private static BorderLine GetPreviousDiagonal(BorderLine previousDiagonalDown, BorderLine previousDiagonalUp, int type)
  {
    if (type == PREVIOUS)
      return previousDiagonalUp;
    else if (type == NEXT)
      return previousDiagonalDown;
    return BorderLine.NoLine;
  }

  private static BorderLine GetNextDiagonal(BorderLine nextDiagonalDown, BorderLine nextDiagonalUp, int type)
  {
    if (type == PREVIOUS)
      return nextDiagonalDown;
    else if (type == NEXT)
      return nextDiagonalUp;
    return BorderLine.NoLine;
  }

  private static BorderLine GetBreaker1(BorderLine previousBreaker1, BorderLine nextBreaker1, int type)
  {
    if (type == PREVIOUS)
      return previousBreaker1;
    else if (type == NEXT)
      return nextBreaker1;
    return BorderLine.NoLine;
  }

  private static BorderLine GetBreaker2(BorderLine previousBreaker2, BorderLine nextBreaker2, int type)
  {
    if (type == PREVIOUS)
      return previousBreaker2;
    else if (type == NEXT)
      return nextBreaker2;
    return BorderLine.NoLine;
  }

  /// <summary>
  /// Picks previousLine for PREVIOUS and nextLine for NEXT; mainLine is not consulted.
  /// </summary>
  private static BorderLine GetNeighbor(BorderLine mainLine, BorderLine previousLine, BorderLine nextLine, int type)
  {
    if (type == PREVIOUS)
      return previousLine;
    else if (type == NEXT)
      return nextLine;
    return BorderLine.NoLine;
  }

  /// <summary>
  /// Handles an end where neither breaker is double. Only a double neighbor moves the strokes, and
  /// it moves o1 and o3 by the same amount. offset is the Thickness of the stronger breaker at this
  /// end, or 1 when that breaker is empty. The diagonal adjustment at the bottom applies whether or
  /// not the neighbor is double.
  /// </summary>
  private void Layout4Connected(int direction, BorderLine mainLine, BorderLine previousLine, BorderLine nextLine,
    BorderLine previousBreaker1, BorderLine nextBreaker1,
    BorderLine previousBreaker2, BorderLine nextBreaker2,
    BorderLine previousDiagonalDown, BorderLine previousDiagonalUp,
    BorderLine nextDiagonalDown, BorderLine nextDiagonalUp, int type,
    ref double o1, ref double o3)
  {
    //添加对角线引起的布局偏移
    BorderLine neighbor = GetNeighbor(mainLine, previousLine, nextLine, type);
    BorderLine prevDiagonal = GetPreviousDiagonal(previousDiagonalDown, previousDiagonalUp, type);
    BorderLine nextDiagonal = GetNextDiagonal(nextDiagonalDown, nextDiagonalUp, type);
    if (IsDoubleLine(neighbor))
    {
      double offset = 1;
      BorderLine breaker = Max(GetBreaker1(previousBreaker1, nextBreaker1, type), GetBreaker2(previousBreaker2, nextBreaker2, type));
      if (!IsEmptyOrNoLine(breaker.Style))
      {
        offset = GetBorderLineData(ref breaker).Thickness;
      }

      // Main ranking at least as high as the neighbor: both strokes move one unit at the next end,
      // but at the previous end only when offset is 1. Neighbor winning: they move two units, or
      // three at the next end when offset is not 1. Example: next end, neighbor outranks main,
      // breaker Thickness 2: o1 and o3 each drop by 3.
      if (CompareGreater(mainLine, neighbor) || neighbor.Equals(mainLine))
      {
        if (type == NEXT)
        {
          o1 -= type;
          o3 -= type;
        }
        else
        {
          if (offset == 1)
          {
            o1 -= type;
            o3 -= type;
          }
        }
      }
      else
      {
        if (type == NEXT)
        {
          if (offset == 1)
          {
            o1 -= type * 2;
            o3 -= type * 2;
          }
          else
          {
            o1 -= type * 3;
            o3 -= type * 3;
          }
        }
        else
        {
          o1 -= type * 2;
          o3 -= type * 2;
        }
      }

    }

    // A diagonal equal to the main line shortens a stroke further, by three units on horizontal
    // edges and one on vertical ones; the previous diagonal acts on o1 and the next one on o3.
    // Example at the next end of a horizontal edge: o1 -= 3.
    if (mainLine.Equals(prevDiagonal))
    {
      o1 -= direction == HORIZONTAL ? type * 3 : type;
    }
    if (mainLine.Equals(nextDiagonal))
    {
      o3 -= direction == HORIZONTAL ? type * 3 : type;
    }
  }

  /// <summary>
  /// Each outer stroke is governed by one breaker at this end: o1 by breaker 1, o3 by breaker 2. A
  /// stroke moves two units when the main line ranks at least as high as its breaker, otherwise
  /// three. Example at the previous end, main outranking breaker 1 but losing to breaker 2: o1 += 2
  /// and o3 += 3.
  /// </summary>
  private void Layout4CrossRoad(
    int direction,
    BorderLine mainLine,
    BorderLine previousBreaker1, BorderLine previousBreaker2,
    BorderLine nextBreaker1, BorderLine nextBreaker2,
    BorderLine previousDiagonalDown, BorderLine previousDiagonalUp,
    BorderLine nextDiagonalDown, BorderLine nextDiagonalUp,
    int type, ref double o1, ref double o3)
  {
    BorderLine prevBreaker = GetBreaker1(previousBreaker1, nextBreaker1, type);
    BorderLine nextBreaker = GetBreaker2(previousBreaker2, nextBreaker2, type);
    if (CompareGreater(mainLine, prevBreaker) || mainLine.Equals(prevBreaker))
    {
      o1 -= type * 2;
    }
    else
    {
      o1 -= type * 3;
    }

    if (CompareGreater(mainLine, nextBreaker) || (mainLine).Equals(nextBreaker))
    {
      o3 -= type * 2;
    }
    else
    {
      o3 -= type * 3;
    }

    //添加对角线引起的布局偏移
    BorderLine prevDiagonal = GetPreviousDiagonal(previousDiagonalDown, previousDiagonalUp, type);
    BorderLine nextDiagonal = GetNextDiagonal(nextDiagonalDown, nextDiagonalUp, type);
    if (mainLine.Equals(prevDiagonal))
    {
      o1 -= direction == HORIZONTAL ? type * 3 : type;
    }
    if (mainLine.Equals(nextDiagonal))
    {
      o3 -= direction == HORIZONTAL ? type * 3 : type;
    }
  }

  /// <summary>
  /// Here breaker1 is the double breaker chosen by the breaker argument. o3 moves two or three
  /// units against it as in the crossroad case, plus the diagonal adjustment tied to that breaker.
  /// o1 then depends on the neighbor. A double neighbor that strictly outranks the main line moves
  /// o1 three units. With a neighbor that is not double, a breaker that strictly outranks the main
  /// line moves o1 one unit.
  /// </summary>
  private void Layout4TurnRoad(int direction, BorderLine mainLine,
    BorderLine previousLine, BorderLine nextLine,
    BorderLine previousBreaker1, BorderLine previousBreaker2,
    BorderLine nextBreaker1, BorderLine nextBreaker2,
    BorderLine previousDiagonalDown, BorderLine previousDiagonalUp,
    BorderLine nextDiagonalDown, BorderLine nextDiagonalUp, int type, int breaker,
    ref double o1, ref double o3)
  {
    // type = -1: prev
    // type = 1: next
    BorderLine breaker1 = GetBreaker(previousBreaker1, nextBreaker1, previousBreaker2, nextBreaker2, type, breaker);
    BorderLine neighbor = GetNeighbor(mainLine, previousLine, nextLine, type);
    bool isNeighborDouble = IsDoubleLine(GetNeighbor(mainLine, previousLine, nextLine, type));
    BorderLine diagonal = GetDiagonal(previousDiagonalDown, previousDiagonalUp, nextDiagonalDown, nextDiagonalUp, type, breaker);

    if (CompareGreater(mainLine, breaker1) || mainLine.Equals(breaker1))
    {
      o3 -= type * 2;
    }
    else
    {
      o3 -= type * 3;
    }

    //添加对角线引起的布局偏移
    if (mainLine.Equals(diagonal))
    {
      o3 -= direction == HORIZONTAL ? type * 3 : type;
    }
    if (isNeighborDouble)
    {
      if (!mainLine.Equals(neighbor) && !CompareGreater(mainLine, neighbor))
      {
        o1 -= type * 3;
      }
    }
    else
    {
      if (!CompareGreater(mainLine, breaker1) && !mainLine.Equals(breaker1))
      {
        o1 -= type;
      }
    }
  }

  /// <summary>
  /// Uses the same arithmetic as Layout4CrossRoad. Breaker 1 governs o1 and breaker 2 governs o3,
  /// with two units when the main line ranks at least as high and three otherwise, followed by the
  /// same diagonal adjustment.
  /// </summary>
  private void Layout4TRoad(int direction, BorderLine mainLine,
    BorderLine previousBreaker1, BorderLine previousBreaker2,
    BorderLine nextBreaker1, BorderLine nextBreaker2,
    BorderLine previousDiagonalDown, BorderLine previousDiagonalUp,
    BorderLine nextDiagonalDown, BorderLine nextDiagonalUp, int type,
    ref double o1, ref double o3)
  {
    BorderLine prevBreaker = GetBreaker1(previousBreaker1, nextBreaker1, type);
    BorderLine nextBreaker = GetBreaker2(previousBreaker2, nextBreaker2, type);
    if (CompareGreater(mainLine, prevBreaker) || mainLine.Equals(prevBreaker))
    {
      o1 -= type * 2;
    }
    else
    {
      o1 -= type * 3;
    }

    if (CompareGreater(mainLine, nextBreaker) || mainLine.Equals(nextBreaker))
    {
      o3 -= type * 2;
    }
    else
    {
      o3 -= type * 3;
    }

    //添加对角线引起的布局偏移
    BorderLine prevDiagonal = GetPreviousDiagonal(previousDiagonalDown, previousDiagonalUp, type);
    BorderLine nextDiagonal = GetNextDiagonal(nextDiagonalDown, nextDiagonalUp, type);
    if (mainLine.Equals(prevDiagonal))
    {
      o1 -= direction == HORIZONTAL ? type * 3 : type;
    }
    if (mainLine.Equals(nextDiagonal))
    {
      o3 -= direction == HORIZONTAL ? type * 3 : type;
    }
  }

  /// <summary>
  /// Lays out a left or right edge. x1 and x2 are -1 when the line's DrawingThickness is 2 and -0.5
  /// otherwise, with no difference between EdgeLeft and EdgeRight. y1 and y2 start at 0 and are set
  /// by the previous end and the next end. Each end ranks the main line against the stronger of its
  /// two breakers and against the neighbor continuing the edge.
  /// </summary>
  private void CalcLayoutVertical(BordersIndex bordersIndex,
    BorderLine mainLine, BorderLine previousLine, BorderLine nextLine,
    BorderLine previousBreaker1, BorderLine previousBreaker2, BorderLine nextBreaker1, BorderLine nextBreaker2,
    out double x1, out double x2, out double y1, out double y2)
  {
    y1 = 0;
    y2 = 0;
    if (GetBorderLineData(ref mainLine).DrawingThickness == 2)
    {
      if (bordersIndex == BordersIndex.EdgeRight)
      {
        x1 = -1;
        x2 = -1;
      }
      else
      {
        x1 = -1;
        x2 = -1;
      }
    }
    else
    {
      if (bordersIndex == BordersIndex.EdgeRight)
      {
        x1 = -0.5;
        x2 = -0.5;
      }
      else
      {
        x1 = -0.5;
        x2 = -0.5;
      }
    }

    BorderLine breaker = Max(previousBreaker1, previousBreaker2);
    // When IsAllowExtend refuses, the start moves +1 and none of the ranking rules apply. This
    // happens when the main line is not double and two or more doubles meet at the previous end.
    if (!IsAllowExtend(mainLine, previousLine, previousBreaker1, previousBreaker2, nextLine, nextBreaker1, nextBreaker2, PREVIOUS))
    {
      y1 += 1;
    }
    else
    {
      // A double main line meeting any double at the previous end takes y1 -= 2, and the goto
      // skips the remaining previous-end rules.
      if (IsDoubleLine(mainLine))
      {
        if (IsDoubleLine(previousBreaker1) || IsDoubleLine(previousBreaker2) || IsDoubleLine(previousLine))
        {
          y1 -= 2;
          goto CALC_NEXT;
        }
      }

      // A breaker outranking the main line moves the start only when its Thickness is 3 (+1);
      // thickness 1 or 2 leaves it. When no ranking holds either way and the lines differ (same
      // rank, unequal lines), y1 stays 0.
      if (CompareGreater(breaker, mainLine))
      {
        BorderLineData breakerData = GetBorderLineData(ref breaker);
        if (breakerData.Thickness == 3)
        {
          y1 += 1;
        }
        else if (breakerData.Thickness == 2)
        {
          y1 += 0;
        }
        else if (breakerData.Thickness == 1)
        {
          y1 += 0;
        }
      }
      else if (CompareGreater(mainLine, breaker))
      {
        // Main outranking both breaker and neighbor moves the start -2 for breaker thickness 3 or
        // 2 and -1 for thickness 1. Example: main Thin, breaker of Thickness 1, weaker neighbor:
        // y1 = -1.
        if (CompareGreater(mainLine, previousLine))
        {
          BorderLineData breakerData = GetBorderLineData(ref breaker);
          if (breakerData.Thickness == 3)
          {
            y1 -= 2;
          }
          else if (breakerData.Thickness == 2)
          {
            y1 -= 2;
          }
          else if (breakerData.Thickness == 1)
          {
            y1 -= 1;
          }
        }
        else
        {
          // When the neighbor outranks the main line and also outranks the breaker, only a breaker
          // of Thickness 3 moves the start (+1); an equal neighbor changes nothing.
          if (!mainLine.Equals(previousLine))
          {
            if (CompareGreater(previousLine, breaker))
            {
              BorderLineData breakerData = GetBorderLineData(ref breaker);
              if (breakerData.Thickness == 3)
              {
                y1 += 1;
              }
              else if (breakerData.Thickness == 2)
              {
                y1 += 0;
              }
              else if (breakerData.Thickness == 1)
              {
                y1 += 0;
              }
            }
            else
            {
              y1 -= 0;
            }
          }
        }
      }
      else if (breaker.Equals(mainLine))
      {
        // A breaker equal to the main line is treated like a weaker breaker, but only when the
        // main line also beats the neighbor.
        if (CompareGreater(mainLine, previousLine))
        {
          BorderLineData breakerData = GetBorderLineData(ref breaker);
          if (breakerData.Thickness == 3)
          {
            y1 -= 2;
          }
          else if (breakerData.Thickness == 2)
          {
            y1 -= 2;
          }
          else if (breakerData.Thickness == 1)
          {
            y1 -= 1;
          }
        }
      }
    }

// The next end takes the stronger of the next breakers and applies its own ladder. Refusal to
// extend gives y2 -= 2, and a double main line meeting any double there gives y2 += 1. A winning
// breaker gives -2 for thickness 3 or 2 and -1 for thickness 1. Those cases return at once.
CALC_NEXT:
    breaker = Max(nextBreaker1, nextBreaker2);
    if (!IsAllowExtend(mainLine, previousLine, previousBreaker1, previousBreaker2, nextLine, nextBreaker1, nextBreaker2, NEXT))
    {
      y2 -= 2;
    }
    else
    {
      if (IsDoubleLine(mainLine))
      {
        if (IsDoubleLine(nextBreaker1) || IsDoubleLine(nextBreaker2) || IsDoubleLine(nextLine))
        {
          y2 += 1;
          return;
        }
      }

      if (CompareGreater(breaker, mainLine))
      {
        BorderLineData breakerData = GetBorderLineData(ref breaker);
        if (breakerData.Thickness == 3)
        {
          y2 -= 2;
          return;
        }
        else if (breakerData.Thickness == 2)
        {
          y2 -= 2;
          return;
        }
        else if (breakerData.Thickness == 1)
        {
          y2 -= 1;
          return;
        }
      }
      else if (CompareGreater(mainLine, breaker))
      {
        // When the main line beats the neighbor, only breaker thickness 3 moves the end (+1); the
        // three thickness checks are separate ifs, but a single value matches at most one. When
        // the neighbor is stronger and not equal, y2 -= 1.
        if (CompareGreater(mainLine, nextLine))
        {
          BorderLineData breakerData = GetBorderLineData(ref breaker);
          if (breakerData.Thickness == 3)
          {
            y2 += 1;
          }
          if (breakerData.Thickness == 2)
          {
            y2 += 0;
          }
          if (breakerData.Thickness == 1)
          {
            y2 += 0;
            return;
          }
        }
        else
        {
          if (!mainLine.Equals(nextLine))
          {
            y2 -= 1;
            return;
          }
        }
      }
      else if (breaker.Equals(mainLine))
      {
        // A breaker equal to the main line follows the same rules as a weaker breaker: +1 for
        // thickness 3 when main beats the neighbor, -1 when an unequal neighbor is not beaten.
        if (CompareGreater(mainLine, nextLine))
        {
          BorderLineData breakerData = GetBorderLineData(ref breaker);
          if (breakerData.Thickness == 3)
          {
            y2 += 1;
          }
          if (breakerData.Thickness == 2)
          {
            y2 += 0;
          }
          if (breakerData.Thickness == 1)
          {
            y2 += 0;
            return;
          }
        }
        else
        {
          if (!mainLine.Equals(nextLine))
          {
            y2 -= 1;
          }
        }
      }
    }
  }

  /// <summary>
  /// Base offsets for a single-stroke diagonal, chosen only by direction and by the main line's
  /// DrawingThickness (1, 2, or any other value); the four side lines are not read. A double line
  /// yields all zeros, which CalcDoubleDiagonalLayout then spreads into two strokes. Example:
  /// upward with DrawingThickness 2 gives x1 -0.5, x2 -0.5, y1 -0.5, y2 0.5.
  /// </summary>
  public static void CalcNormalDiagonalLayout(bool isUp, BorderLine mainLine, BorderLine topLine, BorderLine bottomLine, BorderLine leftLine, BorderLine rightLine, out double x1, out double x2, out double y1, out double y2)
  {
    BorderLineData data = GetBorderLineData(ref mainLine);
    if (isUp)
    {
      if (mainLine.Style == BorderLineStyle.Double)
      {
        x1 = 0;
        x2 = 0;
        y1 = 0;
        y2 = 0;
        return;
      }
      if (data.DrawingThickness == 1)
      {
        x1 = -0.5;
        x2 = 0;
        y1 = 0;
        y2 = -0.5;
      }
      else if (data.DrawingThickness == 2)
      {
        x1 = -0.5;
        x2 = -0.5;
        y1 = -0.5;
        y2 = 0.5;
      }
      else
      {
        x1 = -0.5;
        x2 = -0.5;
        y1 = -0.5;
        y2 = 0;
      }
    }
    else
    {
      if (mainLine.Style == BorderLineStyle.Double)
      {
        x1 = 0;
        x2 = 0;
        y1 = 0;
        y2 = 0;
        return;
      }
      if (data.DrawingThickness == 1)
      {
        x1 = -0.5;
        x2 = 0;
        y1 = -0.5;
        y2 = 0;
      }
      else if (data.DrawingThickness == 2)
      {
        x1 = -0.5;
        x2 = -0.5;
        y1 = 0.5;
        y2 = -0.5;
      }
      else
      {
        x1 = -0.5;
        x2 = -0.5;
        y1 = 0;
        y2 = -0.5;
      }
    }
  }

  /// <summary>
  /// Single-stroke entry point: top and bottom edges go to CalcLayoutHorizontal, left and right to
  /// CalcLayoutVertical, and any other index, diagonals included, throws InvalidOperationException.
  /// </summary>
  public void CalcNormalLayout(BordersIndex bordersIndex, BorderLine mainLine, BorderLine previousLine, BorderLine nextLine, BorderLine previousBreaker1, BorderLine previousBreaker2, BorderLine nextBreaker1, BorderLine nextBreaker2, out double x1, out double x2, out double y1, out double y2)
  {
    if (bordersIndex == BordersIndex.EdgeTop || bordersIndex == BordersIndex.EdgeBottom)
    {
      this.CalcLayoutHorizontal(bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, out x1, out x2, out y1, out y2);
    }
    else if (bordersIndex == BordersIndex.EdgeLeft || bordersIndex == BordersIndex.EdgeRight)
    {
      this.CalcLayoutVertical(bordersIndex, mainLine, previousLine, nextLine, previousBreaker1, previousBreaker2, nextBreaker1, nextBreaker2, out x1, out x2, out y1, out y2);
    }
    else
      throw new System.InvalidOperationException();
  }

  /// <summary>
  /// Mirrors CalcLayoutVertical with the axes swapped: y1 and y2 hold the fixed offset (-1 for
  /// DrawingThickness 2, else -0.5) and x1 and x2 are adjusted at the ends. The rules match the
  /// vertical ones except at the next end, where a winning breaker of Thickness 2 moves x2 by -1
  /// instead of -2.
  /// </summary>
  private void CalcLayoutHorizontal(BordersIndex bordersIndex, BorderLine mainLine, BorderLine previousLine, BorderLine nextLine, BorderLine previousBreaker1, BorderLine previousBreaker2, BorderLine nextBreaker1, BorderLine nextBreaker2, out double x1, out double x2, out double y1, out double y2)
  {
    if (GetBorderLineData(ref mainLine).DrawingThickness == 2)
    {
      if (bordersIndex == BordersIndex.EdgeBottom)
      {
        y1 = -1;
        y2 = -1;
      }
      else
      {
        y1 = -1;
        y2 = -1;
      }
    }
    else
    {
      if (bordersIndex == BordersIndex.EdgeBottom)
      {
        y1 = -0.5;
        y2 = -0.5;
      }
      else
      {
        y1 = -0.5;
        y2 = -0.5;
      }
    }

    x1 = 0;
    x2 = 0;
    BorderLine breaker = Max(previousBreaker1, previousBreaker2);
    // Example: main Thin and not double, with previousLine and previousBreaker1 both Double:
    // IsAllowExtend counts 2 and refuses, so x1 becomes +1.
    if (!IsAllowExtend(mainLine, previousLine, previousBreaker1, previousBreaker2, nextLine, nextBreaker1, nextBreaker2, PREVIOUS))
    {
      x1 += 1;
    }
    else
    {
      if (IsDoubleLine(mainLine))
      {
        if (IsDoubleLine(previousBreaker1) || IsDoubleLine(previousBreaker2) || IsDoubleLine(previousLine))
        {
          x1 -= 2;
          goto CALC_NEXT;
        }
      }

      // The previous-end ranking ladder matches the vertical one case by case, applied to x1.
      if (CompareGreater(breaker, mainLine))
      {
        BorderLineData breakerData = GetBorderLineData(ref breaker);
        if (breakerData.Thickness == 3)
        {
          x1 += 1;
        }
        else if (breakerData.Thickness == 2)
        {
          x1 += 0;
        }
        else if (breakerData.Thickness == 1)
        {
          x1 += 0;
        }
      }
      else if (CompareGreater(mainLine, breaker))
      {
        if (CompareGreater(mainLine, previousLine))
        {
          BorderLineData breakerData = GetBorderLineData(ref breaker);
          if (breakerData.Thickness == 3)
          {
            x1 -= 2;
          }
          else if (breakerData.Thickness == 2)
          {
            x1 -= 2;
          }
          else if (breakerData.Thickness == 1)
          {
            x1 -= 1;
          }
        }
        else
        {
          if (!mainLine.Equals(previousLine))
          {
            if (CompareGreater(previousLine, breaker))
            {
              BorderLineData breakerData = GetBorderLineData(ref breaker);
              if (breakerData.Thickness == 3)
              {
                x1 += 1;
              }
              else if (breakerData.Thickness == 2)
              {
                x1 += 0;
              }
              else if (breakerData.Thickness == 1)
              {
                x1 += 0;
              }
            }
            else
            {
              x1 -= 0;
            }
          }
        }
      }
      else if (breaker.Equals(mainLine))
      {
        if (CompareGreater(mainLine, previousLine))
        {
          BorderLineData breakerData = GetBorderLineData(ref breaker);
          if (breakerData.Thickness == 3)
          {
            x1 -= 2;
          }
          else if (breakerData.Thickness == 2)
          {
            x1 -= 2;
          }
          else if (breakerData.Thickness == 1)
          {
            x1 -= 1;
          }
        }
      }
    }

CALC_NEXT:
    breaker = Max(nextBreaker1, nextBreaker2);
    if (!IsAllowExtend(mainLine, previousLine, previousBreaker1, previousBreaker2, nextLine, nextBreaker1, nextBreaker2, NEXT))
    {
      x2 -= 2;
    }
    else
    {
      if (IsDoubleLine(mainLine))
      {
        if (IsDoubleLine(nextBreaker1) || IsDoubleLine(nextBreaker2) || IsDoubleLine(nextLine))
        {
          x2 += 1;
          return;
        }
      }

      // Unlike the vertical edge, a winning breaker of Thickness 2 moves the end only one unit
      // here; the thickness 3 and 1 cases match.
      if (CompareGreater(breaker, mainLine))
      {
        BorderLineData breakerData = GetBorderLineData(ref breaker);
        if (breakerData.Thickness == 3)
        {
          x2 -= 2;
        }
        else if (breakerData.Thickness == 2)
        {
          x2 -= 1;
        }
        else if (breakerData.Thickness == 1)
        {
          x2 -= 1;
        }
      }
      else if (CompareGreater(mainLine, breaker))
      {
        if (CompareGreater(mainLine, nextLine))
        {
          BorderLineData breakerData = GetBorderLineData(ref breaker);
          if (breakerData.Thickness == 3 && breakerData.Thickness == 3)
          {
            x2 += 1;
          }
          if (breakerData.Thickness == 2)
          {
            x2 += 0;
          }
          if (breakerData.Thickness == 1)
          {
            x2 += 0;
          }
        }
        else
        {
          if (!mainLine.Equals(nextLine))
          {
            x2 -= 1;
          }
        }
      }
      else if (breaker.Equals(mainLine))
      {
        if (CompareGreater(mainLine, nextLine))
        {
          BorderLineData breakerData = GetBorderLineData(ref breaker);
          if (breakerData.Thickness == 3)
          {
            x2 += 1;
          }
          if (breakerData.Thickness == 2)
          {
            x2 += 0;
          }
          if (breakerData.Thickness == 1)
          {
            x2 += 0;
          }
        }
        else
        {
          if (!mainLine.Equals(nextLine))
          {
            x2 -= 1;
          }
        }
      }
    }
  }

  /// <summary>
  /// Pairs a border line with the brush that paints it. Empty or no-line styles return a ComboLine
  /// whose fields are left at their defaults. Automatic colors follow the active sheet's gridline
  /// setting: black when the default gridline color is on, otherwise the sheet's gridline color
  /// index minus 8, resolved to ARGB. Explicit colors become a brush through
  /// spread.SharedObjects.GetBrush.
  /// </summary>
  internal static ComboLine CreateComBoLine(BelnoRex spread, BorderLine borderLine)
  {
    ComboLine comboLine = new ComboLine();
    if (!IsEmptyOrNoLine(borderLine.Style))
    {
      var data = GetBorderLineData(ref borderLine);
      comboLine._borderLine = borderLine;
      Color color = borderLine.Color;
      var sheet = spread.ActiveSheet;
      if (color.IsAutoColor())
      {
        if (sheet.View.DefaultGridlineColor)
        {
          comboLine.Color = Brushes.Black;
        }
        else
        {
          Color c = Color.FromIndexedColor(sheet.View.GridlineColorIndex - 8);
          c = sheet.Workbook.WorkbookSet.ColorManager.ToArgbColor(sheet.Workbook, c);
          comboLine.Color = spread.SharedObjects.GetBrush(ref c);
        }
      }
      else
      {
        comboLine.Color = spread.SharedObjects.GetBrush(ref color);
      }
    }

    return comboLine;
  }

  /// <summary>
  /// Builds or refreshes the layer's border presenters for rows startRow..maxRow and columns
  /// startCol..maxCol. Rows stop once the summed heights pass the available height, and columns
  /// once the summed widths pass the width. The test runs before each addition, so the row or
  /// column straddling the limit is still drawn. Example: width 100 with 60-wide columns draws the
  /// columns at left 0 and 60 and stops at 120.
  /// </summary>
  internal static void DrawBorderGridLine(LineLayer layer, PaintingContext context, int startRow, int startCol, int maxRow, int maxCol, System.Windows.Size availableSize)
  {
    Viewport viewport = layer.Viewport;
    double width = availableSize.Width;
    double height = availableSize.Height;
    ViewportType viewportType = viewport.ViewportType;
    // Row 2147483646 is treated below as the new-row slot; when it is the start row the range is
    // used as given, otherwise it is narrowed to the viewport's rows and columns.
    if (startRow != 2147483646)
    {
      startRow = Math.Max(startRow, viewport.Row);
      startCol = Math.Max(startCol, viewport.Column);
      maxRow = Math.Min(maxRow, viewport.Row2);
      maxCol = Math.Min(maxCol, viewport.Column2);
    }

    BelnoRex spread = viewport.Spread;
    LayoutModel columnLayoutModel = spread.LayoutData.GetColumnLayoutModel(viewportType);
    LayoutModel rowLayoutModel = spread.LayoutData.GetRowLayoutModel(viewportType);
    double top, cellHeight;
    double position = 0;
    int row = startRow;
    var layerChildren = layer.Children;
    for (; position <= height && row <= maxRow; row++)
    {
      int rowIndex = row;
      int col = startCol;
      // The new-row slot takes its height from GetNewRowHeight. It sits just above row 0 (top =
      // -height) when new rows go at the top, otherwise right after the last laid-out row, or at 0
      // when there are no rows.
      if (rowIndex == 2147483646)
      {
        Worksheet sheet = viewport.GetMajorWorksheet();
        cellHeight = spread.GetNewRowHeight(sheet);
        if (sheet.DataManager.NewRowPosition == NewRowPosition.Top)
        {
          top = -cellHeight;// 新建行在当前第 0 行
        }
        else
        {
          int rowCount = rowLayoutModel.Count;
          top = rowCount == 0 ? 0 : rowLayoutModel.GetEndPostion(rowCount - 1);
        }
      }
      else
      {
        top = rowLayoutModel.GetStartPostion(rowIndex, out cellHeight);
      }

      double left = 0;
      RowBorderPresenter border = null;
      bool isFound = false;
      // FindRowPresenter returns the index when found and otherwise, as the ~ applied on insertion
      // shows, the bitwise complement of the sorted insertion point; FindCellPresenterIndex
      // follows the same convention.
      int rowIndexInLayer = layer.FindRowPresenter(row);
      if (rowIndexInLayer >= 0)
      {
        isFound = true;
        border = (RowBorderPresenter)layerChildren[rowIndexInLayer];
      }

      bool isLastRow = rowIndex == maxRow;
      for (; left <= width && col <= maxCol; col++)
      {
        bool isLastCol = col == maxCol;
        int cellIndexInRow = isFound ? border.FindCellPresenterIndex(col) : -1;
        // A missing cell presenter is built fresh and kept only if IsNotEmpty reports something to
        // draw. The row presenter is created lazily for the first such cell, so borderless rows
        // add no child. With a new row presenter cellIndexInRow is -1, and ~(-1) = 0 inserts at
        // the front of its empty list.
        if (cellIndexInRow < 0)
        {
          CellBorderPresenter cellBorder = null;
          layer.BuildCellBorder(context, rowIndex, col, isLastRow, isLastCol, ref cellBorder);
          if (cellBorder != null && cellBorder.IsNotEmpty())
          {
            if (!isFound)
            {
              border = new RowBorderPresenter(rowIndex);
              layerChildren.Insert(~rowIndexInLayer, border);
              isFound = true;
            }

            cellBorder.Column = col;
            border.Children.Insert(~cellIndexInRow, cellBorder);
          }
        }
        else
        {
          // An existing presenter is handed to BuildCellBorder by ref so it is rebuilt rather than
          // inserted again.
          CellBorderPresenter cellBorder = (CellBorderPresenter)border.Children[cellIndexInRow];
          layer.BuildCellBorder(context, rowIndex, col, isLastRow, isLastCol, ref cellBorder);
        }

        left += columnLayoutModel.GetSize(col);
      }

      position += cellHeight;
    }

    // Only a BorderLayer gets the merged-range pass, run once for merged cells and once for
    // auto-merged cells; a null list is skipped.
    if(layer is BorderLayer borderLayer)
    {
      Reference[] mergedCells = viewport.DisplayMergedCells;
      if (mergedCells != null)
      {
        ClearGridlineInMergedCells(context, viewport, borderLayer, startRow, startCol, maxRow, maxCol, mergedCells);
      }

      mergedCells = viewport.DisplayAutoMergedCells;
      if (mergedCells != null)
      {
        ClearGridlineInMergedCells(context, viewport, borderLayer, startRow, startCol, maxRow, maxCol, mergedCells);
      }
    }
  }

  /// <summary>
  /// Handles merged ranges whose top-left cell lies above or left of the viewport's first row or
  /// column but that still intersect the drawn range. For each, it builds or rebuilds the border
  /// presenter of that top-left cell, passing true as BuildCellBorder's extra argument. The
  /// last-row flag is never set in a column-header viewport, and the last-column flag never in a
  /// row-header viewport. New presenters go into sorted position with the same ~index convention as
  /// DrawBorderGridLine.
  /// </summary>
  private static void ClearGridlineInMergedCells(PaintingContext context, Viewport viewport, BorderLayer borderLayer, int startRow, int startCol, int maxRow, int maxCol, Reference[] mergeCells)
  {
    var layerChildren = borderLayer.Children;
    ViewportType viewportType = viewport.ViewportType;
    for (int mergeCellIndex = 0; mergeCellIndex < mergeCells.Length; mergeCellIndex++)
    {
      Reference mergeCell = mergeCells[mergeCellIndex];
      int row = mergeCell.Row;
      int column = mergeCell.Column;
      if (row < viewport.Row || column < viewport.Column)
      {
        if (mergeCell.IsIntersected(startRow, startCol, maxRow, maxCol))
        {
          bool isFound;
          RowBorderPresenter border = null;
          int rowIndex = borderLayer.FindRowPresenter(row);
          if (rowIndex >= 0)
          {
            isFound = true;
            border = (RowBorderPresenter)layerChildren[rowIndex];
          }
          else
            isFound = false;

          // cellBorder starts as whatever FindCellPresenter returns for the top-left cell and is
          // passed by ref to BuildCellBorder in both branches.
          CellBorderPresenter cellBorder = borderLayer.FindCellPresenter(row, column);
          int cellIndex = isFound ? border.FindCellPresenterIndex(column) : -1;
          if (cellIndex < 0)
          {
            borderLayer.BuildCellBorder(context, row, column, (viewportType != ViewportType.ColumnHeader) && (row == maxRow), (viewportType != ViewportType.RowHeader) && (column == maxCol), ref cellBorder, true);
            if (cellBorder != null && cellBorder.IsNotEmpty())
            {
              if (!isFound)
              {
                border = new RowBorderPresenter(row);
                layerChildren.Insert(~rowIndex, border);
                isFound = true;
              }

              cellBorder.Column = column;
              border.Children.Insert(~cellIndex, cellBorder);
            }
          }
          else
          {
            borderLayer.BuildCellBorder(context, row, column, (viewportType != ViewportType.ColumnHeader) && (row == maxRow), (viewportType != ViewportType.RowHeader) && (column == maxCol), ref cellBorder, true);
          }
        }
      }
    }
  }

  /// <summary>
  /// Resolves the line for one edge of a cell. Row -1 only yields its bottom edge and column -1
  /// only its right edge; other edges there are NoLine. Inside a merged range an edge is Empty
  /// unless it lies on the range's outer boundary. Example: for a range over rows 2 to 4, the top
  /// edge of row 3 is Empty. Diagonals are always read from the range's top-left cell.
  /// </summary>
  internal BorderLine GetBorderLine(Viewport viewport, PaintingContext context, int row, int column, BordersIndex borderIndex, bool forLayout = false, BordersIndex layoutPositionIndex = BordersIndex.EdgeLeft)
  {
    if ((row == -1) && (borderIndex != BordersIndex.EdgeBottom))
      return BorderLine.NoLine;
    if ((column == -1) && (borderIndex != BordersIndex.EdgeRight))
      return BorderLine.NoLine;

    BorderLine line;
    Reference mergedCellRange = Reference.Empty;
    if (viewport.TryGetMergedCell(row, column, true, ref mergedCellRange))
    {
      int mergedRow = mergedCellRange.Row;
      int mergedColumn = mergedCellRange.Column;
      int mergedRow2 = mergedCellRange.Row2;
      int mergedColumn2 = mergedCellRange.Column2;

      switch (borderIndex)
      {
        case BordersIndex.EdgeTop:
          if (row != mergedRow)
          {
            return BorderLine.Empty;
          }

          break;

        case BordersIndex.EdgeBottom:
          if (row != mergedRow2)
          {
            return BorderLine.Empty;
          }

          break;

        case BordersIndex.EdgeLeft:
          if (column != mergedColumn)
          {
            return BorderLine.Empty;
          }

          break;

        case BordersIndex.EdgeRight:
          if (column != mergedColumn2)
          {
            return BorderLine.Empty;
          }

          break;

        // Outside layout only the top-left cell reports the downward diagonal. For layout, a
        // one-row range keeps it at the first column for left or top positions and at the last
        // column for bottom or right ones, and a one-column range does the same by row. A larger
        // range keeps it only at its top-left and bottom-right cells. Example: a merge of row 0,
        // columns 0 to 2, asked for EdgeRight, gets the diagonal only at column 2, read from cell
        // (0, 0).
        case BordersIndex.DiagonalDown:
          if (!forLayout)
          {
            if (row != mergedRow || column != mergedColumn)
            {
              return BorderLine.Empty;
            }
          }
          else
          {
            if (mergedRow == mergedRow2)
            {
              if (layoutPositionIndex == BordersIndex.EdgeLeft || layoutPositionIndex == BordersIndex.EdgeTop)
              {
                if (column != mergedColumn)
                  return BorderLine.Empty;
              }
              else if (layoutPositionIndex == BordersIndex.EdgeBottom || layoutPositionIndex == BordersIndex.EdgeRight)
              {
                if (column != mergedColumn2)
                  return BorderLine.Empty;
              }
            }
            else if (mergedColumn == mergedColumn2)
            {
              if (layoutPositionIndex == BordersIndex.EdgeLeft || layoutPositionIndex == BordersIndex.EdgeTop)
              {
                if (row != mergedRow)
                  return BorderLine.Empty;
              }
              else if (layoutPositionIndex == BordersIndex.EdgeBottom || layoutPositionIndex == BordersIndex.EdgeRight)
              {
                if (row != mergedRow2)
                  return BorderLine.Empty;
              }
            }
            else
            {
              if ((row != mergedRow || column != mergedColumn) && (row != mergedRow2 || column != mergedColumn2))
              {
                return BorderLine.Empty;
              }
            }
          }

          line = this.GetCellActualBorderLine(viewport, context, mergedRow, mergedColumn, BordersIndex.DiagonalDown);
          return line;

        // The upward diagonal uses the other corners. Top or right positions use the last column
        // in a one-row range or the first row in a one-column range. Left or bottom positions use
        // the first column or the last row. A larger range keeps the diagonal only at its
        // bottom-left and top-right cells.
        case BordersIndex.DiagonalUp:
          if (!forLayout)
          {
            if (row != mergedRow || column != mergedColumn)
            {
              return BorderLine.Empty;
            }
          }
          else
          {
            if (mergedRow == mergedRow2)
            {
              if (layoutPositionIndex == BordersIndex.EdgeTop || layoutPositionIndex == BordersIndex.EdgeRight)
              {
                if (column != mergedColumn2)
                  return BorderLine.Empty;
              }
              else if (layoutPositionIndex == BordersIndex.EdgeLeft || layoutPositionIndex == BordersIndex.EdgeBottom)
              {
                if (column != mergedColumn)
                  return BorderLine.Empty;
              }
            }
            else if (mergedColumn == mergedColumn2)
            {
              if (layoutPositionIndex == BordersIndex.EdgeTop || layoutPositionIndex == BordersIndex.EdgeRight)
              {
                if (row != mergedRow)
                  return BorderLine.Empty;
              }
              else if (layoutPositionIndex == BordersIndex.EdgeLeft || layoutPositionIndex == BordersIndex.EdgeBottom)
              {
                if (row != mergedRow2)
                  return BorderLine.Empty;
              }
            }
            else
            {
              if ((row != mergedRow2 || column != mergedColumn) && (row != mergedRow || column != mergedColumn2))
              {
                return BorderLine.Empty;
              }
            }
          }

          line = this.GetCellActualBorderLine(viewport, context, mergedRow, mergedColumn, BordersIndex.DiagonalUp);
          return line;
      }

      // An edge that passes the merged-boundary check is read from the requested cell itself, not
      // from the range's top-left cell.
      line = this.GetCellActualBorderLine(viewport, context, row, column, borderIndex);
    }
    else
    {
      line = this.GetCellActualBorderLine(viewport, context, row, column, borderIndex);
    }

    return line;
  }

  /// <summary>
  /// Reads the stored border of one cell edge. Only a viewport whose type is the default value has
  /// borders; any other returns NoLine. Cells outside the laid-out rows and columns also return
  /// NoLine, except row 0x7FFFFFFE beyond the row count. Left and right edges listed in the row's
  /// overflow data return NoLine as well. Otherwise the cell's own format supplies the border, or
  /// the normal style's border when the viewport holds no data for the cell.
  /// </summary>
  internal BorderLine GetCellActualBorderLine(Viewport viewport, PaintingContext context, int row, int column, BordersIndex borderIndex)
  {
    ViewportType viewportType = viewport.ViewportType;
    if (viewportType != default(ViewportType))
    {
      return BorderLine.NoLine;
    }

    LayoutModel rowLayoutModel = viewport.Spread.LayoutData.GetRowLayoutModel(viewportType);
    LayoutModel columnLayoutModel = viewport.Spread.LayoutData.GetColumnLayoutModel(viewportType);
    OverflowData overflowData = viewport.CellsContentLayer.GetOverflowData(row);
    if ((row < 0) || (column < 0) || (((row >= rowLayoutModel.Count) && (row != 0x7FFFFFFE)) || (column >= columnLayoutModel.Count)))
    {
      return BorderLine.NoLine;
    }

    if ((overflowData != null) && (overflowData.Count > 0) && ((borderIndex == BordersIndex.EdgeRight || borderIndex == BordersIndex.EdgeLeft) ))
    {
      // Left and right edges share one key: the right edge of column c and the left edge of column
      // c + 1 both map to c, so an overflow entry at c hides exactly that boundary. Example:
      // EdgeLeft of column 5 checks key 4.
      int key = (borderIndex == BordersIndex.EdgeRight) ? column : (column - 1);
      if ((column >= 0) && overflowData.Contains(key))
      {
        return BorderLine.NoLine;
      }
    }

    CellData cellData = context.ViewportData[row, column];
    BorderLine borderLine = BorderLine.Empty;
    if (cellData != null)
    {
      borderLine = CellData.GetBorder(cellData.CellFormatInternal.Format.Border, borderIndex);
    }
    else
    {
      borderLine = CellData.GetBorder(context.GetNormalStyleFormatRef().Border, borderIndex);
    }

    return borderLine;
  }

  /// <summary>
  /// A double main line may always extend. Otherwise the method counts the doubles meeting at the
  /// chosen end (neighbor and both breakers) and allows extension only when fewer than two are
  /// double. Example: at the next end, a double nextLine and nextBreaker2 give a count of 2 and
  /// return false. A type other than PREVIOUS or NEXT counts nothing and returns true.
  /// </summary>
  public static bool IsAllowExtend(BorderLine line, BorderLine previousLine, BorderLine previousBreaker1, BorderLine previousBreaker2, BorderLine nextLine, BorderLine nextBreaker1, BorderLine nextBreaker2, int type)
  {
    bool result;
    if (!IsDoubleLine(line))
    {
      int line2 = 0;
      if (type == PREVIOUS)
      {
        line2 += IsDoubleLine(previousLine) ? 1 : 0;
        line2 += IsDoubleLine(previousBreaker1) ? 1 : 0;
        line2 += IsDoubleLine(previousBreaker2) ? 1 : 0;
      }
      else if (type == NEXT)
      {
        line2 += IsDoubleLine(nextLine) ? 1 : 0;
        line2 += IsDoubleLine(nextBreaker1) ? 1 : 0;
        line2 += IsDoubleLine(nextBreaker2) ? 1 : 0;
      }

      result = (line2 < 2);
    }
    else
    {
      result = true;
    }

    return result;
  }

  internal static bool IsEmptyOrNoLine(BorderLineStyle borderLineStyle)
  {
    return (borderLineStyle & BORDER_LINE_STYLE_MASK) == 0;
  }

  /// <summary>
  /// Copies the line into its parameter so the ref overload can be used with a value argument.
  /// </summary>
  internal static BorderLineData GetBorderLineData(BorderLine borderLine)
  {
    return GetBorderLineData(ref borderLine);
  }
  /// <summary>
  /// Maps a style to its size data. Empty or no-line styles get GridLine data, so an absent border
  /// is weighed and measured as a gridline in CompareGreater and the layouts; unrecognized styles
  /// get Empty data.
  /// </summary>
  public static BorderLineData GetBorderLineData(ref BorderLine borderLine)
  {
    if (IsEmptyOrNoLine(borderLine.Style))
      return BorderLineStyleDatas.GridLine;

    switch (borderLine.Style)
    {
      case BorderLineStyle.None:
        return BorderLineStyleDatas.Empty;

      case BorderLineStyle.Dotted:
        return BorderLineStyleDatas.Dotted;

      case BorderLineStyle.Dashed:
        return BorderLineStyleDatas.Dashed;

      case BorderLineStyle.DashDotDot:
        return BorderLineStyleDatas.DashDotDot;

      case BorderLineStyle.DashDot:
        return BorderLineStyleDatas.DashDot;

      case BorderLineStyle.Hair:
        return BorderLineStyleDatas.Hair;

      case BorderLineStyle.Thin:
        return BorderLineStyleDatas.Thin;

      case BorderLineStyle.MediumDashDotDot:
        return BorderLineStyleDatas.MediumDashDotDot;

      case BorderLineStyle.SlantedDashDot:
        return BorderLineStyleDatas.SlantedDashDot;

      case BorderLineStyle.MediumDashDot:
        return BorderLineStyleDatas.MediumDashDot;

      case BorderLineStyle.MediumDashed:
        return BorderLineStyleDatas.MediumDashed;

      case BorderLineStyle.Medium:
        return BorderLineStyleDatas.Medium;

      case BorderLineStyle.Thick:
        return BorderLineStyleDatas.Thick;

      case BorderLineStyle.Double:
        return BorderLineStyleDatas.Double;

      default:
        return BorderLineStyleDatas.Empty;
    }
  }

  #endregion
}
