using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Shows one part of a sheet in a pane: the cells (this class) or a header (the header
    /// viewports). It works out which view rows and columns it shows from the pane's first row and
    /// column and its own size, and stacks its layers (grid lines, content, borders, selection,
    /// shapes) over that range.
    /// Coordinates: a cell's place in the viewport is its start position in the layout model minus
    /// OffsetX/OffsetY, the layout position of the viewport's top-left corner.
    /// </summary>
    internal class Viewport : Panel, GenericAdorner<ResizingLine>.IAdornerLayout
    {
        /// <summary>
        /// What counts as visible for <see cref="IsCellVisible"/>: the cell itself, or any cell of the
        /// merged range it belongs to.
        /// </summary>
        internal enum CellVisibleType
        {
            Cell,
            MergedCell,
        }

        /// <summary>
        /// The view row of the new data row.
        /// </summary>
        internal const int NewRowIndex = int.MaxValue - 1;

        private readonly SpreadsheetPane _pane;
        private ViewportData _viewportData;
        private Size _lastSize = Size.Empty;

        public Viewport(BelnoRex spread, SpreadsheetPane pane, Worksheet worksheet)
        {
            Spread = spread;
            _pane = pane;
            Worksheet = worksheet;
            Row2 = -1;
            Column2 = -1;
            // Cell content and editors must not draw over the neighbouring viewports.
            ClipToBounds = true;
            // Presses on cells with nothing drawn in them still reach the viewport (and through it
            // the selection layer); elements drawn in the cells, such as check boxes, take their own.
            Background = Brushes.Transparent;
        }

        internal BelnoRex Spread { get; }

        internal SpreadsheetPane Pane => _pane;

        internal Worksheet Worksheet { get; }

        internal int PaneRow => _pane.PaneRow;

        internal int PaneColumn => _pane.PaneColumn;

        internal virtual ViewportType ViewportType => ViewportType.Cell;

        /// <summary>
        /// The first shown view row; -1 when the new data row is shown above row 0.
        /// </summary>
        internal int Row { get; set; }

        internal int Column { get; set; }

        /// <summary>
        /// The last shown view row; the row count of the layout when the new data row is shown
        /// below the last row. Less than Row when no row is shown.
        /// </summary>
        internal int Row2 { get; set; }

        internal int Column2 { get; set; }

        /// <summary>
        /// The layout position of the left edge of the viewport.
        /// </summary>
        internal double OffsetX { get; private protected set; }

        /// <summary>
        /// The layout position of the top edge of the viewport.
        /// </summary>
        internal double OffsetY { get; private protected set; }

        /// <summary>
        /// Where the cell area starts inside the viewport; the cell viewports of this control have
        /// no header strip inside them, so both stay 0 unless a pane puts one there.
        /// </summary>
        internal double PaneOffsetX { get; set; }

        internal double PaneOffsetY { get; set; }

        internal double VirtualRowOffset => OffsetY;

        internal double VirtualColumnOffset => OffsetX;

        /// <summary>
        /// Whether the viewport shows the new data row of a bound sheet.
        /// </summary>
        internal bool ShowNewRow { get; private set; }

        internal Thickness BorderThickness { get; set; }

        /// <summary>
        /// The merged ranges that touch the viewport, in view indexes; null when there are none.
        /// </summary>
        internal Reference[] DisplayMergedCells { get; private set; }

        /// <summary>
        /// The same merged ranges in model indexes, in the same order.
        /// </summary>
        internal Reference[] ModelMergedCells { get; private set; }

        /// <summary>
        /// Ranges merged automatically because neighbouring cells hold the same value; this view has
        /// none, so both stay null.
        /// </summary>
        internal Reference[] DisplayAutoMergedCells { get; private set; }

        internal Reference[] ModelAutoMergedCells { get; private set; }

        /// <summary>
        /// The cell data of the shown cells, made as cells are asked for and dropped on refresh.
        /// </summary>
        internal ViewportData ViewportData => _viewportData ?? (_viewportData = CreateViewportData());

        internal virtual ViewportData CreateViewportData()
        {
            return new ViewportData(Worksheet, Spread, Reference.Empty);
        }

        /// <summary>
        /// The sheet whose cells the viewport belongs to: the owner sheet for a header.
        /// </summary>
        internal Worksheet GetMajorWorksheet()
        {
            return Worksheet is SubWorksheet sub ? (Worksheet)sub.Owner : Worksheet;
        }

        #region layers

        internal CellsContentLayer CellsContentLayer { get; private set; }

        internal MergedCellsContentLayer MergedCellsContentLayer { get; private set; }

        internal SelectionLayer SelectionLayer { get; private set; }

        internal ShapesLayer ShapesLayer { get; private set; }

        internal EditingLayer EditingLayer { get; private set; }

        internal FormulaSelectionLayer FormulaSelectionLayer { get; private set; }

        internal HoverCellLayer HoverCellLayer { get; private set; }

        internal TableLayer TableLayer { get; private set; }

        internal DataValidationLayer DataValidationLayer { get; private set; }

        internal virtual void AddLayer(UILayer layer)
        {
            Children.Add(layer);
            if (layer is MergedCellsContentLayer merged)
            {
                MergedCellsContentLayer = merged;
            }
            else if (layer is CellsContentLayer content)
            {
                CellsContentLayer = content;
            }
            else if (layer is SelectionLayer selection)
            {
                SelectionLayer = selection;
            }
            else if (layer is ShapesLayer shapes)
            {
                ShapesLayer = shapes;
            }
            else if (layer is EditingLayer editing)
            {
                EditingLayer = editing;
            }
            else if (layer is FormulaSelectionLayer formulaSelection)
            {
                FormulaSelectionLayer = formulaSelection;
            }
            else if (layer is HoverCellLayer hoverCell)
            {
                HoverCellLayer = hoverCell;
            }
            else if (layer is TableLayer table)
            {
                TableLayer = table;
            }
            else if (layer is DataValidationLayer dataValidation)
            {
                DataValidationLayer = dataValidation;
            }
        }

        /// <summary>
        /// The first layer of the given kind, or null.
        /// </summary>
        internal T GetLayer<T>() where T : UIElement
        {
            foreach (UIElement child in Children)
            {
                if (child is T layer)
                {
                    return layer;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the data validation indicator to the active cell.
        /// </summary>
        internal void SyncDataValidationFloatingButton(bool moveMouse, bool placeFocus, bool selectionChanged)
        {
            DataValidationLayer?.Sync();
        }

        #endregion

        #region range

        /// <summary>
        /// Works out the shown range for the given size from the pane's first row and column in the
        /// sheet's layout manager, and the merged ranges in it. Returns whether the range changed.
        /// </summary>
        internal virtual bool UpdateRowColumn(Size size)
        {
            int oldRow = Row, oldColumn = Column, oldRow2 = Row2, oldColumn2 = Column2;
            double oldOffsetX = OffsetX, oldOffsetY = OffsetY;

            LayoutData layoutData = Spread.LayoutData;
            ViewportType type = ViewportType;
            LayoutModel rows = layoutData.GetRowLayoutModel(type);
            LayoutModel columns = layoutData.GetColumnLayoutModel(type);
            Worksheet major = GetMajorWorksheet();
            var layoutManager = major.LayoutManager;
            var view = major.View;
            bool freeze = view.FreezePanes;

            if (type != ViewportType.RowHeader)
            {
                // A frozen left pane always starts at column 0 and ends before the split column.
                int first = freeze && PaneColumn == 0 && view.SplitColumn > 0 ? 0 : columns.GetLeftColumnViewIndex(PaneColumn);
                int limit = columns.Count - 1;
                if (freeze && PaneColumn == 0 && view.SplitColumn > 0)
                {
                    limit = ToViewEnd(columns, view.SplitColumn);
                }
                double pixelOffset = freeze && PaneColumn == 0 ? 0 : layoutManager.GetScaledPaneOffsetX(PaneColumn);
                SetAxis(columns, first, limit, pixelOffset, size.Width, out int c1, out int c2, out double offset);
                Column = c1;
                Column2 = c2;
                OffsetX = offset;
            }
            else
            {
                Column = 0;
                Column2 = columns.Count - 1;
                OffsetX = 0;
            }

            if (type != ViewportType.ColumnHeader)
            {
                int first = freeze && PaneRow == 0 && view.SplitRow > 0 ? 0 : rows.GetTopRowViewIndex(PaneRow);
                int limit = rows.Count - 1;
                if (freeze && PaneRow == 0 && view.SplitRow > 0)
                {
                    limit = ToViewEnd(rows, view.SplitRow);
                }
                double pixelOffset = freeze && PaneRow == 0 ? 0 : layoutManager.GetScaledPaneOffsetY(PaneRow);
                SetAxis(rows, first, limit, pixelOffset, size.Height, out int r1, out int r2, out double offset);
                Row = r1;
                Row2 = r2;
                OffsetY = offset;
                UpdateNewRow(major, rows, size.Height, limit == rows.Count - 1);
            }
            else
            {
                Row = 0;
                Row2 = rows.Count - 1;
                OffsetY = 0;
                ShowNewRow = false;
            }

            UpdateMergedCells(major);

            bool changed = oldRow != Row || oldColumn != Column || oldRow2 != Row2 || oldColumn2 != Column2
                || oldOffsetX != OffsetX || oldOffsetY != OffsetY;
            if (changed)
            {
                _viewportData = null;
            }
            return changed;
        }

        /// <summary>
        /// The last view index before the model index split (the frozen part of an axis).
        /// </summary>
        private static int ToViewEnd(LayoutModel model, int split)
        {
            int index = model.GetViewIndex(split);
            return (index < 0 ? ~index : index) - 1;
        }

        /// <summary>
        /// From the first index and the pixel offset into it, finds the last index that still
        /// starts inside length, never past limit.
        /// </summary>
        private static void SetAxis(LayoutModel model, int first, int limit, double pixelOffset, double length,
            out int start, out int end, out double offset)
        {
            if (model.Count == 0 || first > limit || first >= model.Count)
            {
                start = Math.Max(0, Math.Min(first, model.Count));
                end = start - 1;
                offset = model.Count == 0 ? 0 : model.GetStartPostion(Math.Min(start, model.Count - 1));
                return;
            }
            start = first;
            double startPosition = model.GetStartPostion(start);
            offset = startPosition + Math.Min(pixelOffset, model.GetSize(start));
            if (double.IsInfinity(length) || double.IsNaN(length))
            {
                end = limit;
                return;
            }
            double distance = offset - startPosition + length;
            int last = model.FindIndex(start, distance);
            if (last < 0)
            {
                last = ~last;
            }
            end = Math.Min(Math.Max(last, start), limit);
        }

        /// <summary>
        /// A bound sheet that allows adding rows shows the new data row above row 0 or after the
        /// last row, when that place is inside the viewport.
        /// </summary>
        private void UpdateNewRow(Worksheet major, LayoutModel rows, double height, bool lastPane)
        {
            ShowNewRow = false;
            if (ViewportType == ViewportType.ColumnHeader || !major.IsBindingData())
            {
                return;
            }
            var dataManager = major.DataManager;
            if (!dataManager.DataAllowAddNew)
            {
                return;
            }
            double newRowHeight = Spread.GetNewRowHeight(major);
            if (dataManager.NewRowPosition == NewRowPosition.Top)
            {
                if (Row == 0 && (PaneRow == 0 || !major.View.FreezePanes))
                {
                    Row = -1;
                    OffsetY -= newRowHeight;
                    ShowNewRow = true;
                }
            }
            else if (lastPane)
            {
                double end = rows.Count == 0 ? 0 : rows.GetEndPostion(rows.Count - 1);
                if (Row2 == rows.Count - 1 && (double.IsInfinity(height) || end - OffsetY < height))
                {
                    Row2 = rows.Count;
                    ShowNewRow = true;
                }
            }
        }

        /// <summary>
        /// Collects every merged range that covers a shown cell, once each, in model and view
        /// indexes.
        /// </summary>
        private protected void UpdateMergedCells(Worksheet major)
        {
            DisplayMergedCells = null;
            ModelMergedCells = null;
            if (ViewportType != ViewportType.Cell && ViewportType != ViewportType.Top)
            {
                return;
            }
            LayoutData layoutData = Spread.LayoutData;
            LayoutModel rows = layoutData.GetRowLayoutModel(ViewportType.Cell);
            LayoutModel columns = layoutData.GetColumnLayoutModel(ViewportType.Cell);
            int row1 = Math.Max(Row, 0), row2 = Math.Min(Row2, rows.Count - 1);
            if (row1 > row2 || Column > Column2)
            {
                return;
            }
            var layoutManager = major.LayoutManager;
            var models = new List<Reference>();
            var seen = new HashSet<Reference>();
            for (int r = row1; r <= row2; r++)
            {
                int modelRow = rows.GetModelIndex(r);
                for (int c = Column; c <= Column2; c++)
                {
                    if (layoutManager.FindMergedCell(modelRow, columns.GetModelIndex(c), out Reference merged) && seen.Add(merged))
                    {
                        models.Add(merged);
                    }
                }
            }
            if (models.Count == 0)
            {
                return;
            }
            var model = new List<Reference>(models.Count);
            var display = new List<Reference>(models.Count);
            foreach (Reference merged in models)
            {
                if (layoutData.ConvertModelReferenceToViewReference(merged, out Reference viewRange))
                {
                    model.Add(merged);
                    display.Add(viewRange);
                }
            }
            if (display.Count != 0)
            {
                ModelMergedCells = model.ToArray();
                DisplayMergedCells = display.ToArray();
            }
        }

        /// <summary>
        /// Finds the shown merged range (view indexes) that holds a view cell.
        /// </summary>
        internal bool TryGetMergedCell(int row, int column, bool includeAutoMerged, ref Reference mergedCell)
        {
            if (Find(DisplayMergedCells, row, column, ref mergedCell))
            {
                return true;
            }
            return includeAutoMerged && Find(DisplayAutoMergedCells, row, column, ref mergedCell);
        }

        private static bool Find(Reference[] ranges, int row, int column, ref Reference found)
        {
            if (ranges != null)
            {
                for (int i = 0; i < ranges.Length; i++)
                {
                    if (ranges[i].Contains(row, column))
                    {
                        found = ranges[i];
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region positions

        /// <summary>
        /// The layout position (not scrolled) of a view cell's top-left corner.
        /// </summary>
        internal void GetCellAbsolutePosition(int row, int column, out double left, out double top)
        {
            LayoutData layoutData = Spread.LayoutData;
            left = layoutData.GetColumnLayoutModel(ViewportType).GetStartPostion(column);
            top = GetRowStart(layoutData.GetRowLayoutModel(ViewportType), row, out _);
        }

        /// <summary>
        /// A view cell's place in the viewport. Given offsets replace the viewport's own.
        /// </summary>
        internal void GetLayoutInfo(int row, int column, out double x, out double y, out double width, out double height,
            double offsetX = double.NaN, double offsetY = double.NaN)
        {
            LayoutData layoutData = Spread.LayoutData;
            x = layoutData.GetColumnLayoutModel(ViewportType).GetStartPostion(column, out width) - (double.IsNaN(offsetX) ? OffsetX : offsetX);
            y = GetRowStart(layoutData.GetRowLayoutModel(ViewportType), row, out height) - (double.IsNaN(offsetY) ? OffsetY : offsetY);
        }

        /// <summary>
        /// The layout position of a view row, including the new data row above row 0 or after the
        /// last row.
        /// </summary>
        private double GetRowStart(LayoutModel rows, int row, out double height)
        {
            if (row == NewRowIndex || row == -1 || row == rows.Count)
            {
                Worksheet major = GetMajorWorksheet();
                height = Spread.GetNewRowHeight(major);
                if (major.IsBindingData() && major.DataManager.NewRowPosition == NewRowPosition.Top)
                {
                    return -height;
                }
                return rows.Count == 0 ? 0 : rows.GetEndPostion(rows.Count - 1);
            }
            return rows.GetStartPostion(row, out height);
        }

        /// <summary>
        /// The bounds in the viewport of a range of view cells; a row or column of -1 means the
        /// whole column or row. With emptyWhenOutside, a range wholly outside the viewport gives
        /// Rect.Empty.
        /// </summary>
        internal Rect GetRangeBounds(Reference viewRange, bool emptyWhenOutside)
        {
            LayoutData layoutData = Spread.LayoutData;
            LayoutModel rows = layoutData.GetRowLayoutModel(ViewportType);
            LayoutModel columns = layoutData.GetColumnLayoutModel(ViewportType);
            double left, right, top, bottom;
            if (viewRange.Column < 0)
            {
                left = 0;
                right = columns.TotalSize;
            }
            else
            {
                left = columns.GetStartPostion(viewRange.Column);
                right = columns.GetEndPostion(Math.Max(viewRange.Column, viewRange.Column2));
            }
            if (viewRange.Row < 0 && viewRange.Row2 < 0)
            {
                top = 0;
                bottom = rows.TotalSize;
            }
            else
            {
                top = GetRowStart(rows, viewRange.Row, out _);
                bottom = GetRowStart(rows, Math.Max(viewRange.Row, viewRange.Row2), out double lastHeight) + lastHeight;
            }
            var bounds = new Rect(left - OffsetX, top - OffsetY, Math.Max(0, right - left), Math.Max(0, bottom - top));
            if (emptyWhenOutside && !bounds.IntersectsWith(new Rect(0, 0, ActualWidth, ActualHeight)))
            {
                return Rect.Empty;
            }
            return bounds;
        }

        /// <summary>
        /// The view cell under a point of the viewport; -1 for an axis with nothing there.
        /// </summary>
        internal void GetCellLocation(Point position, out int row, out int column)
        {
            LayoutData layoutData = Spread.LayoutData;
            column = FindIndex(layoutData.GetColumnLayoutModel(ViewportType), Column, position.X + OffsetX);
            row = FindIndex(layoutData.GetRowLayoutModel(ViewportType), Math.Max(Row, 0), position.Y + OffsetY);
        }

        private static int FindIndex(LayoutModel model, int start, double position)
        {
            if (model.Count == 0 || start >= model.Count)
            {
                return -1;
            }
            double distance = position - model.GetStartPostion(start);
            if (distance < 0)
            {
                return -1;
            }
            int index = model.FindIndex(start, distance, false);
            return index < 0 || index >= model.Count ? -1 : index;
        }

        /// <summary>
        /// Whether a model cell is (partly) shown. With MergedCell the merged range of the cell
        /// counts; allowPartial accepts a cell cut by the viewport's edge.
        /// </summary>
        internal bool IsCellVisible(int modelRow, int modelColumn, CellVisibleType rowType, CellVisibleType columnType, bool allowPartial)
        {
            LayoutData layoutData = Spread.LayoutData;
            LayoutModel rows = layoutData.GetRowLayoutModel(ViewportType);
            LayoutModel columns = layoutData.GetColumnLayoutModel(ViewportType);
            int row = modelRow, row2 = modelRow, column = modelColumn, column2 = modelColumn;
            if ((rowType == CellVisibleType.MergedCell || columnType == CellVisibleType.MergedCell)
                && GetMajorWorksheet().LayoutManager.FindMergedCell(modelRow, modelColumn, out Reference merged))
            {
                if (rowType == CellVisibleType.MergedCell)
                {
                    row = merged.Row;
                    row2 = merged.Row2;
                }
                if (columnType == CellVisibleType.MergedCell)
                {
                    column = merged.Column;
                    column2 = merged.Column2;
                }
            }
            if (!rows.GetViewIndexes(ref row, ref row2) || !columns.GetViewIndexes(ref column, ref column2))
            {
                return false;
            }
            if (row2 < Row || row > Row2 || column2 < Column || column > Column2)
            {
                return false;
            }
            if (allowPartial)
            {
                return true;
            }
            Rect bounds = GetRangeBounds(new Reference(row, column, row2, column2), false);
            return bounds.Left >= -0.5 && bounds.Top >= -0.5 && bounds.Right <= ActualWidth + 0.5 && bounds.Bottom <= ActualHeight + 0.5;
        }

        #endregion

        #region layout

        /// <summary>
        /// Works the range out again, drops the cell data and has every layer draw anew.
        /// </summary>
        internal virtual void Refresh()
        {
            Size size = RenderSize;
            if (size.Width > 0 || size.Height > 0)
            {
                UpdateRowColumn(size);
            }
            _viewportData = null;
            foreach (UIElement child in Children)
            {
                (child as UILayer)?.Refresh();
            }
            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size size = new Size(
                double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
            if (size != _lastSize)
            {
                _lastSize = size;
                if (UpdateRowColumn(size))
                {
                    foreach (UIElement child in Children)
                    {
                        (child as UILayer)?.Refresh();
                    }
                }
            }
            MeasureLayers(size);
            return size;
        }

        private protected virtual void MeasureLayers(Size layerSize)
        {
            foreach (UIElement layer in Children)
            {
                layer.Measure(layerSize);
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return ArrangeWithoutCell(finalSize);
        }

        /// <summary>
        /// Arranges the layers over the whole viewport.
        /// </summary>
        private protected virtual Size ArrangeWithoutCell(Size finalSize)
        {
            ArrangeLayers(new Rect(finalSize));
            return finalSize;
        }

        private protected virtual void ArrangeLayers(Rect finalRect)
        {
            foreach (UIElement layer in Children)
            {
                layer.Arrange(finalRect);
            }
        }

        /// <summary>
        /// Draws the lines of BorderThickness along the viewport's edges, as headers separate
        /// themselves from the cells.
        /// </summary>
        protected void RenderBorder(DrawingContext dc)
        {
            Thickness thickness = BorderThickness;
            Size size = RenderSize;
            Brush brush = SystemColors.ControlDarkBrush;
            if (thickness.Left > 0)
            {
                dc.DrawRectangle(brush, null, new Rect(0, 0, thickness.Left, size.Height));
            }
            if (thickness.Top > 0)
            {
                dc.DrawRectangle(brush, null, new Rect(0, 0, size.Width, thickness.Top));
            }
            if (thickness.Right > 0)
            {
                dc.DrawRectangle(brush, null, new Rect(Math.Max(0, size.Width - thickness.Right), 0, thickness.Right, size.Height));
            }
            if (thickness.Bottom > 0)
            {
                dc.DrawRectangle(brush, null, new Rect(0, Math.Max(0, size.Height - thickness.Bottom), size.Width, thickness.Bottom));
            }
        }

        #endregion

        /// <summary>
        /// A resizing guide line goes where its X, Y, Width and Height say.
        /// </summary>
        Rect GenericAdorner<ResizingLine>.IAdornerLayout.GetAdornerElementBounds(ResizingLine element)
        {
            return new Rect(element.X, element.Y, element.Width, element.Height);
        }
    }
}
