/*
 * Gives a drop-down window a Grid that keeps its size in step with the window and resizes both
 * when a corner grip is dragged. At construction it copies the window's explicitly set size limits
 * and then follows later changes through the window's DependencyPropertyChanged event. Class
 * handlers for the Thumb drag events record a starting size and then add each signed, clamped
 * delta to it. The resulting size is written to the grid and then to the window, and
 * _ignoreContentSizeChanged suppresses any echo back from the window. ArrangeOverride works with a
 * parent SizeTrackingDecorator to pin the size once the arranged size stops changing.
 */
using GrapeCity.Wpf.SpreadSheet;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using GrapeCity.Wpf.SpreadSheet.Utils;
using Size = System.Windows.Size;
using System.Windows.Media.Effects;

/// <summary>表示 GrapeCity.Wpf.SpreadSheet 中用于布局的 <see cref="T:System.Windows.Controls.Grid" />。</summary>
internal class ResizeGrid : Grid
{
    private DropDownWindow _dropDownWindow;
    /// <summary>
    /// _lastWidth and _lastHeight are the base each drag delta is added to. They are set from the
    /// actual size at drag start, after every drag step and in ArrangeOverride.
    /// </summary>
    private double _lastWidth = 0;
    private double _lastHeight = 0;
    /// <summary>
    /// True only while OnDragDelta writes the new size into the window, so that the change is not
    /// written back into this grid.
    /// </summary>
    private bool _ignoreContentSizeChanged = false;

