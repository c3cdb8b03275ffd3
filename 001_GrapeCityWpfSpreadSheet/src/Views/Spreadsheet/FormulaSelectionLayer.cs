/*
 * Frames the ranges that an edited formula refers to, plus the ranges being chosen, and lets the
 * mouse move or resize a reference through its frame. The layer turns the spread's
 * FormulaSelectionItems and FormulaChoosingRanges into FormulaSelectionFrame children. It rebuilds
 * them from Draw and MeasureOverride only when a text signature of those sources changes, and
 * places them in ArrangeOverride by converting each model range to view cells. A frame takes hits
 * on its rim, picks a cursor from the pointer's place, and on a press hands a drag or resize
 * adapter to the viewport's selection layer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.FormulaControl;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// While a formula is edited, frames the ranges its references name (in the reference's
    /// colour) and the range being picked. A frame's edge drags the reference elsewhere, its
    /// corners resize it.
    /// </summary>
    internal sealed class FormulaSelectionLayer : UILayer
    {
        /// <summary>
        /// Kept in the same order as Children; both are cleared and filled together.
        /// </summary>
        private readonly List<FormulaSelectionFrame> _frames = new List<FormulaSelectionFrame>();

        /// <summary>
        /// What the frames were built from, so measuring builds them again only after a change.
        /// </summary>
        private string _builtFrom;

        public FormulaSelectionLayer(Viewport viewport) : base(viewport)
        {
        }

        internal IReadOnlyList<FormulaSelectionFrame> FormulaSelectionFrames => _frames;

        /// <summary>
        /// Removes every frame.
        /// </summary>
        internal void ClearFormulaSelectionControl()
        {
            _frames.Clear();
            Children.Clear();
            // No signature equals null, so the next BuildFrames always rebuilds.
            _builtFrom = null;
        }

        /// <summary>
        /// Arranges again; with includeChildren the frames too.
        /// </summary>
        internal void InvalidateArrange(bool includeChildren)
        {
            if (includeChildren)
            {
                foreach (UIElement child in Children)
                {
                    child.InvalidateArrange();
                }
            }
            InvalidateArrange();
        }

        public override void Clear(int row, int column, int row2, int column2)
        {
            // Any clear drops all frames, whatever range is given; the next Draw or measure
            // rebuilds them.
            ClearFormulaSelectionControl();
        }

        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
            // Rebuilds only if the sources changed; the painting context is not used.
            BuildFrames();
        }

        /// <summary>
        /// The references and picked ranges the frames show, as text.
        /// </summary>
        private string DescribeSources()
        {
            BelnoRex spread = Spread;
            // Outside editing and modeless selection the signature is the empty string, which
            // BuildFrames reads as no frames.
            if (!spread.IsEditing && !spread.IsModelessSelecting)
            {
                return string.Empty;
            }
            var text = new System.Text.StringBuilder();
            foreach (FormulaSelectionItem item in spread.FormulaSelectionFeauture.FormulaSelectionItems)
            {
                Reference r = item.AbsoluteRange;
                // Each item adds its four bounds, a "!" when it names a sheet, and ";": rows 0..2
                // and columns 0..1 with no sheet give "0,0,2,1;".
                text.Append(r.Row).Append(',').Append(r.Column).Append(',').Append(r.Row2).Append(',').Append(r.Column2)
                    .Append(item.StartSource == null ? "" : "!").Append(';');
            }
            // The "|" separates items from chosen ranges, so equal bounds in different lists give
            // different signatures.
            text.Append('|');
            foreach (Reference r in spread.FormulaChoosingRanges)
            {
                text.Append(r.Row).Append(',').Append(r.Column).Append(',').Append(r.Row2).Append(',').Append(r.Column2).Append(';');
            }
            return text.ToString();
        }

        private void BuildFrames()
        {
            string sources = DescribeSources();
            // Same signature as last time, so the existing frames already match and are kept.
            if (sources == _builtFrom)
            {
                return;
            }
            ClearFormulaSelectionControl();
            _builtFrom = sources;
            // While editing the signature always holds at least "|", so this return is reached
            // only when neither editing nor modelessly selecting.
            if (sources.Length == 0)
            {
                return;
            }
            BelnoRex spread = Spread;
            Worksheet active = spread.ActiveSheet;
            // References without a sheet prefix belong to the working sheet, or to the active
            // sheet when there is none.
            Worksheet working = spread.WorkingWorksheet ?? active;
            var items = spread.FormulaSelectionFeauture.FormulaSelectionItems;
            for (int i = 0; i < items.Count; i++)
            {
                object sheet = items[i].StartSource ?? working;
                // Only references to the sheet on screen get a frame. The index i is kept even
                // when earlier items are skipped, so the colour (i modulo the brush count) and
                // ItemIndex follow the item's place in the list.
                if (ReferenceEquals(sheet, active))
                {
                    AddFrame(new FormulaSelectionFrame(this, i, items[i].AbsoluteRange,
                        FormulaEditorConnector.ReferenceBrushes[i % FormulaEditorConnector.ReferenceBrushes.Length], false));
                }
            }
            foreach (Reference range in spread.FormulaChoosingRanges)
            {
                // Chosen ranges get index -1, the selection border brush and a dashed pen, which
                // also makes them ignore the mouse.
                AddFrame(new FormulaSelectionFrame(this, -1, range, spread.SpreadSkin.SelectionBorderBrush, true));
            }
        }

        private void AddFrame(FormulaSelectionFrame frame)
        {
            _frames.Add(frame);
            Children.Add(frame);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Building here as well as in Draw means the frames exist before they are measured and
            // arranged.
            BuildFrames();
            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);
            }
            // WPF rejects an infinite desired size, so an unbounded axis reports 0 instead.
            return new Size(
                double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            LayoutData layoutData = Spread.LayoutData;
            foreach (FormulaSelectionFrame frame in _frames)
            {
                // A model range that cannot be converted to view cells is collapsed rather than
                // placed.
                if (layoutData.ConvertModelReferenceToViewReference(frame.ModelRange, out Reference viewRange))
                {
                    Rect bounds = Viewport.GetRangeBounds(viewRange, false);
                    frame.Visibility = Visibility.Visible;
                    // One pixel is added on each side, and the 2-wide pen drawn at an inset of 1
                    // then straddles the range's edge: bounds X = 100 puts the frame at 99, and
                    // its left stroke covers 99..101.
                    frame.Arrange(new Rect(bounds.X - 1, bounds.Y - 1, bounds.Width + 2, bounds.Height + 2));
                }
                else
                {
                    frame.Visibility = Visibility.Collapsed;
                }
            }
            return finalSize;
        }
    }

    /// <summary>
    /// The frame of one formula reference. Picked ranges (no item index) are drawn dashed and do
    /// not take the mouse.
    /// </summary>
    internal sealed class FormulaSelectionFrame : FrameworkElement, IConsumerProvider
    {
        /// <summary>
        /// Both the drawn side of a corner square and the grab distance in GetPosition.
        /// </summary>
        private const double HandleSize = 5;
        private readonly FormulaSelectionLayer _layer;
        private readonly Brush _brush;
        private readonly bool _dashed;

        internal FormulaSelectionFrame(FormulaSelectionLayer layer, int itemIndex, Reference modelRange, Brush brush, bool dashed)
        {
            _layer = layer;
            ItemIndex = itemIndex;
            ModelRange = modelRange;
            _brush = brush;
            _dashed = dashed;
            // Only frames for formula items take the mouse; chosen ranges, index -1, are never
            // hit.
            IsHitTestVisible = itemIndex >= 0;
        }

        internal int ItemIndex { get; }

        internal Reference ModelRange { get; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Size size = RenderSize;
            var pen = new Pen(_brush, 2);
            if (_dashed)
            {
                pen.DashStyle = new DashStyle(new double[] { 2, 2 }, 0);
            }
            // Max(0, ...) keeps the rectangle valid on frames narrower or shorter than 2 pixels.
            drawingContext.DrawRectangle(null, pen, new Rect(1, 1, Math.Max(0, size.Width - 2), Math.Max(0, size.Height - 2)));
            if (!_dashed)
            {
                // Handles are centred on the frame's corners, so half of each lies outside
                // RenderSize.
                foreach (Point corner in Corners(size))
                {
                    drawingContext.DrawRectangle(_brush, null, new Rect(corner.X - HandleSize / 2, corner.Y - HandleSize / 2, HandleSize, HandleSize));
                }
            }
        }

        private static Point[] Corners(Size size)
        {
            return new[] { new Point(0, 0), new Point(size.Width, 0), new Point(0, size.Height), new Point(size.Width, size.Height) };
        }

        /// <summary>
        /// Which corner handle (or the edge, None) a point of the frame is on.
        /// </summary>
        internal PositionSelection GetPosition(Point point)
        {
            Point[] corners = Corners(RenderSize);
            PositionSelection[] positions = { PositionSelection.LeftTop, PositionSelection.RightTop, PositionSelection.LeftBottom, PositionSelection.RightBottom };
            for (int i = 0; i < corners.Length; i++)
            {
                // A point within 5 pixels of a corner on both axes counts, which is a 10-by-10
                // zone around a 5-by-5 handle. Corners are tried in order, so on a frame under 10
                // pixels wide the left corners win over the right ones.
                if (Math.Abs(point.X - corners[i].X) <= HandleSize && Math.Abs(point.Y - corners[i].Y) <= HandleSize)
                {
                    return positions[i];
                }
            }
            return PositionSelection.None;
        }

        /// <summary>
        /// The frame takes the mouse on its edge and handles only.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            Point p = hitTestParameters.HitPoint;
            Size size = RenderSize;
            // Only the outer 3 pixels on each side are hit; points inside return null, so presses
            // there go to what lies beneath.
            bool onEdge = p.X <= 3 || p.Y <= 3 || p.X >= size.Width - 3 || p.Y >= size.Height - 3;
            return onEdge ? new PointHitTestResult(this, p) : null;
        }

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            PositionSelection position = GetPosition(e.GetPosition(this));
            // Top-left and bottom-right share one diagonal cursor and the other two corners the
            // other; the rest of the rim shows the move cursor.
            e.Cursor = position == PositionSelection.LeftTop || position == PositionSelection.RightBottom ? Cursors.SizeNWSE
                : position == PositionSelection.RightTop || position == PositionSelection.LeftBottom ? Cursors.SizeNESW
                : Cursors.SizeAll;
            e.Handled = true;
        }

        public InteractionConsumer GetConsumer(MouseButtonEventArgs e)
        {
            BelnoRex spread = _layer.Spread;
            PositionSelection position = GetPosition(e.GetPosition(this));
            var info = new FormulaSelectionInfo(ItemIndex, position);
            // A press on the rim away from the corners moves the reference; a press on a corner
            // resizes it.
            SelectionAdapterBase adapter = position == PositionSelection.None
                ? new FormulaDragDropAdapter(spread, info)
                : (SelectionAdapterBase)new FormulaResizeAdapter(spread, info);
            return new SelectionLayerConsumer(_layer.Viewport.SelectionLayer, adapter);
        }

        public bool IsConsummerAvailable(MouseButtonEventArgs e)
        {
            // The items list may have changed since the frame was built, so the index is checked
            // against the current count; -1 always fails.
            return ItemIndex >= 0 && ItemIndex < _layer.Spread.FormulaSelectionFeauture.FormulaSelectionItems.Count;
        }

        public bool IsAllowSelectionLayerHandleRightClick()
        {
            // Right-clicks on a frame are never handed to the selection layer.
            return false;
        }

        public bool ShouldStopEditing(BelnoRex spread, MouseButtonEventArgs e)
        {
            // A press on a frame never asks for the edit to end.
            return false;
        }
    }
}
