using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The element that stands for one table of the sheet in the view, laid over the table by the
    /// <see cref="TableLayer"/>. Only its edges take the mouse: a press on the top edge selects
    /// table columns, on the left edge table rows (a drag of that selection's border then moves
    /// them, see <see cref="TableDragCellRangeAdapter"/>), and a drag of the handle in the
    /// bottom right corner resizes the table.
    /// </summary>
    internal class TableControl : Control, IConsumerProvider
    {
        /// <summary>
        /// The depth of the edges inside the table that select its columns or rows.
        /// </summary>
        private const double EdgeSize = 4;

        /// <summary>
        /// The side of the resize handle in the table's corner.
        /// </summary>
        private const double HandleSize = 6;

        private readonly Viewport _viewport;

        internal TableControl(Viewport viewport, Table source)
        {
            _viewport = viewport;
            Source = source;
        }

        /// <summary>
        /// The table shown; its range is in sheet rows and columns.
        /// </summary>
        internal Table Source { get; private set; }

        /// <summary>
        /// The table rows or columns last selected from this table's edge.
        /// </summary>
        internal TableSelectionAdapter Selection { get; private set; }

        /// <summary>
        /// Whether the table is still one of the active sheet's and the sheet's one selection spans
        /// whole rows (or columns, as selected from its edge) of the table, such as the block a move
        /// or its undo selects.
        /// </summary>
        internal bool IsSelected
        {
            get
            {
                Worksheet sheet = _viewport.Spread.ActiveSheet;
                if (Selection == null || !sheet.Tables.Contains(Source) || sheet.View.SelectionCount != 1)
                    return false;
                Reference range = sheet.View.GetSelection(0);
                Reference table = Source.Range;
                return table.Contains(range) && (Selection.IsRowSelection
                    ? range.Column == table.Column && range.Column2 == table.Column2
                    : range.Row == table.Row && range.Row2 == table.Row2);
            }
        }

        private bool IsOnHandle(Point p)
        {
            return p.X >= RenderSize.Width - HandleSize && p.Y >= RenderSize.Height - HandleSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Size size = RenderSize;
            var handle = new StreamGeometry();
            using (StreamGeometryContext context = handle.Open())
            {
                context.BeginFigure(new Point(size.Width, size.Height - HandleSize), true, true);
                context.LineTo(new Point(size.Width, size.Height), false, false);
                context.LineTo(new Point(size.Width - HandleSize, size.Height), false, false);
            }
            drawingContext.DrawGeometry(_viewport.Spread.SpreadSkin.SelectionBorderBrush, null, handle);
        }

        /// <summary>
        /// Only the top and left edges and the corner handle take the mouse; the cells inside
        /// stay clickable.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            Point p = hitTestParameters.HitPoint;
            Size size = RenderSize;
            bool inside = p.X >= 0 && p.Y >= 0 && p.X < size.Width && p.Y < size.Height;
            return inside && (p.X <= EdgeSize || p.Y <= EdgeSize || IsOnHandle(p)) ? new PointHitTestResult(this, p) : null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            Cursor = IsOnHandle(p) ? Cursors.SizeNWSE
                : SpreadCursors.GetCursor(p.Y <= EdgeSize ? SpreadCursorType.SelectColumn : SpreadCursorType.SelectRow);
            base.OnMouseMove(e);
        }

        #region IConsumerProvider members

        public InteractionConsumer GetConsumer(MouseButtonEventArgs e)
        {
            BelnoRex spread = _viewport.Spread;
            SelectionLayer selectionLayer = _viewport.SelectionLayer;
            Point p = e.GetPosition(this);
            if (IsOnHandle(p))
            {
                return new SelectionLayerConsumer(selectionLayer, new TableResizeAdapter(spread, Source));
            }
            Selection = new TableSelectionAdapter(spread, Source.Range, p.Y > EdgeSize);
            spread.SelectedTableControl = this;
            return new SelectionLayerConsumer(selectionLayer, Selection);
        }

        public bool IsConsummerAvailable(MouseButtonEventArgs e)
        {
            return !_viewport.Spread.IsModelessSelecting;
        }

        public bool IsAllowSelectionLayerHandleRightClick()
        {
            return true;
        }

        public bool ShouldStopEditing(BelnoRex spread, MouseButtonEventArgs e)
        {
            return spread.IsEditing;
        }

        #endregion
    }
}
