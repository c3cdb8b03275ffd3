/*
 * Keeps the view layout of one worksheet at one zoom level and builds the display data that
 * rendering uses. Four layout models (cell rows, cell columns, column-header rows and row-header
 * columns) are created on first request and cached; each maps view indexes to model indexes. The
 * Create…Data methods use those mappings to find model rows and columns, then resolve the render
 * style, apply the theme font and scale the font by the worksheet's zoom. The reference
 * conversions and the background brush rely on the same lazy caches. Within this class, the only
 * cache that is ever reset is the cell column model, and only when MaxLayoutColumnWidth changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GrapeCity.CalcEngine;
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.UI;
using Brush = System.Windows.Media.Brush;
using Expression = GrapeCity.CalcEngine.Expression;

namespace GrapeCity.Wpf.SpreadSheet.Views
{
    internal class LayoutData
    {
        #region fields

        /// <summary>
        /// Column model for the cell area, built by GetColumnLayoutModel and set back to null by
        /// the MaxLayoutColumnWidth setter so that it is rebuilt with the new cap.
        /// </summary>
        private LayoutModel _columnLayoutModel;
        private LayoutModel _rowLayoutModel;
        /// <summary>
        /// Null until Background is first read; after that it holds either white or the tiled image
        /// brush.
        /// </summary>
        private Brush _background;
        /// <summary>
        /// Width cap passed only to the cell column model; every other model is created with
        /// double.MaxValue.
        /// </summary>
        private double _maxLayoutColumnWidth;
        private LayoutModel _columnHeaderRowModel;
        private LayoutModel _rowHeaderColumnModel;
        /// <summary>
        /// Filled on the first read of ColumnHeaderDisplayRowLayoutItems and reused after that, so
        /// later changes to the header row count are not picked up here.
        /// </summary>
        private LayoutItem[] _columnHeaderDisplayRowLayoutItems;
        private LayoutItem[] _rowHeaderDisplayColumnLayoutItems;

        /// <summary>
        /// Zoom as a fraction rather than a percent, e.g. 150 becomes 1.5.
        /// </summary>
        internal double Zoom;

        /// <summary>
        /// Default row height scaled by Zoom and rounded away from zero, e.g. a default of 15 at
        /// Zoom 1.5 gives 22.5, which rounds to 23.
        /// </summary>
        internal double NewRowHeight;

        #endregion

        #region properties

        /// <summary>
        /// One inner array per vertical pane; the constructor sizes only the outer array and leaves
        /// every slot null.
        /// </summary>
        internal LayoutItem[][] DisplayRowLayoutItems { get; private set; }

        internal LayoutItem[][] DisplayColumnLayoutItems { get; private set; }

        internal LayoutItem[] ColumnHeaderDisplayRowLayoutItems
        {
            get
            {
                if (_columnHeaderDisplayRowLayoutItems == null)
                {
                    // One item per column-header row, copied from the column-header row model.
                    _columnHeaderDisplayRowLayoutItems = new LayoutItem[Worksheet.ColumnHeader.RowCount];
                    GetRowLayoutModel(Spreadsheet.ViewportType.ColumnHeader).CopyTo
                        (_columnHeaderDisplayRowLayoutItems, 0, 0, Worksheet.ColumnHeader.RowCount);
                }
                return _columnHeaderDisplayRowLayoutItems;
            }
        }

        internal LayoutItem[] RowHeaderDisplayColumnLayoutItems
        {
            get
            {
                if (_rowHeaderDisplayColumnLayoutItems == null)
                {
                    // One item per row-header column, copied from the row-header column model.
                    _rowHeaderDisplayColumnLayoutItems = new LayoutItem[Worksheet.RowHeader.ColumnCount];
                    GetColumnLayoutModel(Spreadsheet.ViewportType.RowHeader).CopyTo
                        (_rowHeaderDisplayColumnLayoutItems, 0, 0, Worksheet.RowHeader.ColumnCount);
                }
                return _rowHeaderDisplayColumnLayoutItems;
            }
        }

        #endregion

        #region ctor

        /// <summary>
        /// zoom arrives as a percent; maxLayoutColumnWidth is stored but not used until the column
        /// model is created.
        /// </summary>
        public LayoutData(Worksheet worksheet, int zoom, double maxLayoutColumnWidth)
        {
            Worksheet = worksheet;
            Zoom = zoom / 100d;
            _maxLayoutColumnWidth = maxLayoutColumnWidth;

            var layoutManager = worksheet.LayoutManager;
            // Index -1 asks the layout manager for the default row height rather than the height
            // of a particular row.
            NewRowHeight = Math.Round(layoutManager.GetRowHeight(-1) * Zoom, MidpointRounding.AwayFromZero);
            int horizontalPaneCount = layoutManager.GetHorizontalPaneCount();
            int verticalPaneCount = layoutManager.GetVerticalPaneCount();

            DisplayRowLayoutItems = new LayoutItem[verticalPaneCount][];
            DisplayColumnLayoutItems = new LayoutItem[horizontalPaneCount][];
        }

        #endregion

        #region properties

        internal double MaxLayoutColumnWidth
        {
            get => _maxLayoutColumnWidth;
            set
            {
                // Exact comparison; only a real change discards the cached column model.
                if (_maxLayoutColumnWidth != value)
                {
                    _maxLayoutColumnWidth = value;
                    _columnLayoutModel = null;
                }
            }
        }

        public Worksheet Worksheet { get; }

        #endregion

        #region create layoutModel

        /// <summary>
        /// Each Create… method returns a new model on every call; use the Get… methods to share the
        /// cached instance.
        /// </summary>
        internal LayoutModel CreateRowLayoutModel()
        {
            Worksheet sheet = Worksheet;
            return new LayoutModel(sheet, sheet.LayoutManager.GetRowHeight(-1), Zoom, isRow: true, double.MaxValue);
        }

        internal LayoutModel CreateColumnLayoutModel()
        {
            Worksheet sheet = Worksheet;
            return new LayoutModel(sheet, sheet.LayoutManager.GetColumnWidth(-1), Zoom, isRow: false, _maxLayoutColumnWidth);
        }

        internal LayoutModel CreateColumnHeaderRowLayoutModel()
        {
            // The default size comes from the header sub-sheet's own layout manager, not from the
            // main sheet's.
            Worksheet sheet = (Worksheet.ColumnHeader as Worksheet);
            return new LayoutModel(sheet, sheet.LayoutManager.GetRowHeight(-1), Zoom, isRow: true, double.MaxValue);
        }

        internal LayoutModel CreateRowHeaderColumnLayoutModel()
        {
            Worksheet sheet = (Worksheet.RowHeader as Worksheet);
            return new LayoutModel(sheet, sheet.LayoutManager.GetColumnWidth(-1), Zoom, isRow: false, double.MaxValue);
        }

        #endregion

        #region get layoutModel

        /// <summary>
        /// Only ColumnHeader selects the header model; Cell, RowHeader and any other value get the
        /// cell row model.
        /// </summary>
        internal LayoutModel GetRowLayoutModel(Spreadsheet.ViewportType viewportType = Spreadsheet.ViewportType.Cell)
        {
            if (viewportType == Spreadsheet.ViewportType.ColumnHeader)
                return _columnHeaderRowModel ?? (_columnHeaderRowModel = CreateColumnHeaderRowLayoutModel());
            return _rowLayoutModel ?? (_rowLayoutModel = CreateRowLayoutModel());
        }

        /// <summary>
        /// Only RowHeader selects the header model; every other viewport type gets the cell column
        /// model.
        /// </summary>
        internal LayoutModel GetColumnLayoutModel(Spreadsheet.ViewportType viewportType = Spreadsheet.ViewportType.Cell)
        {
            if (viewportType == Spreadsheet.ViewportType.RowHeader)
                return _rowHeaderColumnModel ?? (_rowHeaderColumnModel = CreateRowHeaderColumnLayoutModel());
            return _columnLayoutModel ?? (_columnLayoutModel = CreateColumnLayoutModel());
        }

        #endregion

        #region create viewModel

        /// <summary>
        /// Maps the view column to a model column with this instance's layout models, then asks for
        /// the whole column's style by passing row -1. Normalize runs only when GetRenderStyle
        /// returns true.
        /// </summary>
        internal ColumnData CreateColumnData(int columnIndex)
        {
            Worksheet worksheet = Worksheet;
            var data = new ColumnData();
            int colIndex = ConvertViewIndexToModelIndex(GetViewportType(worksheet), columnIndex, false);
            if (worksheet.Workbook.Styles.GetRenderStyle(worksheet, -1, colIndex, CellRenderOptions.None, out var ex))
                worksheet.Workbook.Styles.Normalize(ref ex);

            if (ex.Format.Font.ThemeFont != ThemeFont.None)
                worksheet.Workbook.Theme.GetRenderFont(worksheet.Workbook, ref ex.Format);

            int zoomScale = worksheet.View.ZoomScale;
            // A ZoomScale of 150 scales the font by 1.5; at 100 no scaling is done.
            if (zoomScale != 100) ex.Format.ScaleFont(zoomScale / 100.0);
            data.Format = ex.Format;
            return data;
        }

        /// <summary>
        /// Starts from the workbook's Normal style, not from any per-row style, so the index of the
        /// new row does not matter.
        /// </summary>
        internal RowData CreateNewRowData(Worksheet worksheet)
        {
            var data = new RowData(worksheet.ColumnCount);
            data.Format = worksheet.Workbook.Styles.NormalStyle;
            if (data.Format.Font.ThemeFont != ThemeFont.None)
                worksheet.Workbook.Theme.GetRenderFont(worksheet.Workbook, ref data.Format);
            int zoomScale = worksheet.View.ZoomScale;
            if (zoomScale != 100)
                data.Format.ScaleFont(zoomScale / 100.0);
            return data;
        }

        internal RowData CreateRowData(Worksheet worksheet, int row)
        {
            var data = new RowData(worksheet.ColumnCount);
            // The viewport comes from the worksheet argument, but the mapping uses this instance's
            // models; a header sub-sheet therefore goes through the matching header model.
            int modelRow = ConvertViewIndexToModelIndex(GetViewportType(worksheet), row, true);
            if (worksheet.Workbook.Styles.GetRenderStyle(worksheet, modelRow, -1, CellRenderOptions.None, out var ex))
                worksheet.Workbook.Styles.Normalize(ref ex);

            if (ex.Format.Font.ThemeFont != ThemeFont.None)
                worksheet.Workbook.Theme.GetRenderFont(worksheet.Workbook, ref ex.Format);

            int zoomScale = worksheet.View.ZoomScale;
            if (zoomScale != 100)
                ex.Format.ScaleFont(zoomScale / 100.0);
            data.Format = ex.Format;
            return data;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal Spreadsheet.ViewportType GetViewportType(Worksheet worksheet)
        {
            // A sub-worksheet that is neither a column header nor a row header falls through to
            // Cell.
            if (worksheet.Type == WorksheetType.SubWorksheet)
            {
                var subWorksheet = (SubWorksheet)worksheet;
                switch (subWorksheet.SubType)
                {
                    case WorksheetSubType.ColumnHeader:
                        return Spreadsheet.ViewportType.ColumnHeader;
                    case WorksheetSubType.RowHeader:
                        return Spreadsheet.ViewportType.RowHeader;
                }

            }
            return Spreadsheet.ViewportType.Cell;
        }

        /// <summary>
        /// Takes a model column index directly, with no view conversion. When create is false and
        /// the resolved format is the Normal style, CellData.Empty is returned instead of the
        /// filled object.
        /// </summary>
        internal static CellData CreateCellDataFromModelIndexes(Worksheet worksheet, int column, bool create)
        {
            var data = new CellData();
            var workbook = worksheet.Workbook;

            if (workbook.Styles.GetRenderStyle(worksheet, -1, column, CellRenderOptions.None, out CfExecutedResult result))
                workbook.Styles.Normalize(ref result);

            if (result.Format.Font.ThemeFont != ThemeFont.None)
                worksheet.Workbook.Theme.GetRenderFont(worksheet.Workbook, ref result.Format);

            int zoomScale = worksheet.View.ZoomScale;
            if (zoomScale != 100) result.Format.ScaleFont(zoomScale / 100.0);

            bool isNormalStyle = result.Format.IsNormalStyle();
            data.CellFormatInternal = result;
            if (!create && isNormalStyle)
                return CellData.Empty;

            return data;
        }

        /// <summary>
        /// row and column are model indexes. A negative row skips the value and formula lookup and
        /// leaves only the style.
        /// </summary>
        internal static CellData CreateCellDataFromModelIndexes(Worksheet worksheet, int row, int column, bool? requireFormulaText = null)
        {
            var data = new CellData();
            var workbook = worksheet.Workbook;
            var spread = ((WpfWorkbook)workbook).Spread;
            // A hover background makes every cell non-empty, so that each cell gets its own data
            // to show the hover on.
            var hasHoverBackground = spread.HoverCellBackground != null;
            if (workbook.Styles.GetRenderStyle(worksheet, row, column, CellRenderOptions.None, out CfExecutedResult result))
                workbook.Styles.Normalize(ref result);

            if (result.Format.Font.ThemeFont != ThemeFont.None)
                worksheet.Workbook.Theme.GetRenderFont(worksheet.Workbook, ref result.Format);

            int zoomScale = worksheet.View.ZoomScale;
            if (zoomScale != 100) result.Format.ScaleFont(zoomScale / 100.0);

            bool isEmpty = result.Format.IsNormalStyle();

            data.CellFormatInternal = result;
            Expression expression;
            if (row >= 0)
            {
                data.Value = worksheet.GetValue(row, column);
                expression = worksheet.GetExpression2(row, column, out var isSpilled);
                if (expression != null)
                {
                    data.IsSpilled = isSpilled;
                    // Parsed as (not spilled and no request) or request true. With null, formula
                    // text is built only for cells that are not spilled; true forces it even for
                    // spill cells; false suppresses it.
                    if (!isSpilled && ! requireFormulaText.HasValue || requireFormulaText.GetValueOrDefault())
                    {
                        // For an array formula, the engine context is the array's anchor cell
                        // rather than the cell being shown.
                        var currentArray = worksheet.Cells[row, column].CurrentArray;
                        if (currentArray != null)
                        {
                            data.IsFormulaArray = true;
                            worksheet.Workbook.FormulaEngine.EnterContext(worksheet, currentArray.Row, currentArray.Column);
                        }
                        else
                        {
                            if (isSpilled)
                            {
                                // For a spill cell, row and column move to the top-left cell of
                                // the dynamic array range before the context is entered.
                                var range = worksheet.GetDynamicArrayRange(row, column, false, false);
                                row = range.Row;
                                column = range.Column;
                            }
                            worksheet.Workbook.FormulaEngine.EnterContext(worksheet, row, column);
                        }
                        // Unparse runs inside the context entered just above; ExitContext must
                        // follow every EnterContext on this path.
                        data.Formula = "=" + worksheet.Workbook.FormulaEngine.Unparse(expression);
                        worksheet.Workbook.FormulaEngine.ExitContext();
                    }
                }
            }
            else expression = null;

            // Empty only when there is no hover background, the style is Normal, there is no
            // expression and no value, and the border is empty; row < 0 leaves expression null.
            isEmpty = !hasHoverBackground && (isEmpty && expression == null && data.Value == null && data.CellFormatInternal.Format.Border.IsEmpty());

            if (!isEmpty)
                return data;

            return CellData.Empty;
        }
        #endregion

        #region convert index/reference
        /// <summary>
        /// The layout model's indexer returns an item with a view Index and a ModelIndex, and the
        /// offset from Index is added. For example, an item with Index 10 and ModelIndex 14 maps
        /// view 12 to 14 + (12 − 10) = 16.
        /// </summary>
        internal int ConvertViewIndexToModelIndex(Spreadsheet.ViewportType viewportType, int viewIndex, bool isRow)
        {
            LayoutModel layoutModel = isRow ? GetRowLayoutModel(viewportType) : GetColumnLayoutModel(viewportType);
            var layoutItem = layoutModel[viewIndex];
            return layoutItem.ModelIndex + (viewIndex - layoutItem.Index);
        }

        /// <summary>
        /// Always uses the cell-area models; each of the four edges is converted on its own.
        /// </summary>
        public Reference ConvertViewReferenceToModelReference(Reference viewRef)
        {
            var rowLayoutModel = GetRowLayoutModel();
            var columnLayoutModel = GetColumnLayoutModel();
            int row1 = rowLayoutModel.GetModelIndex(viewRef.Row);
            int row2 = rowLayoutModel.GetModelIndex(viewRef.Row2);
            int column1 = columnLayoutModel.GetModelIndex(viewRef.Column);
            int column2 = columnLayoutModel.GetModelIndex(viewRef.Column2);
            return new Reference(row1, column1, row2, column2);
        }

        /// <summary>
        /// A negative Row or Column means the whole axis and maps to 0 through Count − 1. The row
        /// outcome sets the result; a column failure sets it to false, but a column success never
        /// sets it back to true.
        /// </summary>
        public bool ConvertModelReferenceToViewReference(Reference @ref, out Reference convertRef)
        {
            var rowLayoutModel = GetRowLayoutModel();
            var columnLayoutModel = GetColumnLayoutModel();
            int row1 = @ref.Row;
            int row2 = @ref.Row2;
            int column1 = @ref.Column;
            int column2 = @ref.Column2;
            convertRef = @ref;
            bool converted = false;
            if (row1 >= 0)
            {
                // GetViewIndexes updates row1 and row2 in place, and they are copied out whether
                // or not it succeeded.
                if (!rowLayoutModel.GetViewIndexes(ref row1, ref row2))
                    converted = false;
                else
                    converted = true;
                convertRef.Row = row1;
                convertRef.Row2 = row2;
            }
            else
            {
                convertRef.Row = 0;
                convertRef.Row2 = rowLayoutModel.Count - 1;
                converted = true;
            }
            if (column1 >= 0)
            {
                if (!columnLayoutModel.GetViewIndexes(ref column1, ref column2))
                    converted = false;
                convertRef.Column = column1;
                convertRef.Column2 = column2;
            }
            else
            {
                convertRef.Column = 0;
                convertRef.Column2 = columnLayoutModel.Count - 1;
            }
            return converted;
        }

        #endregion

        #region background 
        public Brush Background
        {
            get
            {
                Brush brush = _background;
                if (brush == null)
                {
                    // With no image the brush is white; otherwise the image data becomes a tiled
                    // brush.
                    GrapeCity.Drawing.Image backgroundImage = Worksheet.BackgroundImage;
                    if (backgroundImage == null)
                    {
                        _background = (Brush)Brushes.White;
                    }
                    else
                    {
                        var source = new BitmapImage();
                        source.BeginInit();
                        source.StreamSource = backgroundImage.Data;
                        // OnLoad reads the whole stream by EndInit, so the stream can be rewound
                        // right after for later readers.
                        source.CacheOption = BitmapCacheOption.OnLoad;
                        source.EndInit();
                        if (backgroundImage.Data.CanSeek) backgroundImage.Data.Seek(0L, SeekOrigin.Begin);

                        var imageBrush = new ImageBrush();
                        imageBrush.ImageSource = source;
                        // Drawn at its natural size and repeated from the top-left corner. The
                        // tile is the image's own width and height in absolute units, so it does
                        // not stretch with the area it fills.
                        imageBrush.Stretch = Stretch.None;
                        imageBrush.TileMode = TileMode.Tile;
                        imageBrush.AlignmentX = AlignmentX.Left;
                        imageBrush.AlignmentY = AlignmentY.Top;
                        imageBrush.Viewport = new Rect(0.0, 0.0, source.Width, source.Height);
                        imageBrush.ViewportUnits = BrushMappingMode.Absolute;
                        _background = (Brush)imageBrush;
                    }
                    return _background;
                }
                return brush;
            }
        }

        #endregion
    }

}
