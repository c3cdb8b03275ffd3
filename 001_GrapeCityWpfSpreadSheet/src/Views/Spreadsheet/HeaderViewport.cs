/*
 * Row and column header viewports of the spreadsheet pane. The shared base records its resizer,
 * selection and drag-drop layers as AddLayer receives them. It can arrange only the resizer layer,
 * and it turns a mouse press into a selection of whole rows or whole columns on the pane's cell
 * viewport. The two sealed subclasses differ in which header sheet they show and which index range
 * they fix at construction. They also differ in the axis along which the selection and
 * merged-content layers are stretched by the border thickness. The column header can also hide and
 * restore header text for a column range in its last visible header row.
 */
using UIElement = System.Windows.UIElement;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Base for the row and column header viewports. It keeps typed references to the resizer,
    /// selection and drag-drop layers as they are added, so callers need no search of the children.
    /// A press on a header selects its whole rows or columns through the cell viewport's
    /// selection layer.
    /// </summary>
    internal class HeaderViewport : Viewport, IConsumerProvider
    {
        /// <summary>
        /// Set once by the constructor and true for the column header; GetConsumer uses it to
        /// decide whether a press selects whole columns or whole rows.
        /// </summary>
        protected bool IsColumn;

        public HeaderViewport(BelnoRex sheet, 
            SpreadsheetPane spreadsheetPane, 
            GrapeCity.Spreadsheet.Worksheet worksheet,
            bool isColumn) : base(sheet,spreadsheetPane,worksheet)
        {
            IsColumn = isColumn;
        }

        /// <summary>
        /// When true, ArrangeWithoutCell lays out only HeaderResizerLayer and no other layer, so
        /// that layer must already have been added through AddLayer.
        /// </summary>
        internal bool ShowHeaderResizerOnly { get; set; }

        internal HeaderResizerLayer HeaderResizerLayer { get; private set; }

        /// <summary>
        /// Resizer layers are split by IsOnTopMergedLayer: the one flagged on-top lands here and
        /// the other in HeaderResizerLayer. A later layer of the same kind replaces the earlier
        /// reference.
        /// </summary>
        internal HeaderResizerLayer HeaderResizerLayerOnTop { get; private set; }

        internal HeaderSelectionLayer HeaderSelectionLayer { get; private set; }

        internal DragDropRowColumnLayer DragDropRowColumnLayer { get; private set; }

        /// <summary>
        /// Sealed so every layer goes through this bookkeeping. The base adds the layer first, then
        /// the layer is matched by type and kept in the property for its kind; layers of any other
        /// type are only added.
        /// </summary>
        internal sealed override void AddLayer(UILayer layer)
        {
            base.AddLayer(layer);
            if (layer is HeaderResizerLayer resizer )
            {
                if (resizer.IsOnTopMergedLayer)
                    HeaderResizerLayerOnTop = resizer;
                else
                    HeaderResizerLayer = resizer;
            }
            else if (layer is HeaderSelectionLayer headerSelection)
                HeaderSelectionLayer = headerSelection;
            else if(layer is DragDropRowColumnLayer dragDropRowColumnLayer)
            {
                DragDropRowColumnLayer = dragDropRowColumnLayer;
            }
        }

        private protected override Size ArrangeWithoutCell(Size finalSize)
        {
            if (ShowHeaderResizerOnly)
            {
                // Fills the full final size with the resizer layer and returns that size
                // unchanged, skipping the base arrangement of the other layers.
                HeaderResizerLayer.Arrange(new System.Windows.Rect(new System.Windows.Point(),finalSize));
                return finalSize;
            }
            return base.ArrangeWithoutCell(finalSize);
        }

        public InteractionConsumer GetConsumer(System.Windows.Input.MouseButtonEventArgs e)
        {
            // The consumer works on the cell viewport's selection layer, not on a layer of this
            // header. The adapter gets wholeRows for the row header and wholeColumns for the
            // column header, so a press on header 3 selects all of row 3 or all of column 3.
            return new SelectionLayerConsumer(Pane.Viewport.SelectionLayer, new Adapters.WorksheetSelectionAdapter(Spread, wholeRows: !IsColumn, wholeColumns: IsColumn));
        }

        public bool IsAllowSelectionLayerHandleRightClick()
        {
            // Right presses on a header are handed to the selection layer as well.
            return true;
        }

        public bool IsConsummerAvailable(System.Windows.Input.MouseButtonEventArgs e)
        {
            // A consumer is offered only while the pane's cell viewport has a selection layer,
            // which GetConsumer depends on.
            return Pane.Viewport.SelectionLayer != null;
        }

        public bool ShouldStopEditing(BelnoRex spread, System.Windows.Input.MouseButtonEventArgs e)
        {
            // As on cells: a click stops editing unless a formula is being typed where ranges can be picked.
            return spread.IsEditing && !(spread.FormulaSelectionFeauture.InputableRange);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The transparent background Viewport sets, so a press on the blank part of a header
            // reaches it, as on cells.
            base.OnRender(dc);
            // draw border
            if (Worksheet.View.DisplayGridlines)
            {
                RenderBorder(dc);
            }
        }
    }

    internal sealed class RowHeaderViewport : HeaderViewport
    {
        /// <summary>
        /// Shows worksheet.RowHeader rather than the worksheet itself, and Column2 is set to the
        /// last column index of that header sheet so the viewport spans all of its columns.
        /// </summary>
        public RowHeaderViewport(BelnoRex sheet, SpreadsheetPane spreadsheetPane, GrapeCity.Spreadsheet.Worksheet worksheet) : base(sheet,spreadsheetPane,worksheet.RowHeader, isColumn: false)
        {
            Column2 = Worksheet.ColumnCount - 1;
        }

        internal override ViewportType ViewportType
        {
            get { return ViewportType.RowHeader; }
        }

        internal override ViewportData CreateViewportData()
        {
            return new RowHeaderViewportData(Worksheet, Spread);
        }

        /// <summary>
        /// The selection and merged-content layers are measured one right-border thickness wider so
        /// they also cover the right border; a 40-wide layer size with a right border of 1 gives
        /// 41. The shapes layer is not measured here, and every other layer gets the plain size.
        /// </summary>
        private protected override void MeasureLayers(Size layerSize)
        {
            foreach (UIElement layer in Children)
            {
                if (layer is HeaderSelectionLayer || layer is MergedCellsContentLayer)
                {
                    Size size = new Size(layerSize.Width + BorderThickness.Right, layerSize.Height);
                    layer.Measure(size);
                }
                else if (layer is ShapesLayer)
                {
                    continue;
                }
                else
                    layer.Measure(layerSize);
            }
        }

        /// <summary>
        /// Matches MeasureLayers: the same two layers are arranged over the wider rectangle from
        /// the same origin, and all other layers, shapes included, over finalRect.
        /// </summary>
        private protected override void ArrangeLayers(System.Windows.Rect finalRect)
        {
            foreach (UIElement layer in Children)
            {
                if (layer is HeaderSelectionLayer || layer is MergedCellsContentLayer)
                {
                    System.Windows.Rect rect = new System.Windows.Rect(
                        finalRect.X, finalRect.Y, finalRect.Width + BorderThickness.Right, finalRect.Height);
                    layer.Arrange(rect);
                }
                else
                    layer.Arrange(finalRect);
            }
        }
    }

    internal sealed class ColumnHeaderViewport : HeaderViewport
    {
        internal override ViewportType ViewportType
        {
            get { return ViewportType.ColumnHeader; }
        }
        /// <summary>
        /// Mirror of the row header: it shows worksheet.ColumnHeader, and Row2 is set to that
        /// sheet's last row so all header rows are covered.
        /// </summary>
        public ColumnHeaderViewport(BelnoRex sheet, SpreadsheetPane spreadsheetPane, GrapeCity.Spreadsheet.Worksheet worksheet) : base(sheet, spreadsheetPane, worksheet.ColumnHeader, isColumn: true)
        {
            Row2 = Worksheet.RowCount - 1;
        }
        internal override ViewportData CreateViewportData()
        {
            return new ColumnHeaderViewportData(Worksheet, Spread);
        }

        /// <summary>
        /// Hides header text for model columns columnModelIndex to columnModelIndex2. The ref calls
        /// rewrite the column indexes through the cell viewport's column layout and this header's
        /// row range through its row layout. When either call returns false, nothing is hidden.
        /// Only the last header row, rowModelIndex2 after the call, is passed to the content layer.
        /// </summary>
        internal void HideColumnHeaderText(int columnModelIndex, int columnModelIndex2)
        {
            // The cast throws if CellsContentLayer is not a ColumnHeaderCellsContentLayer.
            ColumnHeaderCellsContentLayer cellsContentLayer = (ColumnHeaderCellsContentLayer)CellsContentLayer;
            if (Spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell).GetViewIndexes(ref columnModelIndex, ref columnModelIndex2))
            {
                int rowModelIndex1 = 0;
                int rowModelIndex2 = Worksheet.RowCount - 1;
                if (Spread.LayoutData.GetRowLayoutModel(ViewportType).GetViewIndexes(ref rowModelIndex1, ref rowModelIndex2))
                {
                    cellsContentLayer.HideColumnHeader(rowModelIndex2, columnModelIndex, columnModelIndex2);
                }
            }
        }

        /// <summary>
        /// Counterpart of HideColumnHeaderText: the header rows are mapped the same way and only
        /// the last one is handed to ShowColumnHeader, with no column range.
        /// </summary>
        internal void ShowColumnHeaderText()
        {
            ColumnHeaderCellsContentLayer cellsContentLayer = (ColumnHeaderCellsContentLayer)CellsContentLayer;
            int rowModelIndex1 = 0;
            int rowModelIndex2 = Worksheet.RowCount - 1;
            if (Spread.LayoutData.GetRowLayoutModel(ViewportType).GetViewIndexes(ref rowModelIndex1, ref rowModelIndex2))
            {
                cellsContentLayer.ShowColumnHeader(rowModelIndex2);
            }
        }

        /// <summary>
        /// Column counterpart of the row header's MeasureLayers: the two layers grow by the bottom
        /// border thickness in height instead of width, and the shapes layer is again skipped.
        /// </summary>
        private protected override void MeasureLayers(Size layerSize)
        {
            foreach (UIElement layer in Children)
            {
                if (layer is HeaderSelectionLayer || layer is MergedCellsContentLayer)
                {
                    Size size = new Size(layerSize.Width, layerSize.Height + BorderThickness.Bottom);
                    layer.Measure(size);
                }
                else if (layer is ShapesLayer)
                {
                }
                else
                    layer.Measure(layerSize);
            }
        }

        /// <summary>
        /// Arranges those two layers over the rectangle extended downward by the bottom border, and
        /// the rest over finalRect.
        /// </summary>
        private protected override void ArrangeLayers(System.Windows.Rect finalRect)
        {
            foreach (UIElement layer in Children)
            {
                if (layer is HeaderSelectionLayer || layer is MergedCellsContentLayer)
                {
                    System.Windows.Rect rect = new System.Windows.Rect(
                        finalRect.X, finalRect.Y, finalRect.Width, finalRect.Height + BorderThickness.Bottom);
                    layer.Arrange(rect);
                }
                else
                    layer.Arrange(finalRect);
            }
        }
    }
}
