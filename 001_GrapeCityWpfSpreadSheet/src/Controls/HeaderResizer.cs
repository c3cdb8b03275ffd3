using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls.Utils;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// The hit strip straddles the divider. PrevSize lies over the item before the divider and
    /// NextSize over the item after it.
    /// </summary>
    [DebuggerDisplay("{ResizeIndex}")]
    internal class HeaderResizer : FrameworkElement, IConsumerProvider, IIndexedControlPresenter
    {
        internal double PrevSize;
        internal double NextSize;
        internal int ResizeIndex;
        internal bool IsColumnHeader;

        // 画面上に見える最小幅
        const int MIN_SELECT_SIZE = 8;

        // selectしている場合、最大最小幅の差は8pixel相当となる
        internal const int MAX_RESIZING_SIZE = 8;

        bool _isNoLine;
        int _index;

        Pen _pen;
        Brush _brush;

        bool _resizable;

        public bool ShowZeroIndicator;

        internal const int ZERO_INDICATOR_RADIUS = 2;

        public HeaderResizer(HeaderViewport viewport, bool isColumnHeader, int resizeIndex, bool showZeroIndicator, bool transparent, bool resizable)
        {
            Viewport = viewport;
            ShowZeroIndicator = showZeroIndicator;

            ResizeIndex = resizeIndex;
            _resizable = resizable;

            // The assignment inside the condition also sets IsColumnHeader. For row headers,
            // _index stays 0 unless resizeIndex is -1.
            if ((IsColumnHeader = isColumnHeader))
            {
                _index = resizeIndex;
            }
            else
            {
                if (resizeIndex == -1)
                {
                    _index = -1;
                }
            }
            var skin = viewport.Spread.SpreadSkin;

            if (!transparent)
            {
                _pen = IsColumnHeader ? skin.AreaBorderVerticalGradientStroke : skin.AreaBorderHorizontalGradientStroke;
                _brush = skin.Background;
            }


            LayoutModel layoutModel;
            if (isColumnHeader)
            {
                if (!showZeroIndicator)
                    Cursor = SpreadCursors.GetCursor(SpreadCursorType.HResize);
                VerticalAlignment = VerticalAlignment.Stretch;
                layoutModel = viewport.Spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
            }
            else
            {
                if (!showZeroIndicator)
                    Cursor = SpreadCursors.GetCursor(SpreadCursorType.VResize);
                HorizontalAlignment = HorizontalAlignment.Stretch;
                layoutModel = viewport.Spread.LayoutData.GetRowLayoutModel(ViewportType.Cell);
            }

            if (resizeIndex == -1)
            {
                PrevSize = 0;
                if (viewport.ShowHeaderResizerOnly)
                {
                    // When only the resizer is shown, it gets a fixed 8 px invisible grab area.
                    NextSize = MIN_SELECT_SIZE;
                    _isNoLine = true;
                }
                else
                {
                    double firstSize = layoutModel.GetSize(0);
                    double size = firstSize - MIN_SELECT_SIZE;
                    if (size <= 0)
                    {
                        NextSize = 1;
                    }
                    else
                    {
                        // The grab area takes half of the size left after 8 px, capped at 8 and
                        // never below 1. For example, a 30 px column gives min(8, 11) = 8, and a
                        // 12 px column gives 2.
                        NextSize = Math.Min(MIN_SELECT_SIZE, Math.Round(size / 2, MidpointRounding.AwayFromZero));
                    }
                }
            }
            else if (resizeIndex == int.MaxValue - 1)
            {
                // リサイズは後ろだけ
                PrevSize = 1;
                NextSize = 0;
            }
            else
            {
                // prevの実サイズ=0, next=0なら、どちらも1

                // lineのサイズ = 上ペインと下ペインの合計
                // 上ペインのサイズ = そのインデックスの(col/row)サイズ
                // 下ペインのサイズ = 次のインデックスの(col/row)サイズ

                double size = layoutModel.GetSize(resizeIndex);
                size = size - MIN_SELECT_SIZE;
                if (size <= 0)
                {
                    PrevSize = 1;
                }
                else
                {
                    PrevSize = Math.Min(MIN_SELECT_SIZE, Math.Round(size / 2, MidpointRounding.AwayFromZero));
                }

                // When there is no following item, 1000 is used, so NextSize comes out at 8.
                size = resizeIndex + 1 < layoutModel.Count ? layoutModel.GetSize(resizeIndex + 1) : 1000;
                size = size - MIN_SELECT_SIZE;
                if (size <= 0)
                {
                    NextSize = 1;
                }
                else
                {
                    NextSize = Math.Min(MIN_SELECT_SIZE, Math.Round(size / 2, MidpointRounding.AwayFromZero));
                }
            }

            if (isColumnHeader)
                Width = PrevSize + NextSize;// InteractionSize用;
            else
                Height = PrevSize + NextSize;// InteractionSize用;

            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);

        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            var spread = Viewport.Spread;
            if (spread.IsProcessing)
            {
                var action = spread.ProcessingAction;
                if (action != ProcessingAction.EditingTabStrip)
                {
                    return null;
                }
            }

            if (!_resizable)
            {
                // A divider that cannot be resized still accepts hits on its zero-size reveal area
                // when it shows one.
                if (ShowZeroIndicator)
                {
                    if (!IsZeroResizing(hitTestParameters.HitPoint))
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            return base.HitTestCore(hitTestParameters);
        }


        public int Index { get { return _index; } }

        public virtual void SetIndex(int index)
        {
            _index = index;
        }

        public HeaderViewport Viewport { get; }

        public InteractionConsumer GetConsumer(MouseButtonEventArgs e)
        {
            var spread = Viewport.Spread;
            return new HeaderResizerConsumer(this, IsColumnHeader, ShowZeroIndicator && IsZeroResizing(e.GetPosition(this)), IsColumnHeader ? spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell) : spread.LayoutData.GetRowLayoutModel(ViewportType.Cell));
        }

        public bool IsConsummerAvailable(MouseButtonEventArgs e)
        {
            return true;
        }

        bool IConsumerProvider.IsAllowSelectionLayerHandleRightClick()
        {
            return true;
        }

        bool IConsumerProvider.ShouldStopEditing(BelnoRex spread, MouseButtonEventArgs e)
        {
            return true;
        }

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            e.Handled = true;
            if (ShowZeroIndicator && IsZeroResizing(e.GetPosition(this)))
            {
                e.Cursor = SpreadCursors.GetCursor(IsColumnHeader ? SpreadCursorType.HShowResize : SpreadCursorType.VShowResize);
            }
            else
            {
                e.Cursor = _resizable ? SpreadCursors.GetCursor(IsColumnHeader ? SpreadCursorType.HResize : SpreadCursorType.VResize) : null;
            }
        }

        /// <summary>
        /// Points at or after PrevSize, past the divider, count as the zero-size reveal area.
        /// </summary>
        bool IsZeroResizing(Point p)
        {
            return (IsColumnHeader ? p.X : p.Y) >= PrevSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            var size = RenderSize;
            double height = size.Height;
            double width = size.Width;
            // A transparent fill makes the whole strip hit-testable.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, width, height));

            // _isNoLine=trueの場合、selectionを超えた部分のセルをクリックして誤動作させないために、
            // resizeの当たり判定だけ行う
            if (!_isNoLine)
            {
                var pen = _pen;
                if (pen != null)
                {
                    double halfThickness = pen.Thickness / 2;
                    if (ShowZeroIndicator)
                    {
                        // The indicator is a band 2×ZERO_INDICATOR_RADIUS wide around the divider,
                        // moved back half the pen thickness.
                        double min = PrevSize - ZERO_INDICATOR_RADIUS - halfThickness;
                        double max = PrevSize + ZERO_INDICATOR_RADIUS - halfThickness;
                        if (IsColumnHeader)
                        {
                            dc.DrawRectangle(_brush, null, new Rect(min, 0, max - min, height));

                            dc.DrawLine(pen, new Point(min, 0), new Point(min, height));
                            dc.DrawLine(pen, new Point(max, 0), new Point(max, height));
                        }
                        else
                        {
                            dc.DrawRectangle(_brush, null, new Rect(0, min, width, max - min));

                            dc.DrawLine(pen, new Point(0, min), new Point(width, min));
                            dc.DrawLine(pen, new Point(0, max), new Point(width, max));

                        }
                    }
                    else
                    {
                        double lineLength = PrevSize - halfThickness;
                        if (IsColumnHeader)
                        {
                            dc.DrawLine(pen, new Point(lineLength, 0), new Point(lineLength, height));
                        }
                        else
                        {
                            dc.DrawLine(pen, new Point(0, lineLength), new Point(width, lineLength));
                        }
                    }
                }
            }
        }
    }
}
