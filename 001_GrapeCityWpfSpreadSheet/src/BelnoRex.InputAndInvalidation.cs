/*
 * Handles the spreadsheet control's bottom-bar splitter, focus, mouse-wheel, keyboard and text
 * input, and turns model changes into repaint requests for its panes and layers. A splitter drag
 * moves width between the sheet-tab column and the horizontal scroll-bar column, using start
 * widths kept in the splitter's Tag from drag start to drag end, and stores the split as the
 * workbook's SheetTabRatio. Wheel and key handlers route input to zooming, row or pixel scrolling,
 * undo and redo, cell-type key commands, the command manager or selected drawing objects. The
 * _painting flag stops nested invalidation while panes repaint, and _remainingMouseWheelDelta
 * carries partial wheel notches from one event to the next.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.UI;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Represents the Spreadsheet (SPREAD) control in GrapeCity.Wpf.SpreadSheet applications.
    /// </summary>
    public partial class BelnoRex : Control, GenericAdorner<ResizingLine>.IAdornerLayout, IBackgroundHoverManager
    {
        #region internal member


        /// <summary>
        /// Saves the start widths of grid column 0 (sheet tabs), column 2 (horizontal scroll bar)
        /// and the whole bottom grid in the splitter's Tag, where DragDelta reads them for the rest
        /// of the drag.
        /// </summary>
        void TabStripGridSplitter_DragStarted(object sender, DragStartedEventArgs e)
        {
            _tabStripGridSplitter.Tag =
                new System.Tuple<double, double, double>(
                    _bottomGrid.ColumnDefinitions[0].ActualWidth,
                    _bottomGrid.ColumnDefinitions[2].ActualWidth,
                    _bottomGrid.ActualWidth);
        }

        /// <summary>
        /// Drops the start widths so the next drag begins from the widths it finds then.
        /// </summary>
        void TabStripGridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            _tabStripGridSplitter.Tag = null;
        }

        /// <summary>
        /// Moves HorizontalChange pixels from the scroll-bar column to the tab column (or back),
        /// keeps both widths at zero or more and within the grid width recorded at drag start, then
        /// recomputes the ratio and resizes each horizontal scroll bar.
        /// </summary>
        void TabStripGridSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Workbook workbook = WorkbookInternal;

            if (ControlsCreated && workbook.ShowHorizontalScroll)
            {
                // Relies on DragStarted having stored the tuple in Tag; the code reads its Item1
                // and Item3 without a null check.
                var initial = _tabStripGridSplitter.Tag as System.Tuple<double, double, double>;
                double sheetTabWidth = _bottomGrid.ColumnDefinitions[0].ActualWidth;

                // The widths are only rewritten when the current tab width minus the change
                // differs from the tab width at drag start; the ratio and scroll bars are updated
                // either way.
                if (sheetTabWidth - e.HorizontalChange != initial.Item1)
                {
                    sheetTabWidth = sheetTabWidth + e.HorizontalChange;

                    double scrollBarWidth = _bottomGrid.ColumnDefinitions[2].ActualWidth - e.HorizontalChange;
                    // A negative remainder on one side is subtracted from the other side's width,
                    // and that side drops to zero. Example: tab 300, bar 100, change +150 gives
                    // tab 450 and bar -50, which becomes tab 500 and bar 0.
                    if (scrollBarWidth < 0)
                    {
                        sheetTabWidth -= scrollBarWidth;
                        scrollBarWidth = 0;
                    }
                    else if (sheetTabWidth < 0)
                    {
                        scrollBarWidth -= sheetTabWidth;
                        sheetTabWidth = 0;
                    }

                    double containerNormallSize = initial.Item3;
                    double fixedWidth = _bottomGrid.ColumnDefinitions[1].ActualWidth;
                    // Caps the three columns at the grid width from drag start. Example: width 600
                    // and fixed column 20 with bar 0 give a tab of 580. With a nonzero bar, the
                    // tab goes to 0 and the bar gets 580.
                    if (sheetTabWidth + fixedWidth + scrollBarWidth > containerNormallSize)
                    {
                        if (scrollBarWidth == 0)
                        {
                            sheetTabWidth = containerNormallSize - fixedWidth;
                        }
                        else
                        {
                            sheetTabWidth = 0;
                            scrollBarWidth = containerNormallSize - fixedWidth;
                        }
                    }

                    _bottomGrid.ColumnDefinitions[0].Width = new GridLength(sheetTabWidth);
                    _bottomGrid.ColumnDefinitions[2].Width = new GridLength(scrollBarWidth);
                }

                // Horizontal scroll bars sit under the bottom row of panes, so only that pane
                // row's viewports supply the widths the bars are synchronized to. Panes with no
                // bar are skipped.
                UpdateSheetTabRatio();
                Worksheet worksheet = workbook.ActiveSheet;
                int vRow = worksheet.LayoutManager.GetVerticalPaneCount() - 1;
                int hPaneCount = worksheet.LayoutManager.GetHorizontalPaneCount();
                for (int hIndex = 0; hIndex < hPaneCount; hIndex++)
                {
                    SpreadScrollBar scrollBar = _horizontalScrollBars?[hIndex];
                    if (scrollBar != null)
                    {
                        SpreadsheetPane spane = (SpreadsheetPane)GetPane(vRow, hIndex);
                        if (spane != null)
                        {
                            SynchronizeScrollBar(hIndex, spane.Viewport.ActualWidth, true);
                        }
                    }
                }
            }
            else
            {
                // With no horizontal scroll bar shown, only the stored ratio is refreshed from the
                // current column widths.
                UpdateSheetTabRatio();
            }
        }

        /// <summary>
        /// Ratio of tab width to tab plus scroll-bar width, taken from the pixel GridLength values
        /// set during the drag. Example: 300 and 100 give 0.75.
        /// </summary>
        private  void UpdateSheetTabRatio()
        {
            Workbook workbook = WorkbookInternal;
            var sheetTabWidth = _bottomGrid.ColumnDefinitions[0].Width;
            var scrollBarWidth = _bottomGrid.ColumnDefinitions[2].Width;
            workbook.SheetTabRatio = sheetTabWidth.Value / (sheetTabWidth.Value + scrollBarWidth.Value);
        }

        #endregion

        #region protected member

        /// <summary>
        /// Occurs when the object receives keyboard focus. 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Before this control takes focus, any other control bound to a workbook in the same
            // workbook set that is editing a cell has its edit stopped. A cancelled stop marks the
            // event handled, but base handling still runs.
            WorkbookSet workbookSet = WorkbookInternal.WorkbookSet;
            foreach (GrapeCity.Spreadsheet.Workbook workbook in workbookSet.Workbooks)
            {
                var wpfWorkbook = workbook as Wpf.SpreadSheet.UI.WpfWorkbook;
                if (wpfWorkbook != null)
                {
                    var spread = wpfWorkbook.Spread;
                    if (spread != this && spread != null)
                    {
                        if (spread.IsEditing)
                        {
                            if (spread.StopCellEditing(false, false, false, false, false, false, true)
                                == StopEditingResult.Cancel)
                            {
                                e.Handled = true;
                            }

                            // The sheet that was being edited becomes active again in that other
                            // control if it is no longer its active sheet.
                            var sheet = spread.WorkingWorksheet;
                            if (sheet != null && sheet != spread.ActiveSheet)
                            {
                                sheet.Activate();
                            }
                        }
                    }
                }
            }
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Occurs when the keyboard is focused on this control. 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Runs at ContextIdle, after the focus change has settled. It refreshes the active
            // pane's state, then moves keyboard focus into the cell editor unless the formula bar
            // holds focus, the editor already has it, or the editor's drop-down is open.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var pane = GetActivePane() as SpreadsheetPane;
                if (pane != null)
                {
                    pane.UpdateActivePaneState();
                }

                //focus EditingControl
                var editingControl = EditingControl;
                if (editingControl != null)
                {
                    var formulaBar = FormulaBar;
                    if (null == formulaBar || !formulaBar.IsKeyboardFocusWithin)
                    {
                        if (!editingControl.IsKeyboardFocusWithin)
                        {
                            var iallow = editingControl as IAllowDropDownElement;
                            if (null == iallow || !iallow.IsDropDownOpened)
                            {
                                editingControl.Focus();
                            }
                        }
                    }
                }

                // Tooltips are shown again when focus returns, except a chart-element tooltip.
                if (_tooltipType != TooltipType.ChartElement)
                {
                    ReShowTooltip();
                }
            }), DispatcherPriority.ContextIdle, null);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // Tooltips stay open when focus moves to an element inside the formula bar, which is
            // checked through the visual tree. They close on any other move out of the control.
            if (!IsKeyboardFocusWithin)
            {
                if (FormulaBar != null)
                {
                    var target = e.NewFocus as Visual;
                    if (target != null && TreeHelper.IsBelongTo(FormulaBar, target))
                    {
                        return;
                    }
                }
                HideToolTip();
            }
        }

        /// <summary>
        /// After initialization from markup, the sheet collection is rebuilt, except in the
        /// designer.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();

            if (!DesignerProperties.GetIsInDesignMode(this))
                Sheets.RefreshCollection();
        }
        #endregion

        #region internal member
        /// <summary>
        /// Closes the control-level tooltip and, when a data validation template is set, the active
        /// pane's tooltip. ReShowTooltip below mirrors this to open both again.
        /// </summary>
        internal void HideToolTip()
        {
            if (_tooltip != null && _tooltip.IsOpen)
            {
                _tooltip.IsOpen = false;
            }

            if (ControlsCreated)
            {
                Worksheet sheet = ActiveSheet;
                if (sheet != null)
                {
                    if(DataValidationTemplate != null)
                    {
                        int row, column;
                        GetActivePane(sheet, out row, out column);
                        GetPane(row, column).HideToolTip();
                    }
                }
            }
        }

        internal void ReShowTooltip()
        {
            if (_tooltip != null && !_tooltip.IsOpen)
            {
                _tooltip.IsOpen = true;
            }

            if (ControlsCreated)
            {
                Worksheet sheet = ActiveSheet;
                if (sheet != null)
                {
                    if (DataValidationTemplate != null)
                    {
                        int row, column;
                        GetActivePane(sheet, out row, out column);
                        GetPane(row, column).ReShowTooltip();
                    }
                }
            }
        }

        /// <summary>
        /// The MouseWheel event occurs when the mouse wheel is rotated.
        /// </summary>
        /// <param name="e">Arguments of the event.</param>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            Worksheet sheet = ActiveSheet;
            // Nothing happens when no sheet is active, the event is already handled, or the active
            // pane reports an action that must not be cancelled. Base handling is skipped too.
            if (sheet == null || e.Handled || IsPreventCancellingAction())
            {
                return;
            }

            // Wheel deltas add up until they reach one notch (120), so small deltas of 40 take
            // three events to act. Below a notch, the sum is stored and nothing scrolls.
            int tmpTotalMouseDelta = _remainingMouseWheelDelta + e.Delta;
            int total = Math.Abs(tmpTotalMouseDelta);

            if (total >= 120)
            {
                // Ctrl with AllowUserZoom zooms instead of scrolling. Zoom is not applied while
                // another action is processing.
                bool zoom = _allowUserZoom && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

                if (zoom)
                {
                    if (!IsProcessing)
                    {
                        // Zoom moves in 15% steps around 100, one step per event. Example: at 130,
                        // actual is 2, which sits within 1/30 of a step of the grid, so a wheel-up
                        // gives 3 and zoom 145. At 137 (actual 2.47) wheel-up snaps to ceiling 3
                        // (145) and wheel-down to floor 2 (130).
                        double actual = (sheet.View.ZoomScale - 100) / 15d;
                        double floor = tmpTotalMouseDelta < 0 ? Math.Floor(actual) : Math.Ceiling(actual);
                        if (Math.Abs(floor - actual) <= 0.03333333333333333)
                        {
                            if (tmpTotalMouseDelta >= 0)
                            {
                                actual++;
                            }
                            else
                            {
                                actual--;
                            }
                        }
                        else
                        {
                            actual = floor;
                        }

                        // Result is clamped to 10..400. For example, actual -7 gives -5, which
                        // becomes 10.
                        int zoomValue = 100 + (int)(actual * 15);
                        if (zoomValue < 10)
                        {
                            zoomValue = 10;
                        }
                        else if (400 < zoomValue)
                        {
                            zoomValue = 400;
                        }

                        // The zoom goes through the workbook set's command manager, like other
                        // sheet changes, not by setting ZoomScale directly.
                        var comand = new GrapeCity.Spreadsheet.Commands.ZoomScaleCommand(sheet, zoomValue);
                        sheet.WorkbookSet.CommandManager.Execute(comand, null, true);
                    }
                }
                else
                {
                    // Finds the active vertical pane. With frozen panes and a split row, the wheel
                    // always scrolls pane 1, the rows below the frozen ones.
                    var layoutManager = sheet.LayoutManager;
                    int vPane, hPane;
                    layoutManager.GetActivePane(out vPane, out hPane);
                    if (sheet.View.FreezePanes)
                    {
                        if (sheet.View.SplitRow > 0)
                        {
                            vPane = 1;
                        }
                    }

                    // Converts the pane's top model row into a view index. A negative result from
                    // GetViewIndex is the complement of the nearest view index, so a hidden top
                    // row maps to the next visible one with a zero pixel offset.
                    var rlm = LayoutData.GetRowLayoutModel(ViewportType.Cell);
                    int paneRow = layoutManager.GetPaneRow(vPane);
                    int rowViewIndex;
                    int rowOffset = layoutManager.GetScaledPaneOffsetY(vPane);
                    // Pane row -1 maps to ~-1, which is 0. Pane row RowCount maps to the end of
                    // the layout.
                    if (paneRow == -1 || paneRow == sheet.RowCount)
                    {
                        if (paneRow == -1)
                        {
                            rowViewIndex = -1;
                        }
                        else
                        {
                            rowViewIndex = rlm.Count;
                        }
                    }
                    else
                    {
                        rowViewIndex = rlm.GetViewIndex(paneRow);
                    }

                    if (rowViewIndex < 0)
                    {
                        rowViewIndex = ~rowViewIndex;
                        rowOffset = 0;
                    }
                    else
                    {
                        // The pixel offset into the top row cannot exceed that row's size.
                        rowOffset = Math.Min(rowOffset, (int)rlm.GetSize(rowViewIndex));
                    }

                    // Row mode: each notch scrolls 3 rows, down for a negative delta. Integer
                    // division and % keep the sign. Example: a total of -240 moves 6 rows down
                    // with nothing left over, and a total of 200 moves 3 rows up and keeps 80.
                    if (VerticalScrollMode != VerticalScrollMode.Pixel)
                    {
                        int newIndex = -tmpTotalMouseDelta / 120;
                        _remainingMouseWheelDelta = tmpTotalMouseDelta % 120;

                        newIndex *= 3;
                        newIndex += rowViewIndex;
                        // Scrolling above the top stops at row 0, or at -1 when bound data shows
                        // its new row at the top. Scrolling past the end stops at the last row, or
                        // at Count for a new row at the bottom.
                        if (newIndex < 0)
                        {
                            if (sheet.IsBindingData() && sheet.DataManager.DataAllowAddNew
                                && sheet.DataManager.NewRowPosition == NewRowPosition.Top)
                            {
                                newIndex = -1;
                            }
                            else
                            {
                                newIndex = 0;
                            }
                        }
                        else
                        {
                            int rowCount = rlm.Count;
                            if (newIndex >= rowCount)
                            {
                                if (sheet.IsBindingData() && sheet.DataManager.DataAllowAddNew
                                    && sheet.DataManager.NewRowPosition == NewRowPosition.Bottom)
                                {
                                    newIndex = rowCount;
                                }
                                else
                                {
                                    newIndex = rowCount - 1;
                                }
                            }
                        }

                        // The lower frozen pane cannot scroll up into the frozen rows, so any
                        // target above the split row snaps to the split row's view index.
                        if (vPane > 0 && sheet.View.FreezePanes)
                        {
                            int row = rlm.GetModelIndex(newIndex);
                            int splitRow = sheet.View.SplitRow;
                            if (row < splitRow)
                            {
                                newIndex = rlm.GetViewIndex(splitRow);
                                if (newIndex < 0)
                                {
                                    newIndex = ~newIndex;
                                }
                            }
                        }

                        // Scrolls only when the top row changes. A target of -1 is not passed to
                        // Scroll.
                        if (newIndex >= 0 && newIndex != rowViewIndex)
                        {
                            Scroll(vPane, newIndex, false);
                        }
                    }
                    else
                    {
                        // Pixel mode: min is the height of the frozen rows, so the lower pane
                        // stops there.
                        double min = 0;
                        if (vPane > 0 && sheet.View.FreezePanes)
                        {
                            int fixedViewIndex = rlm.GetViewIndex(sheet.View.SplitRow);
                            if (fixedViewIndex < 0)
                            {
                                fixedViewIndex = ~fixedViewIndex;
                            }
                            min = rlm.GetDistance(0, fixedViewIndex);
                        }

                        // One move per event, its sign taken from this event's delta alone: wheel
                        // lines × small change × zoom. Example: 3 × 20 × 1.0 gives 60 pixels.
                        double move = Math.Round((e.Delta >= 0 ? -1 : 1) * SystemParameters.WheelScrollLines * VerticalScrollBarSmallChange * LayoutData.Zoom);
                        double pos = rowOffset;
                        if (rowViewIndex > 0)
                        {
                            pos += rlm.GetDistance(0, rowViewIndex);
                        }
                        double newPos = move + pos;

                        // The bottom limit is applied here only when bound data allows adding
                        // rows. It ends one pixel past the last row for a bottom new row, or one
                        // new-row height past the last row's start otherwise. An empty layout pins
                        // the position to min.
                        bool maxCell = sheet.IsBindingData() && sheet.DataManager.DataAllowAddNew;
                        if (rlm.Count > 0)
                        {
                            if (maxCell)
                            {
                                if (sheet.DataManager.NewRowPosition == NewRowPosition.Bottom)
                                {
                                    newPos = Math.Min(newPos, rlm.GetEndPostion(rlm.Count - 1) + 1);
                                }
                                else
                                {
                                    newPos = Math.Min(newPos, rlm.GetStartPostion(rlm.Count - 1) + GetNewRowHeight(ActiveSheet));
                                }
                            }
                        }
                        else
                        {
                            newPos = min;
                        }

                        newPos = Math.Max(newPos, min);
                        // ScrollPixel is called only when the position actually changes.
                        if (pos != newPos)
                        {
                            ScrollPixel(vPane, newPos, tmpTotalMouseDelta > 0, false, true);
                        }
                    }
                }
            }
            else
            {
                _remainingMouseWheelDelta = tmpTotalMouseDelta;
            }

            // Reached after every wheel event that passed the first guard, including those below a
            // full notch.
            base.OnMouseWheel(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Keys are ignored while a drop-down is open, and also with no active sheet or while a
            // sheet tab is being renamed.
            if (ControlsCreated && !e.Handled && !IsDropDownOpened)
            {
                Worksheet activeSheet = ActiveSheet;

                if (activeSheet == null)
                {
                    return;
                }
                // タブストリップのシート名編集中の場合には,機能無効にする ($21967)
                if (_tabStrip != null && _tabStrip.IsEditing)
                    return;

                bool containsSelectedDrawingObjects = false;
                containsSelectedDrawingObjects = activeSheet.Drawing.ContainsSelectedDrawingObjects;

                int paneRow;
                int paneColumn;
                // The active pane is recorded before undo or redo so that a pane change caused by
                // the command can trigger a data-validation refresh afterwards.
                activeSheet.LayoutManager.GetActivePane(out paneRow, out paneColumn);
                Key key = e.Key;
                // IME-processed keys take the else branch below, and all other keys follow this
                // path.
                if (key != Key.ImeProcessed)
                {
                    SpreadsheetPane activePane = GetActivePane() as SpreadsheetPane;
                    bool isShapeProcessing = false;
                    isShapeProcessing = activePane.Viewport.ShapesLayer.IsProcessing;
                    // Ctrl+Y and Ctrl+Z reach the command manager only when no cell or shape
                    // action is in progress. Otherwise they go on to the processing-action switch.
                    if (!IsProcessing && !isShapeProcessing)
                    {
                        switch (key)
                        {
                            case Key.Y:
                                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                                {
                                    // Ctrl+Y is marked handled whether or not a redo was
                                    // available, so it never reaches command translation.
                                    var result = WorkbookInternal.WorkbookSet.CommandManager.Redo();
                                    // A command redone changes the workbook again.
                                    if (result.Success)
                                        OnWorkbookChanged();
                                    int paneRow2;
                                    int paneColumn2;
                                    activeSheet.LayoutManager.GetActivePane(out paneRow2, out paneColumn2);

                                    // Undo or redo can move the active pane. Data-validation
                                    // layers are then rebuilt for the new pane.
                                    if (paneRow != paneRow2 || paneColumn != paneColumn2)
                                    {
                                        RefreshDataValidationLayer(false);
                                    }
                                    e.Handled = true; // #misc#SPREADCONTROLS#11579, #10356, #12995 #13451
                                    return;
                                }
                                // Y or Z without Ctrl falls through to the normal key handling
                                // below.
                                break;
                            case Key.Z:
                                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                                {
                                    // Mirrors the redo case: a successful undo raises the
                                    // workbook-changed notification, and the key is always
                                    // consumed.
                                    var commandManager = WorkbookInternal.WorkbookSet.CommandManager;
                                    var result = commandManager.Undo();
                                    if (result.Success)
                                        OnWorkbookChanged();

                                    int paneRow2;
                                    int paneColumn2;
                                    activeSheet.LayoutManager.GetActivePane(out paneRow2, out paneColumn2);

                                    if (paneRow != paneRow2 || paneColumn != paneColumn2)
                                    {
                                        RefreshDataValidationLayer(false);
                                    }
                                    e.Handled = true; // #misc#SPREADCONTROLS#11579, #10356, #12995 #13451
                                    return;
                                }
                                break;
                        }
                    }

                    // Any key but an arrow (or a modifier held for one) keeps the reference the
                    // arrows picked, so typing goes on after it.
                    var appending = _formulaSelectionFeature.FormulaEditorConnector._appendingParamInfo;
                    // Runs before the processing-action switch, so a pending reference is
                    // confirmed even when a later step consumes the key.
                    if (IsEditing && appending.RowMain >= 0 && !IsReferencePickingKey(key))
                    {
                        _formulaSelectionFeature.FormulaEditorConnector.ConfirmAppendingParam();
                    }

                    // Key routing depends on the current mouse-driven action. A cell-range drag
                    // swallows every key, and a table resize listens only for Escape.
                    switch (ProcessingAction)
                    {
                        case ProcessingAction.ModifyTable:
                            if (e.Key == Key.Escape)
                            {
                                if (ResizingTable != null)
                                {
                                    #region Focus fixing

                                    // Escape cancels the pane's processing consumer before the
                                    // resize state is cleared. If no spreadsheet pane is active,
                                    // the state is left as it is.
                                    SpreadsheetPane pane = GetActivePane() as SpreadsheetPane;
                                    if (pane == null) break;

                                    pane.CancelProcessingConsumer();

                                    #endregion

                                    ResetTableResizeState();
                                    e.Handled = true;
                                }
                            }
                            break;
                        case ProcessingAction.DragCellRange:

                            e.Handled = true;

                            break;
                        default:
                            if (!containsSelectedDrawingObjects)
                            {
                                int row, column;

                                // With the new data row selected, the cell type comes from row -1
                                // at the anchor column. Otherwise it comes from the active cell.
                                if (IsNewRowSelected)
                                {
                                    row = -1;
                                    column = _newRowAnchorColumn;
                                }
                                else
                                {
                                    activeSheet.View.GetActiveCell(out row, out column);
                                }
                                NumberFormat numberFormat = activeSheet.GetNumberFormat(row, column);
                                CellTypeBase cellType = numberFormat.CellType as CellTypeBase;

                                if (cellType != null)
                                {
                                    // The cell type gets first claim on the key. A command that
                                    // exists but cannot execute ends the handling here, so
                                    // TranslateInput never sees the key.
                                    var cellTypeCommand = cellType.ProcessReversedKey(e, EditingControl);
                                    if (cellTypeCommand != null && cellTypeCommand != ApplicationCommands.NotACommand)
                                    {
                                        CellTypeCommandParameter parameter = new CellTypeCommandParameter(activeSheet, row, column);
                                        if (cellTypeCommand.CanExecute(parameter))
                                        {
                                            cellTypeCommand.Execute(parameter);
                                            e.Handled = true;
                                            return;
                                        }
                                        break;
                                    }
                                }
                            }

                            // Key gestures are mapped to control commands. The last argument is
                            // false while drawing objects are selected, and unconsumed keys then
                            // go to the pane's drawing handling.
                            if (_spreadCommandManager.TranslateInput(this, e, !containsSelectedDrawingObjects))
                            {
                                e.Handled = true;
                                return;
                            }

                            if (containsSelectedDrawingObjects)
                            {
                                GetActivePane().ProcessPreviewKeyDown(e);
                            }
                            break;
                    }

                    // Pressing or releasing Ctrl re-queries the cursor at once, so a cursor that
                    // depends on Ctrl updates without waiting for the mouse to move.
                    if (key == Key.LeftCtrl || key == Key.RightCtrl)
                    {
                        Mouse.UpdateCursor();
                    }
                }
                else
                {
                    // For an IME key, selected drawing objects take the key first.
                    if (containsSelectedDrawingObjects)
                    {
                        GetActivePane().ProcessPreviewKeyDown(e);
                        return;
                    }

                    // Outside editing, an IME key starts cell editing only when the key it stands
                    // for is a character key.
                    if (!IsEditing && e.Key == Key.ImeProcessed)
                    {
                        if (!CanTriggerIme(e.ImeProcessedKey))
                            return;
                        BuiltInCommands.EditActiveCell.Execute(e, this);
                    }
                }
            }
        }

        /// <summary>
        /// The keys that pick a reference into a formula (the arrows, with Ctrl to jump) and the
        /// modifiers pressed before them.
        /// </summary>
        private static bool IsReferencePickingKey(Key key)
        {
            // WPF reports Key.System for keys pressed with Alt, so an Alt combination also keeps a
            // pending reference open.
            switch (key)
            {
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LeftAlt:
                case Key.RightAlt:
                case Key.System:
                    return true;
                default:
                    return false;
            }
        }

        private bool CanTriggerIme(Key key)
        {
            // The Key enum range from D0 to Divide spans the digit row, letters and the numeric
            // keypad keys, along with the few keys the enum places between them. Oem1 to Oem102
            // covers the punctuation keys.
            return key >= Key.D0 && key <= Key.Divide
                || (key >= Key.Oem1 && key <= Key.Oem102 || key == Key.ImeProcessed);
        }

        /// <summary>
        /// Clears the resized range and table and sets no processing action before the table layers
        /// are redrawn, so they draw without the resize handles.
        /// </summary>
        internal void ResetTableResizeState()
        {
            TableResizingRange = Reference.Empty;
            ResizingTable = null;
            ProcessingAction = ProcessingAction.None;
            UpdateStructureStatus(true, true);
            InvalidateTableResizer();
        }

        /// <summary>
        /// Mirrors OnPreviewKeyDown for key release: selected drawing objects get the key, and a
        /// Ctrl release refreshes the cursor.
        /// </summary>
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
            if (ActiveSheet != null && !e.Handled)
            {
                var key = e.Key;
                bool containsSelectedDrawingObjects = ActiveSheet.Drawing.ContainsSelectedDrawingObjects;
                if (containsSelectedDrawingObjects)
                {
                    GetActivePane().ProcessPreviewKeyUp(e);
                }

                if (key == Key.LeftCtrl || key == Key.RightCtrl)
                {
                    Mouse.UpdateCursor();
                }
            }
        }

        /// <summary>
        /// Occurs when the object receives input text.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Typed text starts editing the active cell, except during a sheet-tab rename or shape
            // text editing. Empty text is ignored.
            if (ControlsCreated && !e.Handled && !string.IsNullOrEmpty(e.Text))
            {
                if (_tabStrip != null
                        && _tabStrip.IsEditing)
                    return;
                var pane = GetActivePane() as SpreadsheetPane;
                if (pane != null && pane.Viewport.ShapesLayer.IsShapeTextEditing)
                {
                    return;
                }
                if (BuiltInCommands.EditActiveCell.CanExecute(e, this))
                {
                    BuiltInCommands.EditActiveCell.Execute(e, this);
                }
            }
        }

 

        /// <summary>
        /// Must run while ActiveSheet is still the sheet being left. It moves the new-row selection
        /// into that sheet's UI data and clears the control's copy, so the next sheet starts with
        /// no new row selected.
        /// </summary>
        internal void BeforeActiveSheetChange()
        {
            if (_isNewRowSelected)
            {
                WorksheetUIData data = WorksheetUIData.Get(this, ActiveSheet, true);
                data.IsNewRowSelected = _isNewRowSelected;
                data.NewRowAnchorColumn = _newRowAnchorColumn;
                data.NewRowData = _newRowData;
                data.NewRowSelection = _newRowSelection;
                _isNewRowSelected = false;
                _newRowData = null;
            }
            else
            {
                // With no new row selected, only existing UI data is touched. This Get call can
                // return null, hence the check.
                WorksheetUIData data = WorksheetUIData.Get(this, ActiveSheet, false);
                if (data != null)
                {
                    data.IsNewRowSelected = false;
                }
            }
        }

        /// <summary>
        /// Must run once the new sheet is active. It restores that sheet's saved new-row state into
        /// the control and drops the sheet's copy of the row data, so the control alone holds it.
        /// </summary>
        internal void AfterActiveSheetChange()
        {
            WorksheetUIData data = WorksheetUIData.Get(this, ActiveSheet, true);
            if (data.IsNewRowSelected)
            {
                _newRowAnchorColumn = data.NewRowAnchorColumn;
                _newRowData = data.NewRowData;
                _newRowSelection = data.NewRowSelection;
                data.NewRowData = null;
                IsNewRowSelected = true;
            }
            else
            {
                IsNewRowSelected = false;
            }
            // Redraws everything while keeping the editing control.
            Invalidate(true, false);
            // The sheet's active cell is entered, so the host follows the sheet (its contextual
            // tabs too: a chart selected on the sheet left is not selected here).
            int row, column;
            ActiveSheet.View.GetActiveCell(out row, out column);
            OnEnterCell(row, column);
        }

        /// <summary>
        /// Repaints a block of cells on every pane of the active sheet. Model indexes are first
        /// mapped to view indexes. A dimension with no visible part becomes -1, and when both are
        /// -1 the whole control is invalidated instead.
        /// </summary>
        internal void Invalidate(Worksheet worksheet, int row, int column, int row2, int column2, bool isModelIndexes, ActionCategory category)
        {
            if (!_painting && ControlsCreated && worksheet == ActiveSheet)
            {
                var rlm = LayoutData.GetRowLayoutModel(ViewportType.Cell);
                var clm = LayoutData.GetColumnLayoutModel(ViewportType.Cell);
                if (isModelIndexes)
                {
                    if (!rlm.GetViewIndexes(ref row, ref row2))
                    {
                        row = row2 = -1;
                    }
                    if (!clm.GetViewIndexes(ref column, ref column2))
                    {
                        column = column2 = -1;
                        if (row == -1)
                        {
                            Invalidate();
                            return;
                        }
                    }
                }
                else
                {
                    // Passing view indexes skips the mapping. Here only a negative start marks a
                    // dimension as -1.
                    if (row < 0)
                    {
                        row = row2 = -1;
                    }
                    if (column < 0)
                    {
                        column = column2 = -1;
                        if (row == -1)
                        {
                            Invalidate();
                            return;
                        }
                    }
                }
                // _painting is set while panes repaint, so any invalidation they trigger is
                // ignored until the loop ends.
                _painting = true;
                int vPaneCount = worksheet.LayoutManager.GetVerticalPaneCount();
                int hPaneCount = worksheet.LayoutManager.GetHorizontalPaneCount();
                for (int vPane = 0; vPane < vPaneCount; vPane++)
                {
                    for (int hPane = 0; hPane < hPaneCount; hPane++)
                    {
                        ((SpreadsheetPane)GetPane(vPane, hPane)).Invalidate(row, column, row2, column2, category);
                    }
                }
                _painting = false;
            }
        }

        /// <summary>
        /// Rebuilds the pending new-row cell data at the sheet's current column count. Each entered
        /// cell keeps its value and formula, with its other cell data created fresh for that
        /// column.
        /// </summary>
        internal void RefreshNewDataRow()
        {
            Worksheet worksheet = ActiveSheet;
            if (_newRowData != null && _newRowData.DataLength != 0)
            {
                RowData data = _newRowData;
                int length = worksheet.ColumnCount;
                _newRowData = new RowData(length);
                for (int i = 0; i < length; i++)
                {
                    CellData d = data[i];
                    if (d != null)
                    {
                        CellData tmp = LayoutData.CreateCellDataFromModelIndexes(worksheet, i, true);
                        tmp.Value = d.Value;
                        tmp.Formula = d.Formula;
                        _newRowData[i] = tmp;
                    }
                }
            }
            // A new-row selection only exists for bound data, so it is dropped when the sheet is
            // no longer bound.
            if (_isNewRowSelected && !worksheet.IsBindingData())
            {
                _isNewRowSelected = false;
            }
        }

        /// <summary>
        /// Full redraw. It is ignored while painting. While updates are postponed, it records that
        /// a redraw is owed, along with the latest showActiveSheet flag, and returns.
        /// </summary>
        internal void Invalidate(bool keepEditingControl = false, bool showActiveSheet = false)
        {
            if (_painting)
            {
                return;
            }

            if (PostponeUpdateView)
            {
                RequiredUpdateView = true;
                _postponeShowActiveSheet = showActiveSheet;
                return;
            }

            RequiredUpdateView = false;
            RequireUpdateLayout = false;
            _postponeShowActiveSheet = false;

            bool restoreEditingControl = false;
            bool restoreEditingControlFocused = false;

            // Without keepEditingControl, editing state is cleared unless a modeless window is
            // open.
            if (!keepEditingControl)
            {
                if (ModelessWindow == null)
                {
                    ClearEditingVariables(); //edit is stopped
                }
            }
            else if (WorkingWorksheet != WorkbookInternal.ActiveSheet && EditingControl != null && EditingControl.Parent != null)
            {
                restoreEditingControlFocused = EditingControl.IsFocused;
                DependencyObject parent = EditingControl.Parent;
                if (parent != this)
                {
                    Viewport viewport = ((SpreadsheetPane)GetPane(EditingPaneRow, EditingPaneColumn)).Viewport;
                    if (parent == viewport.EditingLayer)
                    {
                        viewport.EditingLayer.DetachEditingControl(EditingControl);
                        restoreEditingControl = true;
                    }
                }
            }

            // Dropping the cached layout makes the next measure pass rebuild it.
            _spreadLayout = null;

            // When showing the active sheet, the tab strip's first visible tab is set so the
            // active sheet's tab is in view. _pendingShowActiveSheet carries the request past the
            // redraw.
            if (showActiveSheet)
            {
                InvalidateNewDataRowSelection();
                if (_tabStrip != null)
                {
                    int index = _tabStrip.GetSheetTabIndex(ActiveSheet);
                    WorkbookInternal.FirstSheet = _tabStrip.CalucateFirstSheet(index);
                }
            }

            ClearControls();
            InvalidateMeasure();
            InvalidateVisual();
            _pendingShowActiveSheet = showActiveSheet && _tabStrip != null;

            if (restoreEditingControl)
            {
                Children.Add(EditingControl);
                if (restoreEditingControlFocused)
                {
                    EditingControl.Focus();
                }
            }
        }

        /// <summary>
        /// Like the other pane-wide helpers below, it visits every pane in the row-by-column
        /// viewport grid. A pane may have no formula selection layer, hence the null-conditional.
        /// </summary>
        internal void ClearFormulaSelectionLayer()
        {
            if (ControlsCreated)
            {
                for (int vIndex = 0; vIndex < RowViewportCount; vIndex++)
                {
                    for (int hIndex = 0; hIndex < ColumnViewportCount; hIndex++)
                    {
                        SpreadsheetPane pane = GetPane(vIndex, hIndex) as SpreadsheetPane;
                        Viewport v = pane.Viewport;
                        v.GetLayer<FormulaSelectionLayer>()?.ClearFormulaSelectionControl();
                    }
                }
            }
        }

        internal void ClearPreviewShapes()
        {
            if (ControlsCreated)
            {
                for (int vIndex = 0; vIndex < RowViewportCount; vIndex++)
                {
                    for (int hIndex = 0; hIndex < ColumnViewportCount; hIndex++)
                    {
                        SpreadsheetPane pane = GetPane(vIndex, hIndex) as SpreadsheetPane;
                        Viewport v = pane.Viewport;
                        v.ShapesLayer.ClearPreviewShapes();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the grid size from the _panes array itself, not the viewport counts, and reads it
        /// once into a local.
        /// </summary>
        internal void RefreshDataValidationLayer(bool tooltipOnly)
        {
            if (ControlsCreated)
            {
                var panes = _panes;
                if (panes != null)
                {
                    var viewEngine = ViewEngine;
                    var hPaneCount = panes.GetLength(1);
                    for (int rowIndex = 0, rowCount = panes.GetLength(0); rowIndex < rowCount; rowIndex++)
                    {
                        for (int columnIndex = 0; columnIndex < hPaneCount; columnIndex++)
                        {
                            viewEngine.RefreshDataValidationLayer(panes[rowIndex, columnIndex], tooltipOnly);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// includeMeasure chooses a full measure pass. Otherwise the layer is only re-arranged.
        /// </summary>
        internal void InvalidateFormulaSelectionLayer(bool includeMeasure = true)
        {
            if (ControlsCreated)
            {
                for (int vIndex = 0; vIndex < RowViewportCount; vIndex++)
                {
                    for (int hIndex = 0; hIndex < ColumnViewportCount; hIndex++)
                    {
                        SpreadsheetPane pane = GetPane(vIndex, hIndex) as SpreadsheetPane;
                        Viewport v = pane.Viewport;
                        if (includeMeasure)
                            v.GetLayer<FormulaSelectionLayer>()?.InvalidateMeasure();
                        else
                            v.GetLayer<FormulaSelectionLayer>()?.InvalidateArrange(true);
                    }
                }
            }
        }
        /// <summary>
        /// Like cell invalidation, this is skipped while _painting is set.
        /// </summary>
        internal void InvalidateTableResizer()
        {
            if (!_painting && ControlsCreated)
            {
                for (int vIndex = 0; vIndex < RowViewportCount; vIndex++)
                {
                    for (int hIndex = 0; hIndex < ColumnViewportCount; hIndex++)
                    {
                        SpreadsheetPane pane = GetPane(vIndex, hIndex) as SpreadsheetPane;
                        Viewport v = pane.Viewport;
                        v.TableLayer?.InvalidateMeasure();
                    }
                }
            }
        }

        internal void InvalidateFormulaBar()
        {
            FormulaBar?.UpdateCellText();
        }

        /// <summary>
        /// Clears the tab strip's controls and redraws it, except while painting.
        /// </summary>
        internal void InvalidateTabtrip()
        {
            if (!_painting && _tabStrip != null)
            {
                _tabStrip.ClearControl();
                _tabStrip.InvalidateVisual();
            }
        }

        /// <summary>
        /// Returns true when no sheet is active, so callers such as OnMouseWheel stop. Otherwise
        /// the active pane decides.
        /// </summary>
        internal bool IsPreventCancellingAction()
        {
            Workbook workbook = WorkbookInternal;
            var worksheet = workbook.ActiveSheet;

            if (worksheet == null)
                return true;

            int row, column;
            worksheet.LayoutManager.GetActivePane(out row, out column);
            Pane pane = GetPane(row, column);
            return pane.IsPreventCancellingAction();
        }
        #endregion
    }
}
