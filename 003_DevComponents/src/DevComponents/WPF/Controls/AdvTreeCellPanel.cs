/*
 * Lays out a tree node's cells, indenting the first column's cell past the node's indent and past
 * the elements that share this panel's grid row in earlier columns (the leading elements). The
 * indent is computed lazily: MeasureOverride runs CalculateIndent whenever _indent is NaN, and
 * data context, visual style and first-column width changes reset it to NaN. MeasureCell adds the
 * indent to the first visible cell's left margin, while ArrangeOverride gives the panel a negative
 * left margin of the same base amount so it slides under those leading elements.
 * UpdateHorizontalOffset runs on initialization and on horizontal scrolls; it moves the leading
 * elements with the scroll offset and sets the margins of a contained selection box.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// AdvTreeCellPanel panel used to layout cells in the tree node.
    /// </summary>
    [DesignTimeVisible(false)]
    public class AdvTreeCellPanel : AdvCellPanel
    {
        #region Offset

        /// <summary>
        /// Height returned by the most recent MeasureOverride; it is not changed anywhere else.
        /// </summary>
        private double _measuredHeight;

        internal double MeasuredHeight
        {
            get
            {
                return _measuredHeight;
            }
            private set
            {
                _measuredHeight = value;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises the initialized event, updates the horizontal offset of leading elements and subscribes to visual style changes.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            UpdateHorizontalOffset();

            // A style change only marks the indent stale, so it is recalculated on the next
            // measure pass.
            VisualStyleManager.VisualStyleChanged.AddHandler(new WeakEventHandler<EventArgs>(HandleVisualStyleChanged));
        }

        /// <summary>
        /// Arranges the panel, applying the calculated left margin first.
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The NaN check is needed because NaN never equals Margin.Left; without it an
            // uncomputed margin would be applied on every arrange.
            if (Margin.Left != _leftMargin && !double.IsNaN(_leftMargin))
            {
                Margin = new Thickness(_leftMargin, 0, 0, 0);
            }

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Measures the panel, calculating the indent when needed, and stores the measured height.
        /// </summary>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (double.IsNaN(_indent))
            {
                CalculateIndent();
            }

            // The indent has to be ready before this call, because the base measure reaches
            // MeasureCell, which reads _indent.
            Size res = base.MeasureOverride(availableSize);

            MeasuredHeight = res.Height;

            return res;
        }

        /// <summary>
        /// Called during layout when this cells should start at actual position (when ColumnGroup scrolls horizontally).
        /// </summary>
        /// <param name="left"></param>
        protected override void AdjustStartingPositionForNonPinnedCells(ref double left)
        {
            // Scroll adjustment is skipped for rows that have no cell definitions or that use
            // definitions other than the table's own columns.
            if (ParentRow.CellDefinitions == null || ParentRow.CellDefinitions != ParentRow.ParentTable.ColumnDefinitions)
                return;

            base.AdjustStartingPositionForNonPinnedCells(ref left);
        }

        /// <summary>
        /// Called during layout for each cell to set its starting position.
        /// </summary>
        /// <param name="cell">Current cell.</param>
        /// <param name="measureHeight">Measured height.</param>
        /// <param name="visibleIndex">Index of visible cells.</param>
        protected override void MeasureCell(AdvCellControl cell, double measureHeight, int visibleIndex)
        {
            // Clearing first keeps the indent from piling up across passes; with an indent of 20,
            // repeated passes would otherwise give left margins of 20, 40, 60 and so on.
            cell.ClearValue(MarginProperty);

            // Only the first visible cell is indented, and only when it belongs to the column that
            // GetFirstColumn picks.
            if (visibleIndex == 0 && _indent > 0 && cell.CellDefinition == GetFirstColumn())
            {
                Thickness m = cell.Margin;
                cell.SetCurrentValue(MarginProperty, new Thickness(m.Left + _indent, m.Top, m.Right, m.Bottom));
            }

            base.MeasureCell(cell, measureHeight, visibleIndex);
        }

        /// <summary>
        /// Called when panel is changing the ColumnDefinition PixelWidth property.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        protected override void HandleColumnPixelWidthChanged(object sender, ColumnEventArgs e)
        {
            base.HandleColumnPixelWidthChanged(sender, e);

            // Width changes raised while this panel is measuring are ignored, so they do not reset
            // the indent in the middle of a pass.
            if (Measuring)
                return;

            // A null column is treated as a change that could affect any column, so the indent is
            // always reset.
            if (e.Column == null)
            {
                InvalidateIndent();
                return;
            }
            if (e.Column.IsPinnedInternal)
                return;

            if (e.Column == GetFirstColumn())
            {
                InvalidateIndent();
            }
        }

        /// <summary>
        /// Handles the scroll changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void HandleScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.HorizontalChange != 0)
            {
                UpdateHorizontalOffset();
            }

            base.HandleScrollChanged(sender, e);
        }

        /// <summary>
        /// Handles data context changed event.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        protected override void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            InvalidateIndent();

            base.HandleDataContextChanged(sender, e);
        }

        private void InvalidateIndent()
        {
            _indent = double.NaN;
        }
        private double _indent = double.NaN;
        private double _leftMargin = double.NaN;

        /// <summary>
        /// Example: IndentWidth 16 and leading elements 12 and 20 wide in columns 0 and 1 give left
        /// 48 and _leftMargin -48; with a first column 40 wide and a 1-pixel grid line, _indent is
        /// min(48, 39) = 39.
        /// </summary>
        private void CalculateIndent()
        {
            Grid g = Parent as Grid;
            // Returning early leaves _indent as NaN, so the next measure pass tries again.
            if (g == null || ParentRow == null || !ParentRow.IsConnected || ParentRow.CellDefinitions == null)
                return;

            double parentTableWidth = 0;
            ColumnDefinition d = GetFirstColumn();
            if (d != null)
            {
                parentTableWidth = d.ActualWidth;
                // A NaN width counts as unbounded, so nothing is clipped and the min on _indent
                // picks left.
                if (double.IsNaN(parentTableWidth))
                    parentTableWidth = double.PositiveInfinity;
            }

            int r = Grid.GetRow(this);
            int c = Grid.GetColumn(this);
            double indentWidth = ((AdvTreeNode)ParentRow).IndentWidth;

            // One slot for each grid column before this panel's column.
            double[] maxWidth = new double[c];
            foreach (FrameworkElement cell in g.Children)
            {
                if (cell == this || cell.Visibility == Visibility.Collapsed)
                    continue;

                if (Grid.GetRow(cell) != r || Grid.GetRowSpan(cell) > 1)
                    continue;

                int cc = Grid.GetColumn(cell);
                if (cc >= c)
                    continue;

                if (Grid.GetColumnSpan(cell) > 1)
                    continue;


                // Measuring with unlimited space gives each element its natural width.
                cell.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double cw = cell.DesiredSize.Width;
                if (cw > 0)
                {
                    double x = cell.TranslatePoint(new Point(), g).X;
                    // This is the room from the element's x position to the first column's right
                    // edge, after the indent and the column's right padding. Elements at least
                    // this wide are clipped to it, at the row's height, and narrower ones lose any
                    // earlier clip.
                    double maxWidthPossible = d != null ? Math.Max(0, parentTableWidth - x - indentWidth - d.Padding.Right) : 0;
                    if (maxWidthPossible <= cw)
                        cell.Clip = new RectangleGeometry() { Rect = new Rect(0, 0, maxWidthPossible, ParentRow.ActualHeight) };
                    else
                        cell.ClearValue(UIElement.ClipProperty);
                }

                // Keeps the widest element in each column; columns with no qualifying element add
                // 0.
                maxWidth[cc] = Math.Max(maxWidth[cc], cw);
            }

            double left = indentWidth + maxWidth.Sum();
            _leftMargin = -left;

            // The indent is capped at the first column's width less one grid line, so the cell
            // cannot push past that column.
            double gridLineSize = d != null && d.ParentCollection.ShowGridLines ? d.GridLineWidth : 0;
            _indent = Math.Min(left, parentTableWidth - gridLineSize);
        }


        void HandleVisualStyleChanged(object sender, EventArgs e)
        {
            InvalidateIndent();
        }

        /// <summary>
        /// Leading elements are translated left by the scroll offset, so they scroll along with the
        /// non-pinned cells.
        /// </summary>
        void UpdateHorizontalOffset()
        {
            Grid g = Parent as Grid;
            if (g == null || ParentRow == null || !ParentRow.IsConnected)
                return;

            ColumnDefinitionCollection cdc = ParentRow.CellDefinitions;
            if (cdc == null || ParentRow.ParentTable.ColumnDefinitions != cdc)
                return;

            double delta = ParentRow.ParentTable.ScrollViewer != null ? ParentRow.ParentTable.ScrollViewer.HorizontalOffset : 0;
            ColumnDefinition anyColumn = cdc.Where(a => a.Pin == ColumnPin.Left).FirstOrDefault();
            // When any column is pinned left, leading elements stay in place and the selection box
            // gets no scroll offset.
            if (anyColumn != null)
                delta = 0;

            int r = Grid.GetRow(this);
            int c = Grid.GetColumn(this);
            // A null transform when there is no scroll removes any earlier translation.
            TranslateTransform t = delta > 0 ? new TranslateTransform(-delta, 0) : null;
            foreach (FrameworkElement cell in g.Children)
            {
                if (cell == this || cell.Visibility == Visibility.Collapsed)
                    continue;

                if (Grid.GetRow(cell) != r || Grid.GetRowSpan(cell) > 1)
                    continue;

                int cc = Grid.GetColumn(cell);
                if (cc >= c)
                    continue;

                if (Grid.GetColumnSpan(cell) > 1)
                    continue;

                cell.RenderTransform = t;
            }

            AdvTreeNode node = (AdvTreeNode)ParentRow;
            if (node.ParentTree.SelectionBoxType == AdvTreeSelectionBoxType.Contained)
            {
                FrameworkElement b = node.SelectionBoxElement;
                if (b != null)
                {
                    // Need to offset other width increments
                    double ow = delta + 1;
                    // Example: a scroll of 30 and a single pinned column 50 wide give ow = 31 - 50
                    // = -19, so the margin is (-30, 0, -19, 0).
                    if (anyColumn == null)
                    {
                        foreach (ColumnDefinition cd in cdc)
                        {
                            if (cd.IsPinnedInternal)
                                ow -= cd.ActualWidth;
                        }
                    }

                    b.Margin = new Thickness(-delta, 0, ow, 0);
                }
            }
        }

        #endregion

        private ColumnDefinition GetFirstColumn()
        {
            // Prefers the first left-pinned column, then the first non-pinned one, and returns
            // null if neither exists; CellDefinitions must not be null here.
            ColumnDefinition cd = ParentRow.CellDefinitions.Where(a => a.Pin == ColumnPin.Left).FirstOrDefault();
            if (cd == null)
                cd = ParentRow.CellDefinitions.Where(a => a.Pin == ColumnPin.NotPinned).FirstOrDefault();
            return cd;
        }
    }
}