    /// <summary>化一次性（针对特定类型）的类构造函数。</summary>
    static ResizeGrid()
    {
        Type ownerType = typeof(ResizeGrid);
        FrameworkElement.SnapsToDevicePixelsProperty.OverrideMetadata(ownerType, new FrameworkPropertyMetadata(true));
        // Registering class handlers means that drag events bubbling from any Thumb inside any
        // ResizeGrid reach these static methods, with the grid as the sender.
        EventManager.RegisterClassHandler(typeof(ResizeGrid), Thumb.DragStartedEvent, new DragStartedEventHandler(OnDragStarted));
        EventManager.RegisterClassHandler(typeof(ResizeGrid), Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnDragDelta));
    }

    /// <summary>初始化 <see cref="T:ResizeGrid" /> 类的新实例。</summary>
    /// <param name="dropDownWindow">所属的 <see cref="T:GrapeCity.Wpf.SpreadSheet.CellType.Editors.DropDownWindow" />。</param>
    public ResizeGrid(DropDownWindow dropDownWindow)
    {
        _dropDownWindow = dropDownWindow;
        // From here on, size changes that the window reports are mirrored onto the grid by
        // OnWindowDependencyPropertyChanged.
        _dropDownWindow.DependencyPropertyChanged += this.OnWindowDependencyPropertyChanged;
        // The initial copy covers any values that were set on the window before this grid existed.
        SetWindowSize();
    }

    /// <summary>获取或设置所属的下拉窗口。</summary>
    /// <returns> 返回<see cref="T:GrapeCity.Wpf.SpreadSheet.CellType.Editors.DropDownWindow" />。</returns>
    public DropDownWindow DropDown
    {
        get
        {
            return _dropDownWindow;
        }
        set
        {
            _dropDownWindow = value;
        }
    }

    private static void OnDragStarted(object sender, DragStartedEventArgs e)
    {
        ResizeGrid resizeGrid = sender as ResizeGrid;
        if (resizeGrid != null)
        {
            // The size at drag start becomes the baseline that the first delta is added to.
            resizeGrid._lastWidth = resizeGrid.ActualWidth;
            resizeGrid._lastHeight = resizeGrid.ActualHeight;
        }
    }

    private static void OnDragDelta(object sender, DragDeltaEventArgs e)
    {
        ResizeGrid resizeGrid = sender as ResizeGrid;

        if (resizeGrid != null)
        {
            // Only ResizeGripThumb sources change the size; a drag from any other Thumb skips
            // straight to NotifyResized.
            ResizeGripThumb grip = e.OriginalSource as ResizeGripThumb;
            if (grip != null)
            {
                double deltaVertical = 0.0, deltaHorizontal = 0.0;

                Rect maxRect = resizeGrid.DropDown.GetMaximumRange();


                // Deltas are signed so that moving away from the opposite corner grows the grid.
                // For example, dragging the BottomLeft grip 10 to the left gives HorizontalChange
                // -10, which becomes deltaHorizontal +10.
                switch (grip.Location)
                {
                    case GripLocation.BottomRight:
                        deltaVertical = e.VerticalChange;
                        deltaHorizontal = e.HorizontalChange;
                        break;
                    case GripLocation.BottomLeft:
                        deltaVertical = e.VerticalChange;
                        deltaHorizontal = -e.HorizontalChange;
                        break;
                    case GripLocation.TopLeft:
                        deltaVertical = -e.VerticalChange;
                        deltaHorizontal = -e.HorizontalChange;
                        break;
                    case GripLocation.TopRight:
                        deltaVertical = -e.VerticalChange;
                        deltaHorizontal = e.HorizontalChange;
                        break;
                }

                // The range the deltas would produce is intersected with the window's maximum
                // range to see whether it overflows.
                Rect CurrentRect = resizeGrid.DropDown.GetResizableInforRange(deltaHorizontal, deltaVertical);

                Rect intersectRect = Rect.Intersect(maxRect, CurrentRect);

                // A difference above 0.01 means part of the requested range lies outside the
                // maximum; the tolerance ignores floating-point noise. If the two rects do not
                // overlap at all, Intersect returns Rect.Empty, whose infinite negative size also
                // enters this branch.
                if (Math.Abs(intersectRect.Width - CurrentRect.Width) > 0.01 || Math.Abs(intersectRect.Height - CurrentRect.Height) > 0.01)
                {
                    // The deltas are passed by ref, so NotifyResize can rewrite them before they
                    // are applied.
                    resizeGrid.DropDown.NotifyResize(maxRect, intersectRect, ref deltaHorizontal, ref deltaVertical);
                }

                // From here the deltas become absolute sizes. For example, a base width of 200 and
                // a delta of +10 give 210.
                deltaVertical += resizeGrid._lastHeight;
                deltaHorizontal += resizeGrid._lastWidth;
                // The lower limit is the current render size of the window's _DropDownGrid, or
                // 17×17 when the window or that grid is null.
                var defaultsize = resizeGrid.DropDown is not null && resizeGrid.DropDown._DropDownGrid is not null ?  resizeGrid.DropDown._DropDownGrid.RenderSize : new Size(17, 17);
                var defaultWidth = defaultsize.Width;
                var defaultHeight = defaultsize.Height;
                
                
                // For example, a computed width of 10 against a limit of 17 is raised to 17; a
                // width of 210 is kept as it is.
                resizeGrid.Width = deltaHorizontal > defaultWidth ? deltaHorizontal : defaultWidth;
                resizeGrid.Height = deltaVertical > defaultHeight ? deltaVertical : defaultHeight;
                resizeGrid._lastWidth = resizeGrid.Width;
                resizeGrid._lastHeight = resizeGrid.Height;
                // The guard must be set before writing the window's size and cleared afterwards,
                // or the window's change notification would set the grid again.
                resizeGrid._ignoreContentSizeChanged = true;
                resizeGrid.DropDown.Width = resizeGrid.Width;
                resizeGrid.DropDown.Height = resizeGrid.Height;
                resizeGrid._ignoreContentSizeChanged = false;
                // Marking the event handled stops it from bubbling to ancestors, which could
                // otherwise resize in response to the same drag.
                e.Handled = true;

            }
            // This runs for every DragDelta that reaches a ResizeGrid, including those from thumbs
            // that are not grips.
            resizeGrid.NotifyResized();
        }
    }

    /// <summary>
    /// Empty in this class; derived grids can override it to react after each drag step.
    /// </summary>
    internal virtual void NotifyResized()
    {

    }

    /// <summary>提供布局的 ResizeGrid 元素基类实现。</summary>
    /// <param name="arrangeBounds">父元素中此元素应用于排列自身及其子元素的最终区域。</param>
    /// <returns>元素的实际大小。</returns>
    protected override Size ArrangeOverride(Size arrangeBounds)
    {
        // The limit applies only when the parent is a SizeTrackingDecorator, which records the
        // bounds it was arranged with just before arranging this grid.
        SizeTrackingDecorator content = this.VisualParent as SizeTrackingDecorator;
        if (content != null)
        {
            double arrangeWidth = arrangeBounds.Width;
            double arrangeHeight = arrangeBounds.Height;

            // When the bounds passed down match the decorator's own arranged width after
            // GetScaleValue, the grid takes the decorator's desired width instead and stores it as
            // both Width and the drag base.
            if (ValueHelper.GetScaleValue(arrangeWidth) == ValueHelper.GetScaleValue(content.ArrangedSize.Width))//尺寸未发生变化
            {
                arrangeWidth = content.DesiredSize.Width;
                this.Width = arrangeWidth;
                _lastWidth = arrangeWidth;
            }
            if (ValueHelper.GetScaleValue(arrangeHeight) == ValueHelper.GetScaleValue(content.ArrangedSize.Height))//尺寸未发生变化
            {
                arrangeHeight = content.DesiredSize.Height;
                this.Height = arrangeHeight;
                _lastHeight = arrangeHeight;
            }

            // Each dimension is replaced independently, so one axis can be pinned while the other
            // keeps the incoming bound.
            arrangeBounds = new Size(arrangeWidth, arrangeHeight);
        }
        return base.ArrangeOverride(arrangeBounds);
    }

    private void SetWindowSize()
    {
        if (this._dropDownWindow != null)
        {
            // Only values the window has from a non-default source are copied, so window
            // properties that were never set do not overwrite the grid's own defaults.
            if (DependencyPropertyHelper.GetValueSource(this._dropDownWindow, ResizeGrid.WidthProperty).BaseValueSource != BaseValueSource.Default)
            {
                this.Width = this._dropDownWindow.Width;
            }
            if (DependencyPropertyHelper.GetValueSource(this._dropDownWindow, ResizeGrid.MaxWidthProperty).BaseValueSource != BaseValueSource.Default)
            {
                this.MaxWidth = this._dropDownWindow.MaxWidth;
            }
            if (DependencyPropertyHelper.GetValueSource(this._dropDownWindow, ResizeGrid.MinWidthProperty).BaseValueSource != BaseValueSource.Default)
            {
                this.MinWidth = this._dropDownWindow.MinWidth;
            }

            if (DependencyPropertyHelper.GetValueSource(this._dropDownWindow, ResizeGrid.HeightProperty).BaseValueSource != BaseValueSource.Default)
            {
                this.Height = this._dropDownWindow.Height;
            }
            if (DependencyPropertyHelper.GetValueSource(this._dropDownWindow, ResizeGrid.MaxHeightProperty).BaseValueSource != BaseValueSource.Default)
            {
                this.MaxHeight = this._dropDownWindow.MaxHeight;
            }
            if (DependencyPropertyHelper.GetValueSource(this._dropDownWindow, ResizeGrid.MinHeightProperty).BaseValueSource != BaseValueSource.Default)
            {
                this.MinHeight = this._dropDownWindow.MinHeight;
            }
        }
    }

    private void OnWindowDependencyPropertyChanged(object sender, DoubleValueChangedEventArgs e)
    {
        // Drops the change that OnDragDelta itself causes when it writes the window's Width and
        // Height.
        if (_ignoreContentSizeChanged) return;
        // Only these six size properties are mirrored; any other changed property is ignored.
        if (e.ChangedProperty == ResizeGrid.WidthProperty)
        {
            this.Width = e.NewValue;
        }
        else if (e.ChangedProperty == ResizeGrid.MaxWidthProperty)
        {
            this.MaxWidth = e.NewValue;
        }
        else if (e.ChangedProperty == ResizeGrid.MinWidthProperty)
        {
            this.MinWidth = e.NewValue;
        }
        else if (e.ChangedProperty == ResizeGrid.HeightProperty)
        {
            this.Height = e.NewValue;
        }
        else if (e.ChangedProperty == ResizeGrid.MaxHeightProperty)
        {
            this.MaxHeight = e.NewValue;
        }
        else if (e.ChangedProperty == ResizeGrid.MinHeightProperty)
        {
            this.MinHeight = e.NewValue;
        }
    }     
}
