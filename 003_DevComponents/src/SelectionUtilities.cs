/*
 * Interprets spreadsheet selections, where -1 in a CellRange's row or column fields marks a
 * whole-row, whole-column or whole-sheet selection, and expands them into row, column or cell
 * sets. Also formats ranges as A1-style addresses and converts spreadsheet colors through the
 * active spread control. Finds the designer window or the active spread control from a UI element
 * or the application's service context. Each selection loop casts its objects to CellRange, so any
 * other element type throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

internal static class SelectionUtilities
{
    /// <summary>
    /// A row selection has both column fields at -1 and both row fields set. For example, Row 3,
    /// RowCount 2, Column -1, ColumnCount -1 covers rows 3 and 4 entirely.
    /// </summary>
    public static bool IsRowSelection(CellRange range)
    {
        return range.Column == -1 && range.ColumnCount == -1 && range.Row != -1 && range.RowCount != -1;
    }

    public static bool IsColumnSelection(CellRange range)
    {
        return range.Row == -1 && range.RowCount == -1 && range.Column != -1 && range.ColumnCount != -1;
    }

    /// <summary>
    /// All four fields at -1 means the whole sheet.
    /// </summary>
    public static bool IsWholeSheet(CellRange range)
    {
        return range.Row == -1 && range.RowCount == -1 && range.Column == -1 && range.ColumnCount == -1;
    }

    /// <summary>
    /// Returns true as soon as any entry covers the whole sheet; an empty sequence gives false.
    /// </summary>
    public static bool IsSheetSelected(IEnumerable<object> selections)
    {
        foreach (CellRange range in selections)
        {
            if (IsWholeSheet(range))
            {
                return true;
            }
        }
        return false;
    }

    public static bool HasSelectedRows(IEnumerable<object> selections)
    {
        foreach (CellRange range in selections)
        {
            if (IsRowSelection(range))
            {
                return true;
            }
        }
        return false;
    }

    public static bool HasSelectedColumns(IEnumerable<object> selections)
    {
        foreach (CellRange range in selections)
        {
            if (IsColumnSelection(range))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only row selections contribute, and the set removes duplicates when selections overlap, so
    /// rows 2 to 4 and 3 to 5 yield 2, 3, 4, 5.
    /// </summary>
    public static HashSet<int> GetSelectedRows(IEnumerable<object> selections)
    {
        HashSet<int> rows = new HashSet<int>();
        foreach (CellRange range in selections)
        {
            if (IsRowSelection(range))
            {
                for (int row = range.Row; row < range.Row + range.RowCount; row++)
                {
                    rows.Add(row);
                }
            }
        }
        return rows;
    }

    /// <summary>
    /// Same as GetSelectedRows, but for column selections.
    /// </summary>
    public static HashSet<int> GetSelectedColumns(IEnumerable<object> selections)
    {
        HashSet<int> columns = new HashSet<int>();
        foreach (CellRange range in selections)
        {
            if (IsColumnSelection(range))
            {
                for (int column = range.Column; column < range.Column + range.ColumnCount; column++)
                {
                    columns.Add(column);
                }
            }
        }
        return columns;
    }

    /// <summary>
    /// Only ranges with all four fields set are expanded; whole-row, whole-column and whole-sheet
    /// selections are skipped.
    /// </summary>
    public static HashSet<Point> GetSelectedCells(IEnumerable<object> selections)
    {
        HashSet<Point> cells = new HashSet<Point>();
        foreach (CellRange range in selections)
        {
            bool isCellRange = range.Row != -1 && range.RowCount != -1 && range.Column != -1 && range.ColumnCount != -1;
            if (isCellRange)
            {
                for (int row = range.Row; row < range.Row + range.RowCount; row++)
                {
                    for (int column = range.Column; column < range.Column + range.ColumnCount; column++)
                    {
                        // The Point holds the row in X and the column in Y.
                        cells.Add(new Point(row, column));
                    }
                }
            }
        }
        return cells;
    }

    /// <summary>
    /// Replaces -1 fields with concrete bounds, using the passed rowCount and columnCount as the
    /// sheet size for the missing dimension. Example: a column selection with Column 2 and
    /// ColumnCount 3, on a sheet sized 100 by 50, gives Row 0, Column 2, RowCount 100, ColumnCount
    /// 3. A plain cell range keeps its own values, and the passed sizes are ignored.
    /// </summary>
    public static CellRange NormalizeRange(CellRange range, int rowCount, int columnCount)
    {
        int row;
        int column;
        if (IsColumnSelection(range))
        {
            row = 0;
            column = range.Column;
            columnCount = range.ColumnCount;
        }
        else if (IsRowSelection(range))
        {
            row = range.Row;
            column = 0;
            rowCount = range.RowCount;
        }
        else if (IsWholeSheet(range))
        {
            row = 0;
            column = 0;
        }
        else
        {
            row = range.Row;
            column = range.Column;
            rowCount = range.RowCount;
            columnCount = range.ColumnCount;
        }
        return new CellRange(row, column, rowCount, columnCount);
    }

    /// <summary>
    /// Row and column are zero-based; a 1-by-1 range gives a single address, otherwise start:end.
    /// Example: Row 0, Column 0, RowCount 2, ColumnCount 3 gives A1:C2. A null range returns an
    /// empty string.
    /// </summary>
    public static string FormatRangeAddress(CellRange range)
    {
        if (range == null)
        {
            return "";
        }
        int row = range.Row;
        int column = range.Column;
        string start = GetColumnName(column) + (row + 1).ToString();
        if (range.RowCount == 1 && range.ColumnCount == 1)
        {
            return start;
        }
        row = row + range.RowCount - 1;
        column = column + range.ColumnCount - 1;
        string end = GetColumnName(column) + (row + 1).ToString();
        return start + ":" + end;
    }

    /// <summary>
    /// Without an active spread control, the color falls back to white.
    /// </summary>
    public static System.Windows.Media.Color ToMediaColor(GrapeCity.Spreadsheet.Color color)
    {
        BelnoRex spread = GetActiveSpreadSheet();
        if (spread != null)
        {
            return spread.SharedObjects.GetColor(ref color);
        }
        return System.Windows.Media.Colors.White;
    }

    public static System.Windows.Media.Brush ToMediaBrush(GrapeCity.Spreadsheet.Color color)
    {
        BelnoRex spread = GetActiveSpreadSheet();
        if (spread != null)
        {
            return spread.SharedObjects.GetBrush(ref color);
        }
        return System.Windows.Media.Brushes.White;
    }

    /// <summary>
    /// Blank input gives null rather than an empty list. Otherwise the text is split on single
    /// spaces, each part is parsed, and null results are dropped.
    /// </summary>
    public static List<CellRange> ParseSelections(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }
        string[] parts = text.Split(' ', StringSplitOptions.None);
        List<CellRange> ranges = new List<CellRange>();
        foreach (string part in parts)
        {
            CellRange range = ParseRange(part);
            if (range != null)
            {
                ranges.Add(range);
            }
        }
        return ranges;
    }

    private static CellRange ParseRange(string text)
    {
        return null;
    }

    /// <summary>
    /// Converts a zero-based column index to letters in bijective base 26, inserting each letter
    /// from (column - 1) % 26 at the front. Example: index 27 becomes 28; 27 % 26 = 1 gives B, then
    /// 27 / 26 = 1 gives A, producing AB.
    /// </summary>
    private static string GetColumnName(int column)
    {
        StringBuilder builder = new StringBuilder();
        int insertAt = builder.Length;
        column++;
        for (; column > 0; column = (column - 1) / 26)
        {
            builder.Insert(insertAt, new char[] { (char)(65 + (column - 1) % 26) });
        }
        return builder.ToString();
    }

    public static object GetNullPlaceholder1()
    {
        return null;
    }

    public static object GetNullPlaceholder2()
    {
        return null;
    }

    public static object GetNullPlaceholder3()
    {
        return null;
    }

    /// <summary>
    /// Returns 0 when there is no active spread control or no active sheet.
    /// </summary>
    public static int GetSelectionCount()
    {
        BelnoRex spread = GetActiveSpreadSheet();
        if (spread != null)
        {
            GrapeCity.Spreadsheet.Worksheet sheet = (GrapeCity.Spreadsheet.Worksheet)spread.Workbook.ActiveSheet;
            if (sheet != null)
            {
                return sheet.View.SelectionCount;
            }
        }
        return 0;
    }

    public static object GetNullPlaceholder4()
    {
        return null;
    }

    public static string FormatSelectionText(params CellRange[] ranges)
    {
        SpreadService service = AppServices.Services.SpreadContext.GetValue(typeof(SpreadService)) as SpreadService;
        if (ranges == null || service == null || service.Spread == null)
        {
            return string.Empty;
        }
        string text = "";
        text = text.TrimEnd(',');
        return text;
    }

    /// <summary>
    /// Returns null when the text is empty or when there is no spread service or spread control. A
    /// leading equals sign is stripped, and text that is empty after stripping also gives null.
    /// </summary>
    public static CellRange[] ParseSelectionList(string text)
    {
        SpreadService service = AppServices.Services.SpreadContext.GetValue(typeof(SpreadService)) as SpreadService;
        if (string.IsNullOrEmpty(text) || service == null || service.Spread == null)
        {
            return null;
        }
        if (text.StartsWith("="))
        {
            text = text.Substring(1);
        }
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        List<CellRange> ranges = new List<CellRange>();
        return ranges.ToArray();
    }

    /// <summary>
    /// Walks up the visual tree from element to the nearest MainWindow, returning null when none is
    /// found.
    /// </summary>
    internal static MainWindow FindDesignerWindow(UIElement element)
    {
        MainWindow window = TreeHelper.FindVisualParrent<MainWindow>(element);
        if (window != null)
        {
            return window;
        }
        return null;
    }

    /// <summary>
    /// Reads the active control from the SpreadService registered in the service context; returns
    /// null when the service or its control is absent.
    /// </summary>
    internal static BelnoRex GetActiveSpreadSheet()
    {
        BelnoRex spread = null;
        SpreadService service = AppServices.Services.SpreadContext.GetValue(typeof(SpreadService)) as SpreadService;
        if (service != null)
        {
            spread = service.Spread;
        }
        return spread;
    }

    /// <summary>
    /// Unlike GetActiveSpreadSheet, this returns the top spread control of the design surface in
    /// the window that contains element.
    /// </summary>
    internal static BelnoRex GetDesignSurfaceSheet(UIElement element)
    {
        MainWindow window = TreeHelper.FindVisualParrent<MainWindow>(element);
        if (window != null)
        {
            return window.designSurface.TopSpread;
        }
        return null;
    }

    /// <summary>
    /// Runs a ContextMenuCommand bound to the window hosting spread, with a null parameter. Nothing
    /// happens when spread is not inside a MainWindow.
    /// </summary>
    internal static void ExecuteOnWindow(BelnoRex spread)
    {
        MainWindow window = TreeHelper.FindVisualParrent<MainWindow>(spread);
        if (window != null)
        {
            ContextMenuCommand command = new ContextMenuCommand(window);
            command.Execute(null);
        }
    }

    internal static string OffsetFormula(BelnoRex spread, string formula, CellCoordinate from, CellCoordinate to)
    {
        return string.Empty;
    }
}
