/*
 * Carries out one drag or double-click that started on a header resizer. The constructor puts a
 * 1-pixel guide line adorner into every pane along the resize axis and into each pane's header.
 * StartMouseProcessingCore places the lines on the current edge and computes the drag limits,
 * ProcessingMouseCore moves them with the mouse, and FinishMouseProcessingCore removes them and
 * issues a RowColumnActionsCommand. startOffset, minValue and maxValue carry state between those
 * three steps. A left double-click sets _autoFit when the spread's auto-fit mode allows this
 * orientation, and the finish step then auto-fits instead of applying a size.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    internal class HeaderResizerConsumer : InteractionConsumer
    {
        internal override bool IsRequiredCellPosition => false;

        // startOffset を初期に負の値にすることで、ユーザがドラッグ操作を開始する前に移動することを防ぐ
        double startOffset = int.MinValue;
        /// <summary>
        /// Upper and lower limits for the guide line's position along the axis, in pixels from the
        /// start of this viewport. The lower limit goes negative to reach into panes before it.
        /// </summary>
        double maxValue = int.MaxValue;
        double minValue = int.MinValue;

        /// <summary>
        /// Thickness of each guide line, in pixels.
        /// </summary>
        const int LINE_SIZE = 1;

        Cursor _cursor;
        HeaderViewport _headerViewport;
        List<GenericAdorner<ResizingLine>> _resizingLines;
        bool _isColumnHeader;
        /// <summary>
        /// True when the press fell in the resizer's zero-size part.
        /// </summary>
        bool _zeroResizing;
        /// <summary>
        /// Set by a qualifying double-click and read in FinishMouseProcessingCore.
        /// </summary>
        bool _autoFit;
        /// <summary>
        /// Used by StartMouseProcessingCore; FinishMouseProcessingCore fetches the layout model
        /// again.
        /// </summary>
        LayoutModel _layoutModel;
        int ResizeIndex; // reset / ダブルクリック時にリサイズするためにキャプチャしておく

        /// <summary>
        /// Copies what later steps need out of the resizer, then builds the guide lines. Each line
        /// is added to its adorner layer as it is created, so it shows from here on until
        /// FinishMouseProcessingCore removes it.
        /// </summary>
        public HeaderResizerConsumer(HeaderResizer headerResizer, bool isColumnHeader, bool zeroResizing, LayoutModel layoutModel)
        {
            _isColumnHeader = isColumnHeader;
            _zeroResizing = zeroResizing;
            _layoutModel = layoutModel;
            ResizeIndex = headerResizer.ResizeIndex;

            _cursor = SpreadCursors.GetCursor(
                isColumnHeader
                    ? (zeroResizing ? SpreadCursorType.HShowResize : SpreadCursorType.HResize)
                    : (zeroResizing ? SpreadCursorType.VShowResize : SpreadCursorType.VResize)
            );

            var headerViewport = headerResizer.Viewport;
            _headerViewport = headerViewport;

            var spread = headerViewport.Spread;
            _resizingLines = new List<GenericAdorner<ResizingLine>>();
            if (isColumnHeader)
            {
                // 列ヘッダー
                int column = headerViewport.PaneColumn;
                // For a column, one line goes into the cell viewport of each vertical pane in the
                // same pane column, plus one into that pane's column header when it has one.
                for (int viewportRow = 0, vertivalPaneCount = (spread).ActiveSheet.LayoutManager.GetVerticalPaneCount(); viewportRow < vertivalPaneCount; viewportRow++)
                {
                    var pane = spread.GetPane(viewportRow, column) as SpreadsheetPane;
                    var adorner = CreateLineAdorner(headerResizer, pane.Viewport, layoutModel, isColumnHeader);
                    _resizingLines.Add(adorner);

                    if (pane._columnHeader != null)
                    {
                        var rowHeaderadorner
                            = CreateLineAdorner(headerResizer, pane._columnHeader, layoutModel, isColumnHeader);
                        _resizingLines.Add(rowHeaderadorner);
                    }
                }
            }
            else
            {
                // 行ヘッダー
                int row = headerViewport.PaneRow;
                // For a row, one line goes into each horizontal pane in the same pane row, plus
                // one into that pane's row header when it has one.
                for (int viewportColumn = 0, horizontalPaneCount = (spread).ActiveSheet.LayoutManager.GetHorizontalPaneCount(); viewportColumn < horizontalPaneCount; viewportColumn++)
                {
                    var pane = spread.GetPane(row, viewportColumn) as SpreadsheetPane;
                    var adorner = CreateLineAdorner(headerResizer, pane.Viewport, layoutModel, isColumnHeader);
                    _resizingLines.Add(adorner);
                    if (pane._rowHeader != null)
                    {
                        var rowHeaderadorner
                            = CreateLineAdorner(headerResizer, pane._rowHeader, layoutModel, isColumnHeader);
                        _resizingLines.Add(rowHeaderadorner);
                    }
                }
            }
        }
        GenericAdorner<ResizingLine> CreateLineAdorner(HeaderResizer headerResizer, Viewport viewport, LayoutModel layoutModel, bool isColumnHeader)
        {
            var worksheet = viewport.Worksheet;
            ResizingLine element = new ResizingLine();
            GenericAdorner<ResizingLine> adorner;

            if (isColumnHeader)
            {
                double height = viewport.ActualHeight; // 全高
                height -= viewport.PaneOffsetY; // 列ヘッダーの高さを除く
                element.Y = viewport.PaneOffsetY;
                element.Height = height;
                element.Width = LINE_SIZE;
            }
            else
            {
                double width = viewport.ActualWidth; // 全幅
                width -= viewport.PaneOffsetX; // 行ヘッダーの幅を除く
                element.X = viewport.PaneOffsetX;
                element.Width = width;
                element.Height = LINE_SIZE;
            }
            element.Fill = viewport.Spread.SpreadSkin.ResizerBrush;
            adorner = new GenericAdorner<ResizingLine>(viewport, viewport, element, false);
            AdornerLayer.GetAdornerLayer(viewport).Add(adorner);
            return adorner;
        }

        /// <summary>
        /// Scrolling is turned off while a header boundary is dragged.
        /// </summary>
        internal override bool IsAllowHorizontalScroll
        {
            get { return false; }
        }

        internal override Cursor GetCursor()
        {
            return _cursor;
        }

        internal override bool IsAllowVerticalScroll
        {
            get { return false; }
        }

        /// <summary>
        /// ダブルクリック判定
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected internal override bool ShouldFinishedByMouseDown(MouseButtonEventArgs e)
        {
            return e.ClickCount >= 2 && e.ChangedButton == MouseButton.Left;
        }

        /// <summary>
        /// Auto-fit mode None never qualifies. Column qualifies only for column headers and Row
        /// only for row headers; any other mode qualifies for both.
        /// </summary>
        protected internal override void OnFinishedByMouseDown(MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 2 && e.ChangedButton == MouseButton.Left)
            {
                var me = _headerViewport;
                var spread = me.Spread;
                switch (spread._autoFitMode)
                {
                    case AutoFitMode.None:
                        break;
                    case AutoFitMode.Column:
                        if (!_isColumnHeader)
                            break;
                        _autoFit = true;
                        break;
                    case AutoFitMode.Row:
                        if (_isColumnHeader)
                            break;
                        _autoFit = true;
                        break;
                    default:
                        _autoFit = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Must run before ProcessingMouseCore, which positions lines from startOffset and the
        /// limits set here.
        /// </summary>
        protected override void StartMouseProcessingCore(ConsumerInfo consumerInfo)
        {
            // 開始時にどの線をどのサイズで表示すべきか更新する
            var me = _headerViewport;
            var layoutModel = _layoutModel;
            var spread = me.Spread;
            var resizeIndex = ResizeIndex;
            // The boundary's offset from the viewport start. It is 0 for a negative index, so the
            // line starts at the viewport's leading edge.
            var size = resizeIndex < 0 ? 0 : layoutModel.GetSize(_isColumnHeader ? me.Column : me.Row, resizeIndex); // 負数のResizeIndexは、左端移動
            // Storing the negative offset lets ProcessingMouseCore compute the line position as
            // moved distance minus startOffset. For example, size 64 and a 30-pixel move give 94.
            startOffset = -size;
            // The limits start as this viewport alone, 0 to its extent, and are widened below by
            // the panes on each side.
            maxValue = _isColumnHeader ? me.ActualWidth : me.ActualHeight;
            minValue = 0;
            if (_isColumnHeader)
            {
                // 左方向に最大値はペインの幅
                for (int i = 0; i < me.PaneColumn; i++)
                {
                    var pane = spread.GetPane(me.PaneRow, i) as SpreadsheetPane;
                    minValue -= pane.Viewport.ActualWidth;
                }

                // 右方向に最大値はペインの幅の合計
                for (int i = me.PaneColumn + 1; i < spread.ColumnViewportCount; i++)
                {
                    maxValue += (spread.GetPane(me.PaneRow, i) as SpreadsheetPane).ActualWidth;
                }
            }
            else
            {
                // 上方向に最大値はペインの高さ
                for (int i = 0; i < me.PaneRow; i++)
                {
                    var pane = spread.GetPane(i, me.PaneColumn) as SpreadsheetPane;
                    minValue -= pane.Viewport.ActualHeight;
                }

                // 下方向に最大値はペインの高さの合計
                for (int i = me.PaneRow + 1; i < spread.RowViewportCount; i++)
                {
                    maxValue += (spread.GetPane(i, me.PaneColumn) as SpreadsheetPane).ActualHeight;
                }
            }
            for (int i = 0; i < _resizingLines.Count; i++)
            {
                var line = _resizingLines[i];
                var element = line.Element;
                element.Measure(spread.DesiredSize);
                var e = element.DesiredSize;
                if (_isColumnHeader)
                {
                    // Subtracting the line thickness puts the line's far edge on the boundary,
                    // e.g. size 64 gives X 63.
                    element.X = size - LINE_SIZE;
                }
                else
                {
                    element.Y = size - LINE_SIZE;
                }
                // The adorner must be rearranged for the new position to show.
                line.InvalidateArrange();
            }
        }

        /// <summary>
        /// Removes the guide lines, turns the rounded drag distance and the selection into a target
        /// index and reference list, then issues either an auto-fit or a size command. The same
        /// rules pick the target in both cases.
        /// </summary>
        protected override void FinishMouseProcessingCore(ConsumerInfo consumerInfo)
        {
            // アドーナを削除する
            var layer = AdornerLayer.GetAdornerLayer(_headerViewport);
            if (layer != null)
            {
                var adorners = _resizingLines;
                for (int i = 0; i < adorners.Count; i++)
                {
                    layer.Remove(adorners[i]);
                }
            }

            // Commandを作成して実行
            var viewport = _headerViewport;
            var spread = viewport.Spread;
            var worksheet = spread.ActiveSheet;
            var isColumnHeader = _isColumnHeader;
            // Fetched anew from the spread rather than from _layoutModel.
            var layoutModel = isColumnHeader
                    ? spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell)
                    : spread.LayoutData.GetRowLayoutModel(ViewportType.Cell);
            var autoFit = _autoFit;
            // Rounded to whole pixels away from zero, so 12.5 becomes 13 and -12.5 becomes -13.
            double distance = Math.Round(isColumnHeader ? consumerInfo.MouseMovedDistance.X : consumerInfo.MouseMovedDistance.Y, MidpointRounding.AwayFromZero); // 移動量

            // A click with no movement and no auto-fit changes nothing.
            if (distance == 0 && !autoFit) return;

            // Keeps the new edge within maxValue. With maxValue 500 and a starting size of 64, the
            // distance is capped at 436; there is no lower clamp here.
            distance = Math.Min(distance, maxValue + startOffset);

            // A drag backwards from the zero-size part is handled as an ordinary resize.
            bool zeroResizing = _zeroResizing && distance >= 0;

            int modelIndex;
            // リサイズ対象のインデックスを求める
            var index = ResizeIndex;
            if (index < 0)
            {
                // 左端移動の場合
                modelIndex = layoutModel.GetModelIndex(isColumnHeader ? viewport.Column : viewport.Row)
                    - (viewport.ShowHeaderResizerOnly ? 0 : 1); // headerResizerOnlyの際は差し引きたくない
                int nextModel;
                if (isColumnHeader)
                {
                    // 列を幅0でスキップしながら、modelIndexがViewportの最後の列かどうかを調べる
                    nextModel = worksheet.LayoutManager.NextDifferenceVisibleColumn(modelIndex);
                    // Takes one less than the index NextDifferenceVisibleColumn returns, or the
                    // last column when that is negative. A result of 7 gives 6, and -1 on a
                    // 100-column sheet gives 99.
                    modelIndex = (nextModel < 0 ? worksheet.ColumnCount : nextModel) - 1;
                }
                else
                {
                    nextModel = worksheet.LayoutManager.NextDifferenceVisibleRow(modelIndex);
                    modelIndex = (nextModel < 0 ? worksheet.RowCount : nextModel) - 1;
                }
                // マイナスはペインの先頭で変化する
                if (distance < 0)
                {
                    // If that index is not past the pane's first column or row, the drag shrinks
                    // the previous view index instead.
                    if (modelIndex <= (isColumnHeader ? worksheet.LayoutManager.GetPaneColumn(viewport.PaneColumn) : worksheet.LayoutManager.GetPaneRow(viewport.PaneRow)))
                    {
                        // 次のペインのリサイズになる
                        index = (isColumnHeader ? viewport.Column : viewport.Row) - 1;
                        modelIndex = layoutModel.GetModelIndex(index);
                    }
                }
            }
            else
            {
                // A negative model index falls back to the last column or row of the sheet. A
                // zero-size drag moves one past the header to the hidden one after it.
                modelIndex = layoutModel.GetModelIndex(index);
                // index番目がペインの最後の場合、負値になるため選択に注意
                if (modelIndex < 0)
                {
                    modelIndex = isColumnHeader ? worksheet.ColumnCount - 1 : worksheet.RowCount - 1;
                }
                else if (zeroResizing)
                {
                    modelIndex++;
                }
            }
            Reference[] selection = null;
            {
                // A selected new row counts as a single reference.
                var selectionCount = spread.IsNewRowSelected ? 1 : worksheet.View.SelectionCount;
                // Stays true only while every selected reference spans all rows (or all columns)
                // and contains modelIndex. It is tested only for auto-fit. For example, on 100
                // rows a selection of rows 0..99 and columns 2..5 keeps it true for modelIndex 3.
                bool same = true;
                if (selectionCount > 0)
                {
                    selection = new Reference[selectionCount];
                    for (int i = 0; i < selectionCount; i++)
                    {
                        selection[i] = spread.IsNewRowSelected ? spread._newRowSelection : worksheet.View.GetSelection(i);

                        if (same && autoFit)
                        {
                            var select = selection[i];
                            if (isColumnHeader)
                            {
                                if (select.Row != 0 || select.Row2 != worksheet.RowCount - 1 || select.Column > modelIndex || select.Column2 < modelIndex)
                                {
                                    same = false;
                                }
                            }
                            else
                            {
                                if (select.Column != 0 || select.Column2 != worksheet.ColumnCount - 1 || select.Row > modelIndex || select.Row2 < modelIndex)
                                {
                                    same = false;
                                }
                            }
                        }
                    }
                    if (autoFit && !same)
                    {
                        if (zeroResizing && index >= 0)
                        {
                            // 幅0のリサイズか
                            // 次の列を含めないとだめ
                            // 次ペインではだめ
                            modelIndex = index == layoutModel.Count - 1 ? (isColumnHeader ? worksheet.ColumnCount - 1 : worksheet.RowCount - 1) : (layoutModel.GetModelIndex(index + 1) - 1);
                        }
                    }
                }

                // With no usable selection, auto-fit targets just modelIndex across the whole
                // sheet.
                if (autoFit && (selectionCount == 0 || !same))
                {
                    if (isColumnHeader)
                    {
                        selection = new Reference[] { new Reference(0, modelIndex, worksheet.RowCount - 1, modelIndex) };
                    }
                    else
                    {
                        selection = new Reference[] { new Reference(modelIndex, 0, modelIndex, worksheet.ColumnCount - 1) };
                    }
                }
            }

            int paneIndex = isColumnHeader ? _headerViewport.PaneColumn : _headerViewport.PaneRow;
            int count = selection == null ? 0 : selection.Length;
            // True when there is no selection, when any reference fails to span the whole other
            // axis, or when none contains modelIndex. In those cases only the boundary's own item
            // changes.
            bool useDefaultSetting = count == 0;
            if (!useDefaultSetting)
            {
                bool containsIndex = false;
                for (int i = 0; i < count; i++)
                {
                    var newR = selection[i];
                    // 行全体の選択の場合、列幅操作で挙動を変えない
                    // 列全体の選択の場合、行高操作で挙動を変えない
                    if (isColumnHeader && newR.RowCount != worksheet.RowCount || !isColumnHeader && newR.ColumnCount != worksheet.ColumnCount)
                    {
                        useDefaultSetting = true;
                        break;
                    }
                    if (isColumnHeader ? (newR.Column <= modelIndex && modelIndex <= newR.Column2) : (newR.Row <= modelIndex && modelIndex <= newR.Row2))
                    {
                        containsIndex = true;
                    }
                }

                if (!useDefaultSetting && !containsIndex)
                {
                    useDefaultSetting = true;
                }
            }

            if (autoFit)
            {
                // With no references, no auto-fit command is issued.
                if ((selection is null || selection.Length == 0))
                {
                }
                else if (useDefaultSetting)
                {
                    // -1 on the other axis makes the reference cover the entire column or row.
                    var command = new RowColumnActionsCommand(
                        RowColumnActionsCommand.Actions.AutoFit, isColumnHeader, worksheet,
                        new Reference[] {
                            isColumnHeader
                                ? new Reference(-1, modelIndex, -1, modelIndex)
                                : new Reference(modelIndex, -1, modelIndex, -1) });
                    Execute(spread, command);
                }
                else
                {
                    // Rewrites each selected reference into whole-column (or whole-row) form. A
                    // negative start index becomes the full range of the sheet.
                    for (int i = 0; i < count; i++)
                    {
                        var newR = selection[i];
                        if (isColumnHeader)
                        {
                            var column = newR.Column;
                            // ページ選択の場合、全行を含む場合はあるが、そうでない場合は行ヘッダーを含んでいるのはおかしいので、ここではありえない
                            // -1になっている。
                            selection[i] = column >= 0
                                ? new Reference(-1, column, -1, newR.Column2)
                                : new Reference(-1, 0, -1, worksheet.ColumnCount - 1);
                        }
                        else
                        {
                            var row = newR.Row;
                            // ページ選択の場合、全列を含む場合はあるが、そうでない場合は列ヘッダーを含んでいるのはおかしいので、ここではありえない
                            // -1になっている。
                            selection[i] = row >= 0
                                ? new Reference(row, -1, newR.Row2, -1)
                                : new Reference(0, -1, worksheet.RowCount - 1, -1);
                        }
                    }

                    var command = new RowColumnActionsCommand(RowColumnActionsCommand.Actions.AutoFit, isColumnHeader, worksheet, selection);
                    Execute(spread, command);
                }
            }
            else
            {
                // Without a usable selection, a zero-size drag sizes the last hidden item before
                // the next view index.
                if (zeroResizing)
                {
                    // 幅0の部分からのドラッグなので複雑になる
                    if (useDefaultSetting)
                    {
                        if (index >= 0)
                        {
                            // 幅0の最終の行の右側(下側)から行高が指定されたものとする
                            modelIndex = index == layoutModel.Count - 1 ? (isColumnHeader ? worksheet.ColumnCount - 1 : worksheet.RowCount - 1) : (layoutModel.GetModelIndex(index + 1) - 1);
                        }
                    }
                }

                // A leading-edge resizer past the first pane resizes the last header of the
                // preceding view index. In the first pane, index stays negative.
                if (index < 0 && paneIndex > 0)
                {
                    index = isColumnHeader ? _headerViewport.Column - 1 : _headerViewport.Row - 1;
                }

                double newSize;
                // Current pixel size at the view index, or 0 when index is negative.
                double basePointSize = index < 0 ? 0 : layoutModel[index].Size;
                // ZoomScale is a percentage, so 150 becomes 1.5.
                double zoomScale = worksheet.View.ZoomScale / 100d;
                // A zero-size drag measures from nothing; any other drag adds to the current size.
                // Base 64 with distance -20 gives 44.
                newSize = zeroResizing ? distance : basePointSize + distance;
                if (newSize > 0)
                {
                    // A single reference at modelIndex on both axes; the command's orientation
                    // decides whether it means a column or a row.
                    Reference[] target = useDefaultSetting ? new Reference[] { new Reference(modelIndex, modelIndex, modelIndex, modelIndex) } : selection;

                    // Pixels are divided by the zoom and rounded, e.g. 44 at 1.5 gives 29.33,
                    // stored as 29.
                    double newLogicalSize = Math.Round(newSize / zoomScale, MidpointRounding.AwayFromZero); // 補正する
                    var changes = new List<Tuple<Reference[], int>>
                    {
                        new Tuple<Reference[], int>(target, (int)newLogicalSize)
                    };
                    var command = new RowColumnActionsCommand(isColumnHeader, worksheet, paneIndex, changes);
                    Execute(spread, command);
                }
                else if (useDefaultSetting)
                {
                    // その他の設定については、現在の表示のweightを維持する
                    // その他、単体設定からの単体設定
                    if (index < 0)
                    {
                    }
                    else
                    {
                        // Here the edge was dragged back past the start of the header, so
                        // -distance is positive. FindIndexBackward gives the view index to keep,
                        // starting at index.
                        int includeViewIndex = layoutModel.FindIndexBackward(index, -distance, true);

                        if (isColumnHeader)
                        {
                            if (viewport.PaneColumn == 0)
                            {
                                // 行または列の先頭ペインで最初の行(列)の場合、Standardに重みを加えられるので確認する
                                // ペインの最初のViewIndex
                                int paneStartViewIndex = layoutModel.GetViewIndex(worksheet.LayoutManager.GetPaneColumn(viewport.PaneColumn));
                                // A negative result is complemented, e.g. -3 becomes 2. In the
                                // first pane, the pane's first view index is then the lower bound.
                                if (paneStartViewIndex < 0) paneStartViewIndex = ~paneStartViewIndex;

                                includeViewIndex = Math.Max(includeViewIndex, paneStartViewIndex);
                            }
                        }
                        else
                        {
                            int rowPane = worksheet.LayoutManager.GetPaneRow(viewport.PaneRow);
                            if (viewport.PaneRow == 0)
                            {
                                // 行または列の先頭ペインで最初の行(列)の場合、Standardに重みを加えられるので確認する
                                // ペインの最初のViewIndex
                                int paneStartViewIndex = rowPane == worksheet.RowCount ? layoutModel.Count : layoutModel.GetViewIndex(rowPane);
                                if (paneStartViewIndex < 0) paneStartViewIndex = ~paneStartViewIndex;

                                includeViewIndex = Math.Max(includeViewIndex, paneStartViewIndex);
                            }
                        }

                        // The logical size left for includeViewIndex is GetDistance from it to
                        // index, plus newSize (zero or negative), divided by the zoom. For
                        // example, 50 - 20 at zoom 1 gives 30.
                        int scale = (int)Math.Round((layoutModel.GetDistance(includeViewIndex, index) + newSize) / zoomScale, MidpointRounding.AwayFromZero);
                        int includeModelIndex = layoutModel.GetModelIndex(includeViewIndex);
                        RowColumnActionsCommand command;
                        // Nothing is left, so every item from includeModelIndex through modelIndex
                        // is set to 0.
                        if (scale <= 0)
                        {
                            var changes = new List<Tuple<Reference[], int>>
                            {
                                new Tuple<Reference[], int>(new Reference[] { new Reference(includeModelIndex, includeModelIndex, modelIndex, modelIndex) }, 0)
                            };
                            command = new RowColumnActionsCommand(isColumnHeader, worksheet, paneIndex, changes);
                        }
                        else
                        {
                            // The items after includeModelIndex are set to 0, and
                            // includeModelIndex takes the remaining size.
                            var changes = new List<Tuple<Reference[], int>>
                            {
                                new Tuple<Reference[], int>(new Reference[] { new Reference(includeModelIndex + 1, includeModelIndex + 1, modelIndex, modelIndex) }, 0),
                                new Tuple<Reference[], int>(new Reference[] { new Reference(includeModelIndex,includeModelIndex,includeModelIndex,includeModelIndex) }, scale)
                            };
                            command = new RowColumnActionsCommand(isColumnHeader, worksheet, paneIndex, changes);
                        }
                        Execute(spread, command);
                    }
                }
                else
                {
                    // The new size is applied to every selected reference.
                    Reference[] target = selection;
                    double newLogicalSize = Math.Round(newSize / zoomScale, MidpointRounding.AwayFromZero); // 補正する

                    var changes = new List<Tuple<Reference[], int>>
                    {
                        new Tuple<Reference[], int>(target, (int)newLogicalSize)
                    };
                    var command = new RowColumnActionsCommand(isColumnHeader, worksheet, paneIndex, changes);
                    Execute(spread, command);
                }
            }
            // Puts startOffset back to its initial value for the next drag.
            startOffset = int.MinValue;
        }

        /// <summary>
        /// Runs a size or auto-fit change; one a protected sheet refuses shows its reason, as a
        /// refused edit does.
        /// </summary>
        private static void Execute(BelnoRex spread, RowColumnActionsCommand command)
        {
            CommandResult result = spread.WorkbookInternal.WorkbookSet.CommandManager.Execute(command, null, true);
            if (!result.Success && result.CustomData != null)
            {
                BuiltInCommands.ShowRefusal(result.CustomData.ToString());
            }
        }

        /// <summary>
        /// Clamps each line to minValue..maxValue and places it one line thickness before that
        /// point. With startOffset -64 and a 30-pixel move, X becomes 93.
        /// </summary>
        protected override void ProcessingMouseCore(ConsumerInfo consumerInfo)
        {
            // adornerの位置を更新する
            var adorners = _resizingLines;
            if (adorners != null)
            {

                for (int i = 0; i < adorners.Count; i++)
                {
                    var adorner = adorners[i];
                    var size = adorner.DesiredSize;
                    if (_isColumnHeader)
                    {
                        double x = Math.Max(minValue, consumerInfo.MouseMovedDistance.X - startOffset);
                        x = Math.Min(x, maxValue);
                        adorner.Element.X = x - LINE_SIZE;
                    }
                    else
                    {
                        double y = Math.Max(minValue, consumerInfo.MouseMovedDistance.Y - startOffset);
                        y = Math.Min(y, maxValue);
                        adorner.Element.Y = y - LINE_SIZE;
                    }
                    adorner.InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Marks non-left presses as handled so they do nothing during the resize; left presses
        /// pass through.
        /// </summary>
        internal override void ProcessMouseDown(MouseButtonEventArgs e)
        {
            // 左クリック以外はイベントハンドルする→何も起こらない
            if (e.ChangedButton != MouseButton.Left)
            {
                e.Handled = true;
            }
        }

        internal sealed override bool ShouldDeselectDrawingObjects()
        {
            return false;
        }
    }
}
