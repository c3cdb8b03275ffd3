/*
 * Moves the visible part of the spreadsheet control to a given cell or range, runs modeless
 * formula-picking dialogs, and opens, resets or replaces the workbook the control shows.
 * ScrollToRange works out a top-left model cell for the requested scroll mode and hands it to
 * ScrollToCell. ScrollToCell scrolls the chosen pane, lines up the panes that share its row or
 * column, syncs the scroll bars and writes the new pane start into the sheet's layout manager.
 * ShowModelessForm sets a group of fields (modeless window, adapter, appending state, saved
 * formula bar flag) and CloseModelssForm clears them again. Every OpenExcel overload, and Reset
 * when the set holds more than one workbook, go through ReplaceWorkbook, which closes the current
 * workbook inside a BeginUpdate/EndUpdate pair and installs the workbook a factory returns.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.Exchangeable;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Reference = GrapeCity.Spreadsheet.Reference;
namespace GrapeCity.Wpf.SpreadSheet
{
    public partial class BelnoRex : Control, GenericAdorner<ResizingLine>.IAdornerLayout, CellType.IBackgroundHoverManager
    {
        /// <summary>
        /// 使用未提交 API 对象滚动。
        /// </summary>
        /// <param name="paneRow">面板行索引。</param>
        /// <param name="paneColumn">面板列索引。</param>
        /// <param name="modelRow">模型行。</param>
        /// <param name="modelColumn">模型列。</param>
        /// <returns>指示滚动是否成功的 true | false。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ScrollToCell(int paneRow, int paneColumn, int modelRow, int modelColumn, ScrollMode mode, bool keepOffsetX = false, bool keepOffsetY = false)
        {
            var sheet = ActiveSheet;
            // isD is true only when the sheet is data-bound, allows adding rows and puts the new
            // row at the top; it lets a target equal to the row or column count count as valid.
            var isD = sheet.IsBindingData()
                && sheet.DataManager.DataAllowAddNew
                && sheet.DataManager.NewRowPosition == NewRowPosition.Top;

            // Rejects targets past the sheet. Normally the limit is count - 1, but with isD or an
            // empty sheet the index may equal the count: with 10 rows, modelRow 10 passes only
            // when isD holds; with 0 rows, modelRow 0 passes. Negative indices pass here and only
            // switch off scrolling on that axis below.
            if (!ControlsCreated || (isD || sheet.RowCount == 0 ? modelRow > sheet.RowCount : modelRow >= sheet.RowCount)
                || (isD || sheet.ColumnCount == 0 ? modelColumn > sheet.ColumnCount : modelColumn >= sheet.ColumnCount))
            {
                return false;
            }

            bool invalidVertically = false;
            bool invalidHorizontally = false;

            var pane = _panes[paneRow, paneColumn];
            int paneCountX = _panes.GetLength(0);
            int paneCountY = _panes.GetLength(1);
            // A negative model index turns off scrolling in that direction, as does a control
            // setting that forbids it.
            bool canHorizontalScroll = modelColumn >= 0 && HorizontalScrollable;
            bool canVertialScroll = modelRow >= 0 && VerticalScrollable;

            var view = sheet.View;
            bool freezePanes = view.FreezePanes;
            // With frozen panes, a target above SplitRow or left of SplitColumn lies in the frozen
            // area, so that axis is not scrolled; when both lie there the call fails.
            if (freezePanes)
            {
                if (modelRow < view.SplitRow)
                {
                    canVertialScroll = false;
                }
                if (modelColumn < view.SplitColumn)
                {
                    canHorizontalScroll = false;
                }
                if (!canVertialScroll && !canHorizontalScroll)
                {
                    return false;
                }
            }

            var lm = sheet.LayoutManager;
            if (!ControlsCreated)
            {
                if (canHorizontalScroll && modelColumn != lm.GetPaneColumn(paneColumn))
                {
                    lm.SetPaneColumn(paneColumn, modelColumn);
                }
                if (canVertialScroll && modelRow != lm.GetPaneRow(paneRow))
                {
                    lm.SetPaneRow(paneRow, modelRow);
                }
            }
            else
            {
                var layoutData = LayoutData;
                var rlm = layoutData.GetRowLayoutModel(ViewportType.Cell);
                var clm = layoutData.GetColumnLayoutModel(ViewportType.Cell);

                // GetViewIndex returns a negative value when the model column has no view
                // position; its bitwise complement gives the position it would take, so -3 becomes
                // 2. A position at or past Count means the column is not in the view yet, and
                // horizontal scrolling is dropped.
                var viewColumn = clm.GetViewIndex(modelColumn);
                if (viewColumn < 0)
                {
                    viewColumn = ~viewColumn;
                    if (viewColumn >= clm.Count) // adding new column
                    {
                        canHorizontalScroll = false;
                    }
                }
                // In the isD case a target of exactly RowCount is the add-new slot: it gets the
                // view index just past the last row (rlm.Count), and the check below lets viewRow
                // equal Count instead of dropping it.
                var viewRow = isD && modelRow == sheet.RowCount ? rlm.Count : rlm.GetViewIndex(modelRow);
                if (viewRow < 0)
                {
                    viewRow = ~viewRow;
                    if (isD ? viewRow > rlm.Count : viewRow >= rlm.Count) // adding new row
                    {
                        canVertialScroll = false;
                    }
                }

                // pane.Scroll takes the target index and offset by reference and may change both;
                // its returned flag replaces canHorizontalScroll. keepOffsetX starts from the
                // pane's stored offset instead of 0. When this axis is not scrolled, cidx holds
                // the pane's current first column from the layout manager.
                canHorizontalScroll &= pane.IsHorizontalScrollable && viewColumn >= 0;
                double offsetX = keepOffsetX ? lm.GetPaneOffsetX(paneColumn) : 0;
                int cidx = viewColumn;
                if (canHorizontalScroll)
                {
                    canHorizontalScroll = pane.Scroll(true, ref cidx, ref offsetX, mode);
                }
                else
                {
                    cidx = sheet.LayoutManager.GetPaneColumn(paneColumn);
                }

                // Rows follow the same steps, with keepOffsetY and ridx in place of the horizontal
                // values.
                canVertialScroll &= viewRow >= 0 && pane.IsVerticalScrollable;
                double offsetY = keepOffsetY ? lm.GetPaneOffsetY(paneRow) : 0;
                int ridx = viewRow;
                if (canVertialScroll)
                {
                    canVertialScroll = pane.Scroll(false, ref ridx, ref offsetY, mode);
                }
                else
                {
                    ridx = sheet.LayoutManager.GetPaneRow(paneRow);
                }

                // Fails when neither axis could scroll, leaving the layout manager and scroll bars
                // untouched.
                if (!canVertialScroll && !canHorizontalScroll)
                {
                    return false;
                }

                // The other panes sharing this pane column receive the resulting cidx and offsetX
                // with TopLeft, so every pane in the column starts at the column the scrolled pane
                // reached.
                if (canHorizontalScroll)
                {
                    for (int i = 0; i < paneCountX; i++)
                    {
                        if (i != paneRow)
                        {
                            var pane1 = _panes[i, paneColumn];
                            pane1.Scroll(true, ref cidx, ref offsetX, ScrollMode.TopLeft);
                        }
                    }
                }
                // Likewise, the other panes in this pane row receive ridx and offsetY, keeping the
                // row of panes aligned vertically.
                if (canVertialScroll)
                {
                    for (int i = 0; i < paneCountY; i++)
                    {
                        if (i != paneColumn)
                        {
                            var pane1 = _panes[paneRow, i];
                            pane1.Scroll(false, ref ridx, ref offsetY, ScrollMode.TopLeft);
                        }
                    }
                }

                // _suspendLayout is forced on while the scroll bars move and then restored to its
                // earlier value, so a nested call leaves it as its caller had it.
                bool isL = _suspendLayout;
                _suspendLayout = true;
                if (canHorizontalScroll)
                {
                    // Scroll bars may be absent; the null-conditional accesses skip them.
                    _horizontalScrollBars?[paneColumn]?.SetValueInternal(cidx);
                }
                if (canVertialScroll)
                {
                    _verticalScrollBars?[paneRow]?.SetValueInternal(ridx);
                }

                if (canHorizontalScroll)
                {
                    // For a frozen sheet with a split column, pane column 0 is skipped here, so
                    // its stored start in the layout manager is left alone.
                    if (!freezePanes || paneColumn > 0 || view.SplitColumn == 0)
                    {
                        // GetFarestPreviousModelIndex maps the reached view index to a model index
                        // to store. That index and the stored start are compared as view indices
                        // (complementing a negative result), and the layout manager is written
                        // only when they differ.
                        var v = clm.GetFarestPreviousModelIndex(cidx);
                        int vi = clm.GetViewIndex(v);
                        if (vi < 0)
                        {
                            vi = ~vi;
                        }
                        if (vi != clm.GetViewIndex(lm.GetPaneColumn(paneColumn)))
                        {
                            lm.SetPaneColumn(paneColumn, v);
                            invalidHorizontally = true;
                        }
                        // When the pane stopped exactly at the requested column, its offset is
                        // reset to 0 unless keepOffsetX asks to keep it; the pane is marked for
                        // refresh either way.
                        if (cidx == viewColumn)
                        {
                            if (!keepOffsetX)
                            {
                                lm.SetPaneOffsetX(paneColumn, 0);
                            }
                            invalidHorizontally = true;
                        }
                    }
                }

                if (canVertialScroll)
                {
                    // Same rule for rows: pane row 0 of a frozen sheet with a split row keeps its
                    // stored start, and the offset is reset only when ridx equals the requested
                    // viewRow and keepOffsetY is false.
                    if (!freezePanes || paneRow > 0 || view.SplitRow == 0)
                    {
                        int value = rlm.GetFarestPreviousModelIndex(ridx);
                        int vi = rlm.GetViewIndex(value);
                        if (vi < 0)
                        {
                            vi = ~vi;
                        }
                        if (vi != rlm.GetViewIndex(lm.GetPaneRow(paneRow)))
                        {
                            lm.SetPaneRow(paneRow, value);
                            invalidVertically = true;
                        }
                        if (ridx == viewRow)
                        {
                            if (!keepOffsetY)
                            {
                                lm.SetPaneOffsetY(paneRow, 0);
                            }
                            invalidVertically = true;
                        }
                    }

                }

                // Pane widths are taken from row 0 of the pane column and heights from column 0 of
                // the pane row, then handed to ViewEngine with the layout data.
                if (canHorizontalScroll)
                {
                    ViewEngine.UpdatePaneWidth(layoutData, paneColumn, _panes[0, paneColumn].ActualWidth);
                }
                if (canVertialScroll)
                {
                    ViewEngine.UpdatePaneHeight(layoutData, paneRow, _panes[paneRow, 0].ActualHeight);
                }
                _suspendLayout = isL;
            }

            // A changed start needs a full Refresh of the scrolled pane; otherwise a new measure
            // pass is enough.
            if (invalidHorizontally || invalidVertically)
            {
                pane.Refresh();
            }
            else
            {
                pane.InvalidateMeasure();
            }

            // The other panes sharing the column are refreshed when the horizontal start changed,
            // and those sharing the row when the vertical one did.
            if (invalidHorizontally)
            {
                for (int i = 0; i < paneCountX; i++)
                {
                    if (i != paneRow)
                    {
                        _panes[i, paneColumn].Refresh();
                    }
                }
            }

            if (invalidVertically)
            {
                for (int i = 0; i < paneCountY; i++)
                {
                    if (i != paneColumn)
                    {
                        _panes[paneRow, i].Refresh();
                    }
                }
            }

            // The control itself is re-measured in every successful case.
            InvalidateMeasure();
            return true;
        }

        /// <summary>
        /// Scrolls to the specified range in the control.
        /// </summary>
        /// <param name="paneRow">the row index of the pane.</param>
        /// <param name="paneColumn">the column index of the pane.</param>
        /// <param name="Row">the row of the specified range.</param>
        /// <param name="Column">the column of the specified range.</param>
        /// <param name="Row2">the row2 of the specified range.</param>
        /// <param name="Column2">the column2 of the specified range.</param>
        /// <param name="scrollMode">the scroll mode.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void ScrollToRange(int paneRow, int paneColumn,
            int Row, int Column, int Row2, int Column2,
            ScrollMode scrollMode)
        {
            // The pane's Viewport supplies the visible view range and actual size used below. Row,
            // Column, Row2 and Column2 come in as model indices; the locals copied from them later
            // hold view indices.
            SpreadsheetPane pane = this.GetPane(paneRow, paneColumn) as SpreadsheetPane;
            var viewport = pane.Viewport;
            var rowLayoutModel = this.LayoutData.GetRowLayoutModel(ViewportType.Cell);
            var columnLayoutModel = this.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
            var row = Row;
            var row2 = Row2;
            var column = Column;
            var column2 = Column2;

            var sheet = this.ActiveSheet;
            var view = sheet.View;
            var lm = sheet.LayoutManager;

            int hPaneCount = lm.GetHorizontalPaneCount();
            int vPaneCount = lm.GetVerticalPaneCount();

            // freeze pane
            bool isFreeze = view.FreezePanes;
            bool needSetVertiacalRange = true;
            bool needSetHorizontalRange = true;
            if (isFreeze)
            {
                // With a frozen split only the last pane in that direction is scrolled; calls for
                // earlier panes return unchanged. With SplitColumn 2 and two horizontal panes,
                // only paneColumn 1 goes on.
                if ((view.SplitColumn > 0 && paneColumn != hPaneCount - 1)
                    || (view.SplitRow > 0 && paneRow != vPaneCount - 1))
                {
                    return;
                }

                int vscrollableRow = view.SplitRow;
                int hscrollableColumn = view.SplitColumn;

                // When the viewport already starts at the first scrollable view column (the view
                // index of SplitColumn, or of column 0 without a split), the horizontal part of
                // the containment check below is skipped; rows are handled the same way.
                int hscrollableViewColumn;
                if (hscrollableColumn > 0)
                {
                    hscrollableViewColumn = columnLayoutModel.GetViewIndex(hscrollableColumn);
                }
                else
                {
                    hscrollableViewColumn = columnLayoutModel.GetViewIndex(0);
                }
                if (hscrollableViewColumn == viewport.Column)
                {
                    needSetHorizontalRange = false;
                }

                int vscrollableViewRow;
                if (vscrollableRow > 0)
                {
                    vscrollableViewRow = rowLayoutModel.GetViewIndex(vscrollableRow);
                }
                else
                {
                    vscrollableViewRow = rowLayoutModel.GetViewIndex(0);
                }
                if (vscrollableViewRow == viewport.Row)
                {
                    needSetVertiacalRange = false;
                }
            }

            // convert viewport indices
            if (!rowLayoutModel.GetViewIndexes(ref row, ref row2)
                || !columnLayoutModel.GetViewIndexes(ref column, ref column2))
            {
                return;
            }

            // if viewport contains the specified range, no need to scroll for more
            if ((!needSetVertiacalRange || (row >= viewport.Row && row2 <= viewport.Row2)) &&
                (!needSetHorizontalRange || (column >= viewport.Column && column2 <= viewport.Column2)))
            {
                return;
            }

            int viewIndex;
            int viewIndex2;

            // find the top left of the target model range for view
            switch (scrollMode)
            {
                // TopLeft puts the range's first view row and column at the pane's top-left.
                case ScrollMode.TopLeft:
                    viewIndex = row;
                    viewIndex2 = column;
                    break;
                // Nearest moves only as far as needed. If the range ends below the viewport, the
                // top is found by walking back from row2 over the viewport height; if the rows
                // from that top to row2 still exceed the height, the top moves one row down unless
                // it is the last row. Otherwise the top becomes the smaller of row and the current
                // first row, which scrolls up only when the range starts above the view. Columns
                // use the same rule with widths.
                case ScrollMode.Nearest:
                    if (viewport.Row2 < row2)
                    {
                        double height = viewport.ActualHeight;
                        viewIndex = rowLayoutModel.FindIndexBackward(row2, height, true);
                        if (viewIndex < rowLayoutModel.Count - 1 && rowLayoutModel.GetSize(viewIndex, row2) > height)
                        {
                            viewIndex++;
                        }
                    }
                    else
                    {
                        viewIndex = Math.Min(row, viewport.Row);
                    }

                    if (viewport.Column2 < column2)
                    {
                        double width = viewport.ActualWidth;
                        viewIndex2 = columnLayoutModel.FindIndexBackward(column2, width, true);
                        if (viewIndex2 < columnLayoutModel.Count - 1 && columnLayoutModel.GetSize(viewIndex2, column2) > width)
                        {
                            viewIndex2++;
                        }
                    }
                    else
                    {
                        viewIndex2 = Math.Min(column, viewport.Column);
                    }
                    break;
                // Center sizes the range. If it starts at or above the first visible row, or runs
                // past the last, it walks back from its first row by half the spare height: a
                // 300-high viewport and a 100-high range pass 100. A range at least as tall as the
                // viewport aligns to its first row instead, and one ending inside the view keeps
                // the current first row.
                case ScrollMode.Center:
                    double targetWidth = columnLayoutModel.GetSize(column, column2);
                    double targetHeight = rowLayoutModel.GetSize(row, row2);
                    if (viewport.Row >= row)
                    {
                        if (targetHeight >= viewport.ActualHeight)
                            viewIndex = row;
                        else
                            viewIndex = rowLayoutModel.FindIndexBackward(row, (viewport.ActualHeight - targetHeight) / 2, true);
                    }
                    else if (viewport.Row2 >= row2)
                    {
                        viewIndex = viewport.Row;
                    }
                    else
                    {
                        if (targetHeight > viewport.ActualHeight)
                            viewIndex = row;
                        else
                            viewIndex = rowLayoutModel.FindIndexBackward(row, (viewport.ActualHeight - targetHeight) / 2, true);
                    }

                    // Columns are chosen by the same three cases, using widths and the viewport's
                    // first and last column.
                    if (viewport.Column >= column)
                    {
                        if (targetWidth >= viewport.ActualWidth)
                            viewIndex2 = column;
                        else
                            viewIndex2 = columnLayoutModel.FindIndexBackward(column, (viewport.ActualWidth - targetWidth) / 2, true);
                    }
                    else if (viewport.Column2 >= column2)
                    {
                        viewIndex2 = viewport.Column;
                    }
                    else
                    {
                        if (targetWidth > viewport.ActualWidth)
                            viewIndex2 = column;
                        else
                            viewIndex2 = LayoutData.GetColumnLayoutModel(ViewportType.Cell).FindIndexBackward(column, (viewport.ActualWidth - targetWidth) / 2, true);
                    }
                    break;
                // Any other mode leaves the view as it is.
                default:
                    return;
            }

            // convert to model indices
            row = rowLayoutModel.GetModelIndex(viewIndex);
            // The chosen view indices go back to model indices. In a frozen sheet, panes after the
            // first in a direction must not start inside the frozen area, so row and column are
            // raised to SplitRow or SplitColumn when below them.
            column = columnLayoutModel.GetModelIndex(viewIndex2);
            if (view.FreezePanes)
            {
                if (paneRow > 0)
                {
                    var splitRow = view.SplitRow;
                    if (splitRow > 0 && row < splitRow)
                        row = splitRow;
                }
                if (paneColumn > 0)
                {
                    var splitColumn = view.SplitColumn;
                    if (splitColumn > 0 && column < splitColumn)
                        column = splitColumn;
                }
            }

            // use ScrollTo(row, column) to ensure scroll successfully when pane1 and pane2 are at different "y" during freezing
            this.ScrollToCell(paneRow, paneColumn, row, column, ScrollMode.TopLeft);
        }

        #region Drawing

        internal ModelessWindow ModelessWindow
        {
            get => _modelessWindow;
            set => _modelessWindow = value;
        }

        internal bool IsModelessSelecting
        {
            get => _allowModelessSelecting;
            set => _allowModelessSelecting = value;
        }

        /// <summary>
        /// Open an underlying modeless dialog, such as a normal calculation dialog such IterativeReference etc
        /// or WizardStep
        /// </summary>
        /// <param name="window">Dialog object.</param>
        /// <param name="adapter">the underlying adapter for the dialog </param>
        /// <param name="formulaEditor">the underlying formula editor</param>
        internal void ShowModelessForm(ModelessWindow window, SelectionAdapterBase adapter, IFormulaEditor formulaEditor)
        {
            // These three fields together mark modeless selection as active; CloseModelssForm
            // clears them.
            _modelessWindow = window;
            _modelessAdapter = adapter;
            _allowModelessSelecting = true;
            var fec = _formulaSelectionFeature.FormulaEditorConnector;
            fec.Editor = formulaEditor;

            // An AppendingStartLocation of -1 is the idle value CloseModelssForm writes; it starts
            // appending at location 0 here, while a location already set is kept.
            var param = fec._appendingParamInfo;
            if (param.AppendingStartLocation == -1)
            {
                param.AppendingStartLocation = 0;
                param.AppendingClearLocation = 0;
            }
            // Earlier formula-choosing ranges are dropped, appending mode is switched on and
            // stopping it is suspended while the dialog is open.
            FormulaChoosingRanges.Clear();
            param.IsAppending = true;
            fec._suspendStopAppendingMode = true;
            fec.Highlight(false);

            // Only with an editor that focuses the working sheet and exactly one formula selection
            // item does the control switch sheets and scroll to that item.
            if (formulaEditor.FocusOnWorkingSheet && _formulaSelectionFeature.FormulaSelectionItems.Count == 1)
            {
                var item = _formulaSelectionFeature.FormulaSelectionItems[0];
                var source = item.StartSource;
                Worksheet s = source as Worksheet;
                IWorksheet workingSheet = null;
                // With a worksheet start and no end source, that sheet is used when it is not
                // active. Otherwise the start sheet is used when it differs from the active one,
                // or, when the start source is not a worksheet, WorkingWorksheet when it is set
                // and differs.
                if (s != null && item.EndSource == null)
                {
                    if (s != ActiveSheet)
                    {
                        workingSheet = s;
                    }
                }
                else
                {
                    if (s != null && s != ActiveSheet)
                    {
                        workingSheet = s;
                    }
                    else if (s == null && WorkingWorksheet != null && WorkingWorksheet != ActiveSheet)
                    {
                        workingSheet = WorkingWorksheet;
                    }
                }

                // After another sheet is activated, the formula-choosing ranges are added again
                // and the view and layout are updated before the scroll below, which reads the
                // active sheet's layout.
                if (workingSheet != null)
                {
                    workingSheet.Activate();
                    fec.AddFormulaChoosingRanges();
                    UpdateView(true);
                    UpdateLayout();
                }

                // A null source stands for the active sheet. A non-empty absolute range is
                // scrolled into view with Nearest in that sheet's active pane.
                if (s != null || source == null)
                {
                    if (source == null)
                    {
                        s = ActiveSheet;
                    }

                    var itemRange = (Reference)item.AbsoluteRange;
                    if (!itemRange.IsEmpty())
                    {
                        s.LayoutManager.GetActivePane(out var row, out var column);
                        ScrollToRange(row, column, itemRange.Row, itemRange.Column, itemRange.Row2, itemRange.Column2, ScrollMode.Nearest);
                    }
                }
            }

            // Structure status and outlines are switched off. The formula bar's IsEnabled is saved
            // only when nothing is saved yet, so a second call does not overwrite the first saved
            // value.
            UpdateStructureStatus(false, true);
            SpreadsheetPane.SetOutlineEnable(false, this);
            if (!_formulaBarEnabled.HasValue && FormulaBar != null)
            {
                _formulaBarEnabled = FormulaBar.IsEnabled;
                FormulaBar.IsEnabled = false;
            }
            ((WpfUIManager)Workbook.WorkbookSet.UIManager)?.OnModelessShow();
        }

        internal void CloseModelssForm()
        {
            // Clears the modeless state and formula selection items, then re-enables structure
            // status and outlines only when no cell is being edited.
            _modelessAdapter = null;
            _modelessWindow = null;
            _allowModelessSelecting = false;
            var fec = _formulaSelectionFeature.FormulaEditorConnector;
            fec.Editor = null;
            _formulaSelectionFeature.ClearFormulaSelectionItems();
            this.InvalidateFormulaSelectionLayer(true);
            this.UpdateStructureStatus(!IsEditing, true);
            SpreadsheetPane.SetOutlineEnable(!IsEditing, this);
            // The saved formula bar state is restored and forgotten, so the next ShowModelessForm
            // saves it afresh.
            if (_formulaBarEnabled.HasValue && FormulaBar != null)
            {
                FormulaBar.IsEnabled = _formulaBarEnabled.Value;
            }
            _formulaBarEnabled = null;
            // -1 in the appending locations and the main row and column marks the idle state that
            // ShowModelessForm checks for.
            var param = fec._appendingParamInfo;
            param.AppendingStartLocation = -1;
            param.AppendingClearLocation = -1;
            param.IsAppending = false;
            param.RowMain = -1;
            param.ColumnMain = -1;
            fec._suspendStopAppendingMode = false;
            FormulaChoosingRanges.Clear();
        }

        /// <summary>
        /// Gets the selection adapter of the underlying modeless dialog.
        /// Such as a normal calculation dialog such IterativeReference etc
        /// or WizardStep
        /// </summary>
        internal SelectionAdapterBase ModelessAdapter
        {
            get => _modelessAdapter;
        }

        internal FormulaSelectionFeature FormulaSelectionFeauture
        {
            get => _formulaSelectionFeature;
        }

        /// <summary>
        /// Gets or sets the resize new range of the table.
        /// </summary>
        internal Reference TableResizingRange
        {
            get => _tableResizingRange;
            set => _tableResizingRange = value;
        }

        /// <summary>
        /// Gets or sets the resize target table.
        /// </summary>
        internal Table ResizingTable
        {
            get => _resizingTable;
            set => _resizingTable = value;
        }

        /// <summary>
        /// Gets or sets the table whose rows or columns were last selected from its edge; a drag of
        /// that selection's border moves them inside the table.
        /// </summary>
        internal TableControl SelectedTableControl { get; set; }
        #endregion

        #region DocumentUri
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Uri DocumentUri
        {
            get
            {
                return this._documentUri;
            }
            // Every assignment opens the value at once; null resets the control through
            // OpenDocumentUri.
            set
            {
                this._documentUri = value;
                this.OpenDocumentUri(value);
            }
        }

        [Obsolete("This helper property is not meant to be called directly from your code.")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string DesignTimePreviewDocumentFilePathInternal
        {
            get
            {
                // Both accessors throw InvalidOperationException outside design mode; the getter
                // always reports an empty string.
                this.AssertIsDesignTime();
                return string.Empty;
            }
            set
            {
                this.AssertIsDesignTime();
                // Empty paths and files that do not exist are ignored; any other path is opened as
                // an absolute URI.
                if (string.IsNullOrEmpty(value) || !File.Exists(value))
                {
                    return;
                }

                this.OpenDocumentUri(new Uri(value, UriKind.Absolute));
            }
        }

        private void AssertIsDesignTime()
        {
            // GetIsInDesignMode reports whether the element is hosted by a designer.
            var isInDesignMode = DesignerProperties.GetIsInDesignMode(this);
            if (isInDesignMode == false)
            {
                throw new InvalidOperationException();
            }
        }

        private void OpenDocumentUri(Uri value)
        {
            // Absolute URIs are read from the local file system with FileShare.ReadWrite, so a
            // file open for writing elsewhere can still be read; relative URIs are looked up with
            // Application.GetResourceStream. An empty target does nothing, while a null URI or any
            // exception while opening resets the control.
            if (value != null)
            {
                try
                {
                    var target = value.IsAbsoluteUri ? value.LocalPath : value.OriginalString;
                    if (string.IsNullOrEmpty(target) == false)
                    {
                        if (value.IsAbsoluteUri) //如果是绝对路径
                        {
                            var stream = File.Open(value.LocalPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                            if (stream != null)
                            {
                                this.OpenExcel(stream, ImportOptions.None);
                                stream.Close();
                            }
                        }
                        else //如果是相对路径
                        {
                            var resourceStream = System.Windows.Application.GetResourceStream(value);
                            if (resourceStream != null)
                            {
                                this.OpenExcel(resourceStream.Stream, ImportOptions.None);
                            }
                        }
                    }
                }
                catch //打开指定文件有问题
                {
                    this.Reset();
                }
            }
            else //如果没有设置文档就重置
            {
                this.Reset();               
            }
        }
        #endregion //DocumentUri

        #region Excel Open
        public bool OpenExcel(string filename, ImportContext context)
        {
            this.ResetXamlObjects();

            var workbookSet = this.WorkbookInternal.WorkbookSet;
            // Undo history is cleared before the workbook changes.
            workbookSet.CommandManager.Clear();
            var name = this._workbook.Name;

            // A null context gets a new one, and SCROLLBAR_OFFSET_SMALL_CHANGE is OR-ed into the
            // options on every open.
            if (context == null)
                context = new ImportContext();
            context.Options |= (ImportOptions)SCROLLBAR_OFFSET_SMALL_CHANGE;
            bool success = true;

            ReplaceWorkbook(() =>
            {
                var calcEngine = workbookSet.CalculationEngine;
                var isIterative = (calcEngine.CalcFeatures & CalcFeatures.IterativeCalculation) != 0; // restore the iterative and on-demand settings of a single workbook after opening
                var isCalculationOnDemand = calcEngine.CalculationOnDemand;
                var wwb = (WpfWorkbook)workbookSet.Workbooks.Open(filename, context);
                // Iterative calculation is only switched back on, never off, and only when the set
                // holds at most one workbook after opening.
                if (workbookSet.Workbooks.Count <= 1)
                {
                    if (isIterative)
                    {
                        calcEngine.CalcFeatures |= CalcFeatures.IterativeCalculation;
                    }
                    calcEngine.CalculationOnDemand = isCalculationOnDemand;
                }
                // A null result reports failure: a blank workbook with the previous name is added
                // so the control still has one, and the method returns false.
                if (wwb == null)
                {
                    success = false;
                    return (WpfWorkbook)workbookSet.Workbooks.Add(name);
                }

                return wwb;
            }, true);
            return success;
        }

        public bool OpenExcel(string filename, ImportOptions options = ImportOptions.None)
        {
            // Wraps the options in a new ImportContext and defers to the context overload.
            var context = new ImportContext();
            context.Options = options;
            return this.OpenExcel(filename, context);
        }

        public bool OpenExcel(Stream stream, ImportOptions options = ImportOptions.None)
        {
            // Wraps the options in a new ImportContext and defers to the stream overload.
            var context = new ImportContext();
            context.Options = options;
            return OpenExcel(stream, context);
        }

        public bool OpenExcel(Stream stream, ImportContext context)
        {
            this.ResetXamlObjects();

            var workbookSet = this.WorkbookInternal.WorkbookSet;
            workbookSet.CommandManager.Clear();
            var name = this._workbook.Name;

            if (context == null)
                context = new ImportContext();
            context.Options |= (ImportOptions)SCROLLBAR_OFFSET_SMALL_CHANGE;
            bool success = true;

            ReplaceWorkbook(() =>
            {
                var result = (WpfWorkbook)workbookSet.Workbooks.Open(stream, context, false);
                if (result == null)
                {
                    success = false;
                    return (WpfWorkbook)workbookSet.Workbooks.Add(name);
                }
                // Only a FileStream keeps the name the import gave; for any other stream the
                // previous workbook name is applied.
                if (!(stream is FileStream))
                {
                    result.Name = name;
                }

                return result;

            }, true);

            return success;
        }

        private void ClearWorkbookDependentProperties()
        {
            // ClearValue removes the local values of these dependency properties, so each falls
            // back to its style, inherited or default value; Reset and ReplaceWorkbook both call
            // this.
            ClearValue(ShowHorizontalScroll_Property);
            ClearValue(ShowVerticalScroll_Property);
            ClearValue(ShowSheetTabs_Property);
            ClearValue(MergedCellSelectionPolicy_Property);
            ClearValue(DragDropMode_Property);
            ClearValue(AutoFitMode_Property);
            ClearValue(HorizontalScrollMode_Property);
            ClearValue(HorizontalScrollBarSmallChange_Property);
            ClearValue(VerticalScrollMode_Property);
            ClearValue(VerticalScrollBarSmallChange_Property);
            ClearValue(SelectionStyle_Property);
            ClearValue(ActiveCellBackground_Property);
            ClearValue(SelectionBackground_Property);
            ClearValue(HoverCellBackground_Property);
            ClearValue(AllowUserZoom_Property);
            ClearValue(DataValidationTemplate_Property);
            ClearValue(DataValidationStyle_Property);
        }
        #endregion
        /// <summary>
        /// Resets the spread to default settings.
        /// </summary>
        public void Reset()
        {
            this.ResetXamlObjects();
            this.ClearWorkbookDependentProperties();

            // Row and cell-data state and any open tooltip are cleared first.
            this._isNewRowSelected = false;
            this._newRowData = null;
            this._selectionCellData = this._activeCellData = null;
            if (this._tooltip != null)
            {
                this._tooltip.IsOpen = false;
                this._tooltip = null;
            }

            var workbookSet = this.WorkbookInternal.WorkbookSet;
            // With one workbook it is reinitialized in place inside an update batch, keeping the
            // set's calculation features; with more, a new blank workbook replaces the current one
            // through ReplaceWorkbook.
            if (workbookSet.Workbooks.Count == 1)
            {
                // Its undo history goes with the workbook closed here, as in the branch below.
                workbookSet.CommandManager.Clear();
                workbookSet.BeginUpdate();
                this.SharedObjects.Clear();
                var calcFeatures = workbookSet.CalculationEngine.CalcFeatures;
                this.InitializeWorkbook();
                this.WorkbookInternal.WorkbookSet.CalculationEngine.CalcFeatures = calcFeatures;
                workbookSet.EndUpdate();
                this.Invalidate(false, false);
                this.InvalidateMeasure();
            }
            else
            {
                workbookSet.CommandManager.Clear();
                ReplaceWorkbook(() =>
                {
                    return (WpfWorkbook)workbookSet.Workbooks.Add();
                }, false);
            }
        }

        private void ResetXamlObjects()
        {
            // Runs before every workbook change: in Reset and at the start of both OpenExcel
            // context overloads.
            this._sheets = null;
            this._styles = null;
            this._names = null;
        }

        private void ReplaceWorkbook(Func<WpfWorkbook> getNewWorkbook, bool fromLoadingXLSX)
        {
            // An edit in progress is stopped, and a clipboard copy whose source is the old
            // workbook is ended, before that workbook closes.
            if (IsEditing)
            {
                StopCellEditing(false);
            }

            var oldWorkbook = WorkbookInternal;
            var workbookSet = oldWorkbook.WorkbookSet;
            if (workbookSet.CopyingWorkbook == oldWorkbook)
            {
                StopClipboardCopyingWorksheet(true);
            }

            // The finally block makes EndUpdate run even when the factory throws.
            workbookSet.BeginUpdate();
            try
            {
            // The set's CalcFeatures are read before closing and written back only when at most
            // one workbook remains.
            var calc = _workbook.WorkbookSet.CalculationEngine.CalcFeatures;
            this._workbook.Close();
            if (workbookSet.Workbooks.Count <= 1)
            {
                workbookSet.CalculationEngine.CalcFeatures = calc;
            }
            this.ClearWorkbookDependentProperties();
            SharedObjects.Clear();
            WpfWorkbook newWorkbook;
            try
            {
                newWorkbook = getNewWorkbook();
            }
            catch
            {
                // The old workbook is closed already: a blank one with its name takes its place, so
                // the control still has a workbook to show, and the caller hears of the failure.
                this.WorkbookInternal = (WpfWorkbook)workbookSet.Workbooks.Add(oldWorkbook.Name);
                throw;
            }
            this.WorkbookInternal = newWorkbook;
            // After a file load, a WpfWorkbookExtension on the new workbook, when present, gets
            // this control through Load; Reset passes false and skips this.
            if (fromLoadingXLSX)
            {
                IExtensibleObject<GrapeCity.Spreadsheet.Workbook> extensible = this.WorkbookInternal;
                var ext = extensible.Extensions;
                var obj = ext.Find<WpfWorkbookExtension>();
                obj?.Load(this);
            }
            }
            finally
            {
                workbookSet.EndUpdate();
            }
        }

        /// <summary>
        /// Exposes the same field as WorkbookInternal, typed as IWorkbook.
        /// </summary>
        public IWorkbook Workbook
        {
            get => this._workbook;
        }

        internal WpfWorkbook WorkbookInternal
        {
            get => this._workbook;
            set
            {
                // A non-null workbook gets this control as its Spread and theme settings are
                // refreshed; null invalidates the control and clears the field only if one was
                // set, so assigning null twice does nothing.
                if (value != null)
                {
                    value.Spread = this;
                    this._workbook = value;
                    UpdateThemeSettings();
                }
                else if (this._workbook != null)
                {
                    Invalidate(false, false);
                    this._workbook = null;
                }
            }
        }

        internal Worksheet ActiveSheet
        {
            get => this.WorkbookInternal.ActiveSheet;
        }

        /// <summary>
        /// Gets or sets shared objects.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SharedObjects SharedObjects
        {
            get => this._sharedObjects;
            set
            {
                // Replacing the shared objects refreshes the theme settings.
                this._sharedObjects = value;
                this.UpdateThemeSettings();
            }
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public ViewMode ViewMode
        {
            get => this._viewMode;
            set
            {
                // Print mode turns off hit testing; no other mode turns it back on here.
                if ((this._viewMode = value) == ViewMode.Print)
                {
                    IsHitTestVisible = false;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool AllowCellOverflow
        {
            get => this._cellOverflow;
            set => this._cellOverflow = value;
        }

        /// <summary>
        /// Gets or sets the visibility of the scroll tip.
        /// </summary>
        [DefaultValue(ShowScrollTip.None)]
        internal ShowScrollTip ShowScrollTip
        {
            get => this.showScrollTip;
            set => this.showScrollTip = value;
        }

        /// <summary>
        /// Gets or sets the brush that is used to highlight the selection range of the active worksheet.
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        public Brush SelectionBackground
        {
            // Backed by SelectionBackground_Property, whose local value
            // ClearWorkbookDependentProperties removes on reset and on each workbook replacement.
            get => (Brush)GetValue(SelectionBackground_Property);
            set => SetValue(SelectionBackground_Property, value);
        }
    }
}
