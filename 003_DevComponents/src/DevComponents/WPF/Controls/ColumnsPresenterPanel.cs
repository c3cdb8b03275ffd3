/*
 * Lays out the column presenters of a ColumnsPresenter in three bands: right-pinned columns are
 * stacked leftward from the right edge of the usable viewport, left-pinned columns are stacked
 * from zero, and unpinned columns follow the left band, shifted by the scroll viewer's horizontal
 * offset and clipped where they pass under either band. Measuring sums column widths and assigns
 * alternation indexes. It also writes the header height and the separator widths into the owner
 * and its column definitions, and arranging reads them back. OnInitialized wires pin, scroll,
 * alternation and column-state events so each change re-runs measure or arrange.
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
    /// Represents a panel the arranges the columns within a <see cref="ColumnsPresenter"/>. This is not meant for standalone usage as
    /// it requires specialized child elements created by the <see cref="ColumnsPresenter"/>.
    /// </summary>
    [DesignTimeVisible(false)]
    public class ColumnsPresenterPanel : Canvas
    {
        /// <summary>
        /// Creates a new instance of a <see cref="ColumnsPresenterPanel"/>.
        /// </summary>
        public ColumnsPresenterPanel()
        {
            // Children arranged at negative x after horizontal scrolling, or past the right edge,
            // are cut at the panel bounds.
            ClipToBounds = true;
        }

        /// <summary>
        /// Overridden. Called when this element has been initialized and attached to a parent.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // When this panel is not the items host of a ColumnsPresenter, _owner stays null and
            // none of the wiring below is done.
            _owner = ItemsControl.GetItemsOwner(this) as ColumnsPresenter;
            if (_owner == null)
            {
                return;
            }

            // PinChangedEvent is routed, so a handler on the owner receives it from any
            // ColumnPresenter inside it.
            _owner.AddHandler(ColumnPresenter.PinChangedEvent, new RoutedEventHandler(_OnPinChanged));

            if (_owner.OwnerScrollViewer != null)
            {
                // Horizontal scrolling only moves columns, so the handler invalidates arrange, not
                // measure.
                _owner.OwnerScrollViewer.ScrollChanged += _OnScrollViewerScrollChanged;
            }

            if (_owner.ColumnDefinitions != null)
            {
                // A null old value makes this a plain subscribe to the current collection; the
                // same method swaps subscriptions when the collection is replaced.
                ReplaceColumnDefinitions(null, _owner.ColumnDefinitions);
            }

            // Run once so separators and grid lines match the initial pins before the first layout
            // pass.
            _UpdatePinnedSeparators();
        }

        /// <summary>
        /// Overridden. Called to measure this element's desired size.
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <returns>The desired size of this element in layout.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The index cycles from 0 to alternationCount - 1 over visible presenters only, e.g. a
            // count of 3 over five visible columns gives 0,1,2,0,1; collapsed presenters use no
            // index.
            int alternationIndex = 0;
            int alternationCount = _owner.ColumnDefinitions != null ? _owner.ColumnDefinitions.AlternationCount : 0;
            double runningWidth = 0.0;
            double maxHeight = 0.0;
            double maxHeaderHeight = 0.0;

            foreach (var presenter in InternalChildren.OfType<ColumnPresenter>())
            {
                if (presenter.Visibility != Visibility.Collapsed)
                {
                    _MeasurePresenter(presenter, availableSize.Height);
                    maxHeight = Math.Max(presenter.DesiredSize.Height, maxHeight);
                    maxHeaderHeight = Math.Max(presenter.HeaderHeight, maxHeaderHeight);

                    // A known definition width wins; NaN means the width is unresolved, so the
                    // presenter's measured width is used instead.
                    if (!double.IsNaN(presenter.ColumnDefinition.ActualWidth))
                    {
                        runningWidth += presenter.ColumnDefinition.ActualWidth;
                    }
                    else
                    {
                        runningWidth += presenter.DesiredSize.Width;
                    }

                    // With an alternation count of 0 or 1, the local index is cleared so the
                    // presenter falls back to its default.
                    if (alternationCount > 1)
                    {
                        presenter.AlternationIndex = alternationIndex;
                        alternationIndex++;
                        if (alternationIndex >= alternationCount)
                        {
                            alternationIndex = 0;
                        }
                    }
                    else
                    {
                        presenter.ClearValue(ColumnPresenter.AlternationIndexProperty);
                    }
                }
            }

            // The tallest header among visible presenters is published on the owner.
            _owner.HeaderHeight = maxHeaderHeight;

            if (_separatorLeft != null)
            {
                // Separators are measured unconstrained and their widths are added to the desired
                // width. The left width is stored as LayoutWidth and the right width as
                // LayoutOffset; ArrangeOverride reads both to leave room beside the pinned bands.
                _separatorLeft.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                runningWidth += _separatorLeft.DesiredSize.Width;
                _owner.ColumnDefinitions.LayoutWidth = _separatorLeft.DesiredSize.Width;
            }

            if (_separatorRight != null)
            {
                _separatorRight.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                runningWidth += _separatorRight.DesiredSize.Width;
                _owner.ColumnDefinitions.LayoutOffset = _separatorRight.DesiredSize.Width;
            }

            // The desired width is capped only when the available width is finite, e.g. 900 of
            // columns in 600 available reports 600; the overflow is handled by scrolling and
            // clipping in arrange.
            if (!double.IsPositiveInfinity(availableSize.Width) && availableSize.Width < runningWidth)
            {
                runningWidth = availableSize.Width;
            }

            return new Size(runningWidth, maxHeight);
        }

        /// <summary>
        /// Auto-size columns and columns with an unresolved width are measured with infinite width
        /// so they report their natural width; for auto-size columns that width is then passed to
        /// MeasureContent.
        /// </summary>
        private void _MeasurePresenter(ColumnPresenter presenter, double availableHeight)
        {
            double measureWidth;
            double colWidth = presenter.ColumnDefinition.ActualWidth;
            bool autoSizeColumn = presenter.ColumnDefinition.NeedsContentMeasure;

            if (autoSizeColumn || double.IsNaN(colWidth))
            {
                measureWidth = double.PositiveInfinity;
            }
            else
            {
                measureWidth = colWidth;
            }

            presenter.Measure(new Size(measureWidth, availableHeight));

            if (autoSizeColumn)
            {
                presenter.ColumnDefinition.MeasureContent(presenter.DesiredSize.Width);
            }
        }

        /// <summary>
        /// Prefers AvailableHeight from the AdvTabularControlPanel hosting the enclosing
        /// AdvTabularControl's items. A result of 0, whether from no such control, another panel
        /// type or a real zero, falls back to the usable height of the owner's scroll viewer.
        /// </summary>
        private double _GetFrozenRightViewportHeight()
        {
            double value = 0.0;

            var ctrl = this.GetVisualParent<AdvTabularControl>(includeLogicals: true);
            if (ctrl != null)
            {
                AdvTabularControlPanel panel = ctrl.ItemsHost as AdvTabularControlPanel;
                if (panel != null)
                {
                    value = panel.AvailableHeight;
                }
            }

            if (value == 0.0)
            {
                value = _owner.OwnerScrollViewer.UsableActualHeight();
            }

            return value;
        }

        /// <summary>
        /// Same lookup as the height version, using AvailableWidth and then the scroll viewer's
        /// usable width.
        /// </summary>
        private double _GetFrozenRightViewportWidth()
        {
            double value = 0.0;

            var ctrl = this.GetVisualParent<AdvTabularControl>(includeLogicals: true);
            if (ctrl != null)
            {
                AdvTabularControlPanel panel = ctrl.ItemsHost as AdvTabularControlPanel;
                if (panel != null)
                {
                    value = panel.AvailableWidth;
                }
            }

            if (value == 0.0)
            {
                value = _owner.OwnerScrollViewer.UsableActualWidth();
            }

            return value;
        }

        /// <summary>
        /// Overridden. Called to arrange and size this element's content within the
        /// given available size.
        /// </summary>
        /// <param name="finalSize">The final available size.</param>
        /// <returns>The actual size used by this element.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Right-pinned columns are arranged first because their left edge, x, bounds the
            // scrollable columns. Left-pinned columns follow, and their right edge, maxRight,
            // clips the scrollable columns from the left.
            var presenters = InternalChildren.OfType<ColumnPresenter>().ToList();
            var rect = new Rect(0, 0, 0, finalSize.Height);
            double maxRight = 0;
            // x at the full width means there is no right band yet. pinnedRightStart at MinValue
            // marks the right band as unstarted, and it keeps the x < pinnedRightStart test below
            // false.
            double x = finalSize.Width;
            double pinnedRightStart = double.MinValue;

            // Arrange pinned right columns ...
            foreach (var presenter in presenters.Where(p => p.ColumnDefinition.Pin == ColumnPin.Right).Reverse())
            {
                // The sequence is reversed, so the last right-pinned column is placed first, at
                // the far right.
                presenter.ClearValue(UIElement.ClipProperty);

                if (pinnedRightStart == double.MinValue)
                {
                    // The band's right edge is the owner's desired width minus the scroll viewer
                    // width that is not usable viewport, e.g. 800 - (820 - 800) = 780. Widths 100
                    // then 50 then place the columns at 680 and 630, leaving x at 630.
                    pinnedRightStart = _owner.DesiredSize.Width;
                    pinnedRightStart -= _owner.OwnerScrollViewer.ActualWidth - this._GetFrozenRightViewportWidth();
                    rect.X = pinnedRightStart;
                }

                rect.Width = presenter.ColumnDefinition.ActualWidth;
                rect.X -= rect.Width;
                presenter.Arrange(rect);

                x = rect.X;
            }

            double offsetY = 0.0;
            if (_separatorRight != null)
            {
                // The right separator sits just left of the band, offset by its own width. It is
                // positioned through a render transform rather than Arrange, and x moves to its
                // left edge so scrollable columns stop before it.
                rect.X -= _owner.ColumnDefinitions.LayoutOffset;
                _separatorRight.RenderTransform = new TranslateTransform(rect.X, 0);
                // The clip height is the final height minus the part of the scroll viewer height
                // that lies outside the usable viewport.
                offsetY = finalSize.Height - (_owner.OwnerScrollViewer.ActualHeight - this._GetFrozenRightViewportHeight());
                _separatorRight.Clip = new RectangleGeometry(new Rect(-10, 0, 100, offsetY));
                x = rect.X;
            }

            // Arrange pinned left columns ...
            rect.X = 0;
            // Left-pinned columns are stacked from 0 in collection order; maxRight tracks the
            // band's right edge.
            foreach (var presenter in presenters.Where(p => p.ColumnDefinition.Pin == ColumnPin.Left))
            {
                presenter.ClearValue(UIElement.ClipProperty);
                rect.Width = presenter.ColumnDefinition.ActualWidth;
                presenter.Arrange(rect);
                rect.X += rect.Width;
                maxRight = rect.X;
            }

            if (_separatorLeft != null)
            {
                _separatorLeft.RenderTransform = new TranslateTransform(rect.X, 0);
                // The clip height computed for the right separator is reused when present.
                if (offsetY == 0)
                {
                    offsetY = finalSize.Height - (_owner.OwnerScrollViewer.ActualHeight - this._GetFrozenRightViewportHeight());
                }

                _separatorLeft.Clip = new RectangleGeometry(new Rect(-10, 0, 100, offsetY));
                // Scrollable columns start after the left separator's stored width.
                rect.X += _owner.ColumnDefinitions.LayoutWidth;
                maxRight = rect.X;
            }

            // Arrange scrollable columns ...
            double hOffset = _owner != null && _owner.OwnerScrollViewer != null ? _owner.OwnerScrollViewer.HorizontalOffset : 0.0;
            // With a 200-wide left band and a horizontal offset of 120, the first unpinned column
            // starts at 80, and its first 120 units are clipped by maxRight below.
            rect.X -= hOffset;
            var unpinnedColumns = presenters.Where(p => p.ColumnDefinition.Pin == ColumnPin.NotPinned);
            ColumnPresenter lastPresenter = null;
            // A last presenter is chosen only when the right band or right separator has moved x
            // left of the panel width.
            if (x < finalSize.Width)
            {
                lastPresenter = unpinnedColumns.LastOrDefault();
            }

            foreach (var presenter in unpinnedColumns)
            {
               
                double width = 0.0;
                if (presenter.ColumnDefinition.Visibility != Visibility.Collapsed)
                {
                    width = presenter.ColumnDefinition.ActualWidth;
                    if(double.IsNaN(width))
                    {
                        width = presenter.DesiredSize.Width;
                    }
                }

                // A collapsed or zero-width column is measured against Size.Empty and is not
                // arranged, so rect.X does not advance for it.
                if (width == 0.0)
                {
                    presenter.Measure(Size.Empty);
                }
                else
                {
                    rect.Width = width;

                    Rect clipRect = new Rect(0, 0, width, rect.Height);
                    // This is true only when right-pinned columns were arranged. A column crossing
                    // x is clipped to its part left of x, e.g. X 580 and width 100 with x 630
                    // gives clip width 50.
                    if (x < pinnedRightStart)
                    {
                        if (rect.X + width > x)
                        {
                            clipRect.Width = Math.Max(0, x - rect.X);
                        }
                        else if (presenter == lastPresenter)
                        {
                            // The user makes the viewport smaller and space is left over. Resize the final element to match the unused space
                            rect.Width = Math.Max(0, x - rect.X);
                            clipRect.Width = rect.Width;
                        }
                    }

                    // A column starting under the left band is clipped from the left, e.g.
                    // maxRight 200 and X 80 give a clip starting 120 into the column.
                    if (maxRight > 0 && rect.X < maxRight)
                    {
                        clipRect.X = maxRight - rect.Left;
                    }

                    // Otherwise the clip is cleared so a clip from an earlier arrange does not
                    // linger after scrolling.
                    if (clipRect.X > 0 || clipRect.Width < rect.Width)
                    {
                        presenter.Clip = new RectangleGeometry(clipRect);
                    }
                    else
                    {
                        presenter.ClearValue(UIElement.ClipProperty);
                    }

                    presenter.Arrange(rect);
                    // This advances by rect.Width, which for the last presenter may be the
                    // stretched width.
                    rect.X += rect.Width;
                }
            }

            return finalSize;
        }

        /// <summary>
        /// Moves the ColumnStateChanged and PropertyChanged subscriptions from the old collection
        /// to the new one; either argument may be null.
        /// </summary>
        internal void ReplaceColumnDefinitions(ColumnDefinitionCollection oldValue, ColumnDefinitionCollection newValue)
        {
            if (oldValue != null)
            {
                oldValue.ColumnStateChanged -= _OnColumnDefinitionsCollectionChanged;
                oldValue.PropertyChanged -= _OnColumnDefinitionPropertyChanged;
            }

            if (newValue != null)
            {
                newValue.ColumnStateChanged += _OnColumnDefinitionsCollectionChanged;
                newValue.PropertyChanged += _OnColumnDefinitionPropertyChanged;
            }
        }

        private void _OnColumnDefinitionPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only AlternationCount needs a remeasure here, because alternation indexes are
            // assigned in MeasureOverride.
            if (e.Property == ColumnDefinitionCollection.AlternationCountProperty)
            {
                this.InvalidateMeasure();
            }
        }

        private void _OnColumnDefinitionsCollectionChanged(object sender, ColumnEventArgs e)
        {
            // Column state changes invalidate measure only once the panel is loaded.
            if (this.IsLoaded)
            {
                this.InvalidateMeasure();
            }
        }

        private void _OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged bubbles up from nested scroll viewers, so only the owner's own viewer
            // counts. Only offset or viewport width changes move columns, and they leave the
            // desired size unchanged, so arrange is enough.
            if (e.OriginalSource == _owner.OwnerScrollViewer)
            {
                if (e.HorizontalChange != 0.0 || e.ViewportWidthChange != 0.0)
                {
                    this.InvalidateArrange();
                }
            }
        }

        private void _OnPinChanged(object sender, RoutedEventArgs e)
        {
            // Separators are refreshed first because MeasureOverride reads whether they exist.
            _UpdatePinnedSeparators();
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Applies ShowGridLines to every column, finds the separators when pins exist, shows each
        /// separator only while its side has pinned columns, and hides the grid line of the last
        /// left-pinned column when grid lines are on.
        /// </summary>
        private void _UpdatePinnedSeparators()
        {
            if (_owner == null || _owner.ColumnDefinitions == null)
            {
                return;
            }

            Visibility visibility = _owner.ColumnDefinitions.ShowGridLines ? Visibility.Visible : Visibility.Collapsed;
            foreach (var col in _owner.ColumnDefinitions)
            {
                col.GridLineVisibility = visibility;
            }

            var pinnedLeft = _owner.ColumnDefinitions.Where(c => c.Pin == ColumnPin.Left);
            var pinnedRight = _owner.ColumnDefinitions.Where(c => c.Pin == ColumnPin.Right);

            bool hasPinnedLeft = pinnedLeft.HasItems();
            bool hasPinnedRight = pinnedRight.HasItems();

            if (hasPinnedLeft || hasPinnedRight)
            {
                // The search runs only while a separator is missing; once both are found, the
                // cached references are reused.
                if (_separatorLeft == null || _separatorRight == null)
                {
                    // No point searching the visual tree unless one/both are required ...
                    var owningCtrl = _owner.GetVisualParent<AdvTabularControl>(includeLogicals: true);
                    if (owningCtrl != null)
                    {
                        var separators = owningCtrl.GetVisuals<PinnedColumnsSeparator>();
                        // Takes the first separator of each pin side among the control's visuals.
                        _separatorLeft = separators.Where(s => s.Pin == ColumnPin.Left).FirstOrDefault();
                        _separatorRight = separators.Where(s => s.Pin == ColumnPin.Right).FirstOrDefault();
                    }
                }
            }

            if (_separatorRight != null)
            {
                _separatorRight.Visibility = hasPinnedRight ? Visibility.Visible : Visibility.Collapsed;
            }

            if (_separatorLeft != null)
            {
                _separatorLeft.Visibility = hasPinnedLeft ? Visibility.Visible : Visibility.Collapsed;
            }

            if (hasPinnedLeft && visibility == Visibility.Visible)
            {
                pinnedLeft.Last().GridLineVisibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Set once in OnInitialized; everything else here reads it.
        /// </summary>
        private ColumnsPresenter _owner;
        /// <summary>
        /// The separators are cached after the first successful search, and their widths feed
        /// layout through LayoutWidth and LayoutOffset.
        /// </summary>
        private PinnedColumnsSeparator _separatorLeft;
        private PinnedColumnsSeparator _separatorRight;
    }
}
