/*
 * Connects the spreadsheet model to its WPF view. Each model callback for data, visibility,
 * selection, shapes and commands finds the owning WpfWorkbook and its Spread, then asks for the
 * narrowest repaint it can: the formula bar, the tab strip, a cell range, a layout pass or a full
 * invalidate. OnDataChanged merges a queued batch of changes into one range per workbook before
 * calling Invalidate. Invalidate picks a path from the ActionCategory flags and uses
 * IsRequiresUpdateFormulaBar to turn model indexes into view indexes and decide whether the
 * formula bar must resync. While the shared Suspended flag is set, Invalidate does nothing.
 * OnExecutedCommand applies selections, activates sheets and scrolls after a successful command;
 * the remaining members adapt data sources, new data items, images and saving.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Spreadsheet.Data;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Spreadsheet.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Data;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using System.ComponentModel.DataAnnotations;
using GrapeCity.Spreadsheet.IO;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
namespace GrapeCity.Wpf.SpreadSheet.UI
{
    /// <summary>
    /// Every callback that reaches a Spread first casts the worksheet's workbook to WpfWorkbook and
    /// does nothing when the cast fails or Spread is null, so workbooks of other types get no view
    /// updates. The attribute hides the class from editor completion lists.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public class WpfUIManager : UIManager
    {
        /// <summary>
        /// Set to true only while SaveAs writes the workbook and reset afterwards. It is protected
        /// so subclasses can read it.
        /// </summary>
        protected bool _preventUpdateRibbon = false;

        public WpfUIManager() { }

        /// <summary>
        /// Walks every workbook in the set and asks each WPF workbook's Spread for a full repaint.
        /// Invalidate(false, false) is the same no-capture, full-render call used throughout this
        /// class.
        /// </summary>
        protected override void Awake()
        {
            foreach (Workbook item in WorkbookSet.Workbooks)
            {
                WpfWorkbook? wpfWorkbook = item as WpfWorkbook;
                if (wpfWorkbook != null)
                {
                    wpfWorkbook.Spread?.Invalidate(false, false);
                }
            }
        }

        protected override void OnShapeChanged(IWorksheet worksheet, ShapeEventArgs e)
        {
            // The base handler runs first, so the model-side shape state is updated before the
            // Spread reacts to the event.
            base.OnShapeChanged(worksheet, e);
            WpfWorkbook? wpfWorkbook = worksheet.Workbook as WpfWorkbook;
            if (wpfWorkbook != null)
            {
                var spread = wpfWorkbook.Spread;
                if (spread != null)
                {
                    spread.WpfUIManager_ShapeChanged(e);
                }
            }
        }

        /// <summary>
        /// Circular-reference notifications are deliberately ignored, and sealing the override
        /// stops subclasses from reacting to them.
        /// </summary>
        protected sealed override void OnCircularChanged(bool detected)
        {
        }
        protected override void OnCircularCellChanged(ref WorksheetReference reference, bool included)
        {
        }
        /// <summary>
        /// A single-cell change becomes a one-cell range, for example (4,2) becomes (4,2)-(4,2),
        /// tagged InvalidateFormula so dependent formula text and the formula bar are considered.
        /// </summary>
        protected override void OnDataChanged(IWorksheet worksheet, int row, int column)
        {
            OnDataChanged(worksheet, row, column, row, column, ActionCategory.InvalidateFormula);
        }

        /// <summary>
        /// Merges the current change and every queued change into at most one invalidation per
        /// workbook. Only changes on the workbook's active sheet are kept; changes on other sheets
        /// are dropped. Example: the current change is cell (2,3) with InvalidateFormula and one
        /// change is queued for (5,1)-(5,4) with Data, both on the active sheet. They end as one
        /// entry whose range is combined through Reference.Union, with category
        /// InvalidateFormula|Data, and then a single Invalidate call.
        /// </summary>
        protected override void OnDataChanged(IWorksheet worksheet, int row, int column, int row2, int column2, ActionCategory invalidateCategory = ActionCategory.None)
        {
            // Read once. The loop first handles the current arguments, then fetches queued changes
            // by index from 0 to count-1.
            int dataChangedCount = RemainedDataChangedCount;

            // With nothing queued there is nothing to merge, so the change goes straight to
            // Invalidate.
            if (dataChangedCount == 0)
            {
                Invalidate(worksheet, row, column, row2, column2, invalidateCategory);
                return;
            }

            // The dictionary maps a workbook to its slot in the three parallel lists. The
            // workbooks list keeps the order in which workbooks were first seen, and the final
            // flush follows that order.
            Dictionary<IWorkbook, int> activeWorkbooks = new Dictionary<IWorkbook, int>();
            List<IWorkbook> workbooks = new List<IWorkbook>();
            List<Reference> invalidReferences = new List<Reference>();
            List<ActionCategory> categories = new List<ActionCategory>();

            int i = 0;
            while (true)
            {
                // A null worksheet anywhere in the batch means everything changed. Each WPF
                // workbook's active sheet is fully invalidated, and the method returns without
                // flushing the entries gathered so far.
                if (worksheet == null)
                {
                    foreach (IWorkbook workbook in WorkbookSet.Workbooks)
                    {
                        if (workbook is not WpfWorkbook)
                            continue;

                        IWorksheet? activeSheet = workbook.ActiveSheet;
                        if (activeSheet != null)
                        {
                            // Invalidate All
                            Invalidate(activeSheet, -1, -1, -1, -1, ActionCategory.InvalidateAll);
                        }
                    }
                    return;
                }

                IWorkbook? activeWorkbook = worksheet.Workbook;
                // Changes are tracked only for a sheet that is its workbook's active sheet.
                if (activeWorkbook != null && worksheet == activeWorkbook.ActiveSheet)
                {
                    if (activeWorkbooks.TryGetValue(activeWorkbook, out var context))
                    {
                        Reference invalidReference = invalidReferences[context];
                        // Any negative index, on the new change or on the stored entry, or an
                        // InvalidateAll flag turns the entry into (-1,-1,-1,-1) with
                        // InvalidateAll. Because later checks test the stored Row and Column for
                        // negatives, an entry that has been turned into InvalidateAll stays that
                        // way for the rest of the batch.
                        if (((invalidateCategory & ActionCategory.InvalidateAll) != 0) || (row < 0) || (column < 0) || (invalidReference.Row < 0) || (invalidReference.Column < 0))
                        {
                            invalidReferences[context] = new Reference(-1, -1, -1, -1);
                            categories[context] = ActionCategory.InvalidateAll;
                        }
                        else
                        {
                            // The stored range is widened with the new range and written back to
                            // its slot, and the categories are ORed so no requested kind of
                            // refresh is lost.
                            invalidReference.Union(row, column, row2, column2);
                            invalidReferences[context] = invalidReference;
                            categories[context] |= invalidateCategory;
                        }
                    }
                    else
                    {
                        // First change for this workbook: a new slot is opened and its index
                        // recorded, so the lists and the dictionary stay in step.
                        int index = workbooks.Count;
                        workbooks.Add(activeWorkbook);
                        invalidReferences.Add(new Reference(row, column, row2, column2));
                        categories.Add(invalidateCategory);
                        activeWorkbooks.Add(activeWorkbook, index);
                    }
                }

                // The exit check comes before the fetch, so GetRemainedDataChanged is only called
                // with indexes below dataChangedCount.
                if (i >= dataChangedCount)
                {
                    break;
                }

                // Loads the next queued change into the method's own parameters, which the next
                // pass of the loop then handles like the first change.
                GetRemainedDataChanged(i, out worksheet, out row, out column, out row2, out column2, out invalidateCategory);
                i++;
            }
            for (int j = 0, count = workbooks.Count; j < count; j++)
            {
                Reference invalidReference = invalidReferences[j];
                // The range is applied to the workbook's ActiveSheet as it is at flush time.
                Invalidate(workbooks[j].ActiveSheet, invalidReference.Row, invalidReference.Column, invalidReference.Row2, invalidReference.Column2, categories[j]);
            }
        }

        /// <summary>
        /// Hiding or showing columns or rows changes geometry only, so both handlers go through the
        /// same layout check and ignore the index ranges.
        /// </summary>
        protected override void OnColumnVisibilityChanged(IWorksheet worksheet, int column, int column2)
        {
            InvalidateLayoutIfNeeded(worksheet);
        }
        protected override void OnRowVisibilityChanged(IWorksheet worksheet, int row, int row2, bool fireEvent)
        {
            InvalidateLayoutIfNeeded(worksheet);
        }

        /// <summary>
        /// Acts only when the Spread exists, its controls are created and
        /// spread.ActiveSheet.Contains_ReCheck accepts the changed sheet. The active sheet itself
        /// only needs a layout pass. Any other accepted sheet gets a full repaint, because the
        /// change reaches the view only indirectly.
        /// </summary>
        private void InvalidateLayoutIfNeeded(IWorksheet worksheet)
        {
            WpfWorkbook? wpfWorkbook = worksheet.Workbook as WpfWorkbook;
            if (wpfWorkbook != null)
            {
                var spread = wpfWorkbook.Spread;
                if (spread != null
                    && spread.ControlsCreated
                    && spread.ActiveSheet.Contains_ReCheck((Worksheet)worksheet))
                {
                    if (worksheet == spread.ActiveSheet)
                    {
                        spread.InvalidateLayout();
                    }
                    else
                    {
                        spread.Invalidate(false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses can override.
        /// </summary>
        protected internal virtual void OnWorkbookChanged()
        {
        }

        /// <summary>
        /// Passes the selection change on to the Spread that shows this worksheet. The worksheet is
        /// cast to Worksheet for that call.
        /// </summary>
        protected internal virtual void OnSelectionChanged(IWorksheet worksheet)
        {
            WpfWorkbook? wpfWorkbook = worksheet.Workbook as WpfWorkbook;
            if (wpfWorkbook != null)
            {
                var spread = wpfWorkbook.Spread;
                spread?.OnSelectionChanged((Worksheet)worksheet);
            }
        }

        /// <summary>
        /// Triggered when editing mode is turned on.
        /// </summary>
        public virtual void OnEditModeOn()
        {
        }

        /// <summary>
        /// Triggered when editing mode is turned off.
        /// </summary>
        public virtual void OnEditModeOff()
        {
        }

        /// <summary>
        /// Triggered when the worksheet editing name is turned on.
        /// </summary>
        public virtual void OnModelessShow()
        {
        }

        /// <summary>
        /// Triggered when the worksheet editing name is turned off.
        /// </summary>
        public virtual void OnModelessClose()
        {
        }

        /// <summary>
        /// Triggered when the edit sheet name is turned on.
        /// </summary>
        public virtual void OnEditSheetNameOn()
        {
        }

        /// <summary>
        /// Triggered when the edit sheet name is turned off.
        /// </summary>
        public virtual void OnEditSheetNameOff()
        {
        }

        /// <summary>
        /// While true, the Invalidate override that takes cell indexes returns immediately, so
        /// model work done under it causes no repaint.
        /// </summary>
        internal bool Suspended { get; set; }

        /// <summary>
        /// Wraps the worksheet query in Suspended so any invalidation it triggers is discarded. The
        /// previous value is saved and put back rather than cleared, so an outer suspension
        /// survives nested calls.
        /// </summary>
        internal Reference GetDynamicArrayRange(Worksheet worksheet, int activeModelRow, int activeModelCol, bool direct = false)
        {
            bool suspend = Suspended;
            Suspended = true;
            Reference result = worksheet.GetDynamicArrayRange(activeModelRow, activeModelCol, direct, false);
            Suspended = suspend;
            return result;
        }

        /// <summary>
        /// Used for selection-only refreshes: the InvalidateSelections category routes the range to
        /// the selection handling in Invalidate.
        /// </summary>
        internal void InvalidateCell(IWorksheet changedWorksheet, int row, int column, int row2, int column2)
        {
            Invalidate(changedWorksheet, row, column, row2, column2, ActionCategory.InvalidateSelections);
        }

        /// <summary>
        /// Lets the Spread prepare before the active sheet changes. It always returns true, so
        /// activation is never vetoed here.
        /// </summary>
        protected override bool BeforeActivateSheet(ISheet worksheet)
        {
            WpfWorkbook? workbook = worksheet.Workbook as WpfWorkbook;
            if (workbook != null)
            {
                workbook.Spread?.BeforeActiveSheetChange();
            }
            return true;
        }

        protected override void AfterActivateSheet(ISheet worksheet)
        {
            // The null-conditional tolerates a null sheet, in which case nothing is notified.
            WpfWorkbook? workbook = worksheet?.Workbook as WpfWorkbook;
            if (workbook != null)
            {
                workbook.Spread?.AfterActiveSheetChange();
            }
        }

        /// <summary>
        /// Central repaint dispatcher. With a null worksheet it fans out to every workbook's active
        /// sheet. Otherwise it handles, in order: Spreads whose controls are not yet created, the
        /// formula bar and tab strip flags, sheets that are not active, selection and data flags,
        /// cancelling an edit, choosing between a full repaint and a partial repaint, and finally
        /// syncing the formula bar. The indexes use -1 to mean a whole axis, and
        /// IsRequiresUpdateFormulaBar may rewrite them into view space.
        /// </summary>
        protected override void Invalidate(IWorksheet? changedWorksheet, int row, int column, int row2, int column2, ActionCategory category = ActionCategory.None, object? context = null)
        {
            // Set by GetDynamicArrayRange so that recursive model queries do not repaint the view.
            if (Suspended) return;
            // A workbook with no sheets can only be repainted as a whole, and its new-row
            // selection flag is cleared. Any other workbook recurses with its active sheet and
            // (-1,-1,-1,-1), keeping the same category and context.
            if (changedWorksheet == null)
            {
                // Invalidate All
                foreach (Workbook spreadWorkBook in WorkbookSet.Workbooks)
                {
                    if (spreadWorkBook.Sheets.Count == 0)
                    {
                        WpfWorkbook? wpfWorkbook = spreadWorkBook as WpfWorkbook;
                        if (wpfWorkbook != null)
                        {
                            var spread = wpfWorkbook.Spread;
                            if (spread != null)
                            {
                                spread.IsNewRowSelected = false;
                                spread.Invalidate(false, false);
                            }
                        }
                    }
                    else if (spreadWorkBook.ActiveSheet != null)
                    {
                        Invalidate(spreadWorkBook.ActiveSheet, -1, -1, -1, -1, category, context: context);
                    }
                }
                // A WpfWorkbook passed as context gets one more full repaint after the fan-out,
                // even when it was already covered by the loop.
                WpfWorkbook? wpfWorkbookNew = context as WpfWorkbook;
                if (wpfWorkbookNew != null)
                {
                    var spread = wpfWorkbookNew.Spread;
                    if (spread == null)
                        return;
                    spread.Invalidate(false, false);
                }
            }
            else
            {
                WpfWorkbook? wpfWorkbook = changedWorksheet.Workbook as WpfWorkbook;
                if (wpfWorkbook != null)
                {
                    bool isModelIndexes = true;
                    var spread = wpfWorkbook.Spread;
                    if (spread != null)
                    {
                        // Before the controls exist there is nothing to draw, so only cached UI
                        // data is kept current. InvalidateAll wins over InvalidateLayout, which
                        // wins over Data/Layout cell processing. Cell processing happens only when
                        // context is an IRange. Theme is handled independently of those three, and
                        // the method always returns here.
                        if (!spread.ControlsCreated) // Just update UIData
                        {
                            if ((category & ActionCategory.InvalidateAll) != 0)
                            {
                                spread.Invalidate(false, false);
                            }
                            else if ((category & ActionCategory.InvalidateLayout) != 0)
                            {
                                spread.InvalidateLayout();
                            }
                            else if ((category & (ActionCategory.Data | ActionCategory.Layout)) != 0)
                            {
                                WorksheetUIData? uiData = WorksheetUIData.Get(spread, (Worksheet)changedWorksheet);
                                if (uiData != null)
                                {
                                    IRange? range = context as IRange;
                                    if (range != null)
                                    {
                                        uiData.ProcessInvalidCells(range.Row, range.Column, range.Row2, range.Column2, true);
                                    }
                                }
                            }
                            if ((category & ActionCategory.Theme) != 0)
                            {
                                spread.OnThemeChanged();
                            }
                            return;
                        }

                        // If the formula bar was the only flag requested, the work is done.
                        // Otherwise the flag is cleared so the rest of the method sees only the
                        // remaining flags. The tab strip block below follows the same pattern.
                        if ((category & ActionCategory.InvalidateFormulaBar) != 0)
                        {
                            spread.InvalidateFormulaBar();
                            if (category == ActionCategory.InvalidateFormulaBar)
                                return;
                            category &= ~ActionCategory.InvalidateFormulaBar;
                        }

                        if ((category & ActionCategory.InvalidateTabstrip) != 0)
                        {
                            spread.InvalidateTabtrip();
                            if (category == ActionCategory.InvalidateTabstrip)
                                return;
                            category &= ~ActionCategory.InvalidateTabstrip;
                        }

                        // Changes on a sheet other than the active one only matter when that sheet
                        // is a Protection sub-sheet owned by the active sheet. A whole-axis index
                        // together with InvalidateAll gives a full repaint; any other change gives
                        // a layout pass. Changes on all other non-active sheets are ignored.
                        Worksheet worksheet = wpfWorkbook.ActiveSheet;
                        if (changedWorksheet != worksheet)
                        {
                            if (changedWorksheet.Type == WorksheetType.Protection
                                && ((SubWorksheet)changedWorksheet).Owner == worksheet
                                )
                            {
                                if (row == -1 || column == -1)
                                {
                                    if ((((category & ActionCategory.InvalidateAll) != 0)))
                                    {
                                        spread.Invalidate(false, false);
                                        return;
                                    }
                                }
                                spread.InvalidateLayout();
                            }
                            return;
                        }

                        // Selection changes are applied only for a valid range, that is, row <=
                        // row2 and column <= column2. The data-validation layer is refreshed with
                        // true here and with false in the Data/Layout branch below.
                        if ((category & ActionCategory.InvalidateSelections) != 0)
                        {
                            if (row <= row2 && column <= column2)
                            {
                                OnSelectionChanged(worksheet);
                                spread.RefreshDataValidationLayer(true);
                                if ((category & ActionCategory.InvalidateLayout) != 0)
                                {
                                    spread.CheckNewDataRowSelectionChanged();
                                }
                            }
                        }
                        else if ((category & (ActionCategory.Data | ActionCategory.Layout)) != 0)
                        {
                            // Unlike the earlier branch for Spreads without controls, this uses
                            // the active worksheet, which is the same object as changedWorksheet
                            // by this point.
                            var uiData = WorksheetUIData.Get(spread, worksheet);
                            if (uiData != null)
                            {
                                IRange? range = context as IRange;
                                if (range != null)
                                {
                                    uiData.ProcessInvalidCells(range.Row, range.Column, range.Row2, range.Column2, true);
                                }
                            }
                            spread.RefreshDataValidationLayer(false);
                        }

                        // A structural repaint cancels an edit that is running on a different
                        // worksheet, without taking focus. The edit survives only when the
                        // formula-selection feature allows a range to be input.
                        if ((category & (ActionCategory.InvalidateAll | ActionCategory.InvalidateLayout)) != 0)
                        {
                            if (spread.IsEditing
                                && changedWorksheet != spread.WorkingWorksheet
                                && !spread.FormulaSelectionFeauture.InputableRange)
                            {
                                spread.StopCellEditing(cancel: true, takeFocus: false);
                            }
                        }

                        // A pending view update forces the full-repaint path. A pending layout
                        // update alone still selects updateAll, but it can end in InvalidateLayout
                        // instead of a full Invalidate.
                        bool update = spread.RequiredUpdateView;
                        bool updateLayout = update || spread.RequireUpdateLayout;

                        bool updateAll = updateLayout;
                        if (!updateAll)
                        {
                            // Only four flags decide this switch. None keeps updateAll false.
                            // InvalidateLayout alone gives updateAll only for a whole-axis index:
                            // row -1 is true, while row 3 with column 2 is false. Any other
                            // combination, such as InvalidateAll, InvalidateColumns, Theme, or
                            // InvalidateLayout together with Theme, gives updateAll true.
                            switch (category & (ActionCategory.InvalidateAll | ActionCategory.InvalidateLayout | ActionCategory.InvalidateColumns | ActionCategory.Theme))
                            {
                                case ActionCategory.None:
                                    break;
                                case ActionCategory.InvalidateLayout:
                                    updateAll = (row < 0) || (column < 0);
                                    break;
                                default:
                                    updateAll = true;
                                    break;
                            }

                            // Even a partial change needs a full update when its rows or columns
                            // touch a merge policy in the cell viewport, because merged cell
                            // positions may move.
                            if (!updateAll && (category & (ActionCategory.CommandActions | ActionCategory.InvalidateFormula | ActionCategory.InvalidateLayout | ActionCategory.Layout)) != 0)
                            {
                                LayoutData layoutData = spread.LayoutData;
                                // refresh the cell locations
                                if (layoutData.GetRowLayoutModel(Views.Spreadsheet.ViewportType.Cell).ContainsMergePolicy(row, row2)
                                    || layoutData.GetColumnLayoutModel(Views.Spreadsheet.ViewportType.Cell).ContainsMergePolicy(column, column2))
                                {
                                    updateAll = true;
                                }
                            }
                        }

                        if (updateAll)
                        {
                            // Theme also sets update, so the frozen-pane check below chooses a
                            // full Invalidate over a layout pass.
                            if ((category & ActionCategory.Theme) != 0)
                            {
                                update = true;
                                spread.OnThemeChanged();
                            }
                            // InvalidateAll refreshes the new-data row before the full repaint,
                            // then stops. No formula-bar sync is attempted on this path.
                            if ((category & ActionCategory.InvalidateAll) != 0)
                            {
                                spread.RefreshNewDataRow();
                                spread.Invalidate(false, false);
                                return;
                            }

                            // All four indexes are -1 when the whole sheet is meant. When an edit
                            // runs on another worksheet without data-validation UI or range input,
                            // ShowTooltip is called with null content.
                            if (row == -1 && row2 == -1 && column == -1 && column2 == -1)
                            {
                                // ResultSpill, ArraySpill, VolatileCellRefresh etc.
                                if (spread.DataValidationTemplate == null
                                    && spread.IsEditing
                                    && spread.WorkingWorksheet != spread.ActiveSheet
                                    && !spread.FormulaSelectionFeauture.InputableRange)
                                {
                                    spread.ShowTooltip(null, null, TooltipType.Others);
                                }
                                // InvalidateLayout alone needs only a layout pass. Anything else
                                // repaints fully, capturing while a formula range is being picked
                                // or a modeless selection is in progress, and passing whether only
                                // rendered values need redrawing.
                                if (category == ActionCategory.InvalidateLayout)
                                {
                                    spread.InvalidateLayout();
                                }
                                else
                                {
                                    bool capture = (spread.IsEditing && spread.FormulaSelectionFeauture.InputableRange)
                                        || spread.IsModelessSelecting;
                                    spread.Invalidate(capture, (category & ActionCategory.InvalidateOnlyRenderValues) != 0);
                                }

                                if ((category & (ActionCategory.InvalidateSelections | ActionCategory.CommandActions | ActionCategory.InvalidateFormula)) != 0)
                                {
                                    worksheet.View.GetActiveCell(out int activeRow, out int activeColumn);
                                    // The formula-bar check may rewrite the local indexes, which
                                    // is harmless here because they are not used afterwards.
                                    if (IsRequiresUpdateFormulaBar(spread, category, activeRow, activeColumn, ref row, ref column, ref row2, ref column2, ref isModelIndexes))
                                    {
                                        spread.SyncFormulaBar(worksheet, activeRow, activeColumn);
                                    }
                                }
                            }
                            else
                            {
                                if (!spread.ControlsCreated)
                                    return;

                                WorksheetView view = worksheet.View;
                                // With frozen panes, a change strictly inside the frozen area
                                // needs a full repaint. Example: with SplitColumn 3, column 2
                                // qualifies, while column 0 never does because of the > 0 test,
                                // and neither does column 3. Otherwise a layout pass is enough.
                                if (update
                                    || (view.FreezePanes
                                        && ((column > 0 && column < view.SplitColumn)
                                        || (row > 0 && row < view.SplitRow))))
                                {
                                    spread.Invalidate(false, false);
                                }
                                else
                                {
                                    spread.InvalidateLayout();
                                }

                                if ((category & (ActionCategory.InvalidateSelections | ActionCategory.CommandActions | ActionCategory.InvalidateFormula)) != 0)
                                {
                                    worksheet.View.GetActiveCell(out int activeRow, out int activeColumn);
                                    if (IsRequiresUpdateFormulaBar(spread, category, activeRow, activeColumn, ref row, ref column, ref row2, ref column2, ref isModelIndexes))
                                    {
                                        // The sync is queued at ContextIdle so it runs after the
                                        // layout pass just requested, reading the settled view.
                                        // The active cell indexes are captured by the lambda.
                                        spread.Dispatcher.BeginInvoke(
                                            () => spread.SyncFormulaBar(worksheet, activeRow, activeColumn),
                                            DispatcherPriority.ContextIdle);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A pure selection change repaints only the selection layer, not
                            // cells.
                            if (category == ActionCategory.InvalidateSelections)
                            {
                                if (!spread.ControlsCreated)
                                    return;

                                spread.InvalidateSelections(false);
                                worksheet.View.GetActiveCell(out int activeRow, out int activeColumn);
                                if (IsRequiresUpdateFormulaBar(spread, category, activeRow, activeColumn, ref row, ref column, ref row2, ref column2, ref isModelIndexes))
                                {
                                    spread.SyncFormulaBar(worksheet, activeRow, activeColumn);
                                }
                            }
                            else
                            {
                                if (!spread.ControlsCreated)
                                    return;

                                // When the range's end cell, with negatives clamped to 0, lies in
                                // a merged cell, such as a spill area, the end is extended to the
                                // merged cell's end. Example: an end at (4,2) inside merged
                                // (3,1)-(6,5) becomes (6,5). A -1 end is left as -1 so whole-axis
                                // meaning is kept.
                                LayoutManager manager = worksheet.LayoutManager;
                                // support spill range changes
                                if (manager.IsMergedCellAvailable()
                                    && manager.FindMergedCell(Math.Max(0, row2), Math.Max(0, column2), out Reference mergedCell))
                                {
                                    if (row2 != -1)
                                    {
                                        row2 = mergedCell.Row2;
                                    }
                                    if (column2 != -1)
                                    {
                                        column2 = mergedCell.Column2;
                                    }
                                }
                                worksheet.View.GetActiveCell(out int activeRow, out int activeColumn);
                                // The model-index range is saved before IsRequiresUpdateFormulaBar
                                // converts and pads the indexes, because the spill test below
                                // compares it with the model-index active cell.
                                int oldRow2 = row2;
                                int oldColumn2 = column2;
                                int oldRow = row;
                                int oldColumn = column;

                                bool isFormulaBarUpdateReqiured = IsRequiresUpdateFormulaBar(
                                    spread,
                                    category,
                                    activeRow, activeColumn,
                                    ref row, ref column,
                                    ref row2, ref column2,
                                    ref isModelIndexes);

                                // A range that comes out inverted after conversion has nothing
                                // visible to repaint, and the formula bar is not synced either.
                                if (row > row2 || column > column2)
                                {
                                    return;
                                }

                                // Negative model indexes mean a whole row or column. For
                                // InvalidateFormula the negative axis is widened to the full
                                // sheet: row -1 with columns 4..4 becomes rows 0..RowCount-1 and
                                // columns 4..4. Other categories repaint everything.
                                if (isModelIndexes && (row < 0 || column < 0))
                                {
                                    if (category == ActionCategory.InvalidateFormula)
                                    {
                                        spread.Invalidate(worksheet,
                                            row < 0 ? 0 : row,
                                            column < 0 ? 0 : column,
                                            row < 0 ? worksheet.RowCount - 1 : row2,
                                            column < 0 ? worksheet.ColumnCount - 1 : column2,
                                            isModelIndexes,
                                            ActionCategory.InvalidateFormula);
                                        /* e.g. cell refresh because of relative reference, or unlocked cells inside a protected sheet */
                                    }
                                    else
                                    {
                                        spread.Invalidate(false, false);
                                    }
                                }
                                else if (row >= 0 && column >= 0)
                                {
                                    // Normal case: only the given cells are repainted, and
                                    // isModelIndexes tells the Spread whether they are model or
                                    // view indexes.
                                    spread.Invalidate(worksheet, row, column, row2, column2, isModelIndexes, category);

                                    // When a formula change covers the active cell in the original
                                    // model range, that cell's dynamic-array spill range is
                                    // repainted too.
                                    if ((category & ActionCategory.InvalidateFormula) != 0
                                        && spread.ActiveSheet == worksheet
                                        && activeRow >= oldRow && oldRow2 >= activeRow
                                        && activeColumn >= oldColumn && oldColumn2 >= activeColumn)
                                    {
                                        // recalcuate the spilled range
                                        // e.g. =SEQUENCE(...)
                                        InvalidateSpilledRange(spread, worksheet, activeRow, activeColumn);
                                    }
                                }

                                // InvalidRenderCellValues changes only rendered values, so the
                                // formula bar is left alone even when the active cell is inside
                                // the range.
                                if (isFormulaBarUpdateReqiured && category != ActionCategory.InvalidRenderCellValues)
                                {
                                    spread.SyncFormulaBar(worksheet, activeRow, activeColumn);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repaints the dynamic-array range that belongs to model cell (mr, mc), if there is one. A
        /// negative Column in the returned range is turned back into an index by bitwise
        /// complement: -3 becomes 2. The repaint uses model indexes, so the Spread is passed true.
        /// </summary>
        internal void InvalidateSpilledRange(BelnoRex spread, Worksheet worksheet, int mr, int mc)
        {
            Reference spilledRange = worksheet.GetDynamicArrayRange(mr, mc, false, false);
            if (!spilledRange.IsEmpty())
            {
                bool isRowSpan = spilledRange.Column < 0;
                if (isRowSpan)
                {
                    spilledRange.Column = ~spilledRange.Column;
                }
                spread.Invalidate(worksheet, spilledRange.Row, spilledRange.Column, spilledRange.Row2, spilledRange.Column2, true, ActionCategory.InvalidateFormula);
            }
        }

        /// <summary>
        /// Returns whether the active cell lies within the changed range, meaning the formula bar
        /// needs a resync. As a side effect it rewrites the range in place. Negative axes grow to
        /// the whole sheet, model indexes become cell-viewport view indexes, isModelIndexes is
        /// cleared, and for structural categories the range is padded by one cell on each side for
        /// border lines.
        /// </summary>
        private bool IsRequiresUpdateFormulaBar(
            BelnoRex spread,
            ActionCategory category,
            int activeRow, int activeColumn,
            ref int row, ref int column,
            ref int row2, ref int column2,
            ref bool isModelIndexes)
        {
            // The ActiveCell flag always forces a sync and leaves the indexes untouched.
            if ((category & ActionCategory.ActiveCell) != 0)
            {
                return true;
            }

            if (row > row2 || column > column2)
            {
                return false;
            }

            bool active;
            LayoutData layoutData = spread.LayoutData;
            LayoutModel columnModel = layoutData.GetColumnLayoutModel(Views.Spreadsheet.ViewportType.Cell);
            LayoutModel rowModel = layoutData.GetRowLayoutModel(Views.Spreadsheet.ViewportType.Cell);
            // Row -1 means all rows, so the active row counts as inside and the row conversion is
            // skipped. Other negative rows are widened to 0..RowCount-1 before conversion.
            if (row != -1)
            {
                active = row <= activeRow && (activeRow <= row2);
                if (row < 0)
                {
                    row = 0;
                    row2 = spread.ActiveSheet.RowCount - 1;
                }

                if (column < 0)
                {
                    column = 0;
                    column2 = spread.ActiveSheet.ColumnCount - 1;
                }

                isModelIndexes = false;

                // When the row conversion returns false and the active cell is not a formula-bar
                // cell, the columns are still converted so the caller gets view indexes on both
                // axes, and the result is false.
                if (!rowModel.GetViewIndexes(ref row, ref row2)
                    && !spread.IsFormulaBarCell(activeRow, activeColumn))
                {
                    columnModel.GetViewIndexes(ref column, ref column2);
                    return false;
                }
            }
            else
            {
                active = true;
            }

            // Conversion can leave an inverted row range, which means nothing to repaint.
            if (row > row2)
            {
                return false;
            }

            // Border lines are drawn by neighbouring cells, so structural changes grow the view
            // range by one row each way, kept within 0..rowModel.Count-1. Example: rows 5..7
            // become 4..8, while row 0 stays 0.
            if (!isModelIndexes && (category & (ActionCategory.CommandActions | ActionCategory.InvalidateRows | ActionCategory.InvalidateFormula | ActionCategory.Layout)) != 0)
            {
                // Need the border lines
                if (row > 0)
                {
                    row--;
                }

                if (row2 < rowModel.Count - 1)
                {
                    row2++;
                }
            }

            // Column -1 leaves active unchanged and skips conversion. Otherwise the active column
            // must also fall within the range.
            if (column != -1)
            {
                if (!(column <= activeColumn && activeColumn <= column2))
                {
                    active = false;
                }

                // If the row block was skipped because row was -1, rows become the whole sheet
                // here in model indexes. The row view conversion has already run or been skipped.
                if (row < 0)
                {
                    row = 0;
                    row2 = spread.ActiveSheet.RowCount - 1;
                }

                if (column < 0)
                {
                    column = 0;
                    column2 = spread.ActiveSheet.ColumnCount - 1;
                }

                isModelIndexes = false;

                if (!columnModel.GetViewIndexes(ref column, ref column2)
                    && !spread.IsFormulaBarCell(activeRow, activeColumn))
                {
                    return false;
                }
            }

            // Same one-cell padding for columns, kept within columnModel.Count. It applies only
            // once some conversion has happened.
            if (!isModelIndexes && (category & (ActionCategory.CommandActions | ActionCategory.InvalidateRows | ActionCategory.InvalidateFormula | ActionCategory.Layout)) != 0)
            {
                // Need the border lines
                if (column > 0)
                {
                    column--;
                }

                if (column2 < columnModel.Count - 1)
                {
                    column2++;
                }
            }

            return active;
        }

        /// <summary>
        /// Moving the active cell only repaints selection visuals; the row and column are not used.
        /// </summary>
        protected override void OnActiveCellChanged(IWorksheet worksheet, int row, int column)
        {
            WpfWorkbook? wpfWorkbook = worksheet.Workbook as WpfWorkbook;
            if (wpfWorkbook != null)
            {
                var spread = wpfWorkbook.Spread;
                if (spread != null)
                {
                    spread.InvalidateSelections(false);
                }
            }
        }

        /// <summary>
        /// The third argument lets Get create the UI data if needed, so the cells can be marked.
        /// The result is true only when a Spread exists to handle it.
        /// </summary>
        protected sealed override bool CircleInvalid(IWorksheet worksheet, CellReference[] invalidCells)
        {
            WpfWorkbook? wpfWorkbook = worksheet.Workbook as WpfWorkbook;
            if (wpfWorkbook != null)
            {
                var spread = wpfWorkbook.Spread;
                if (spread != null)
                {
                    var uiData = WorksheetUIData.Get(spread, (Worksheet)worksheet, true);
                    uiData.CircleInvalid(invalidCells);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This view supplies no cell type for any type. The null-forgiving operator silences the
        /// nullable warning.
        /// </summary>
        protected sealed override ICellType GenerateCellType(Type type)
        {
            return null!;
        }

        /// <summary>
        /// Any IEnumerable counts as a usable data source, strings included, since string
        /// implements IEnumerable.
        /// </summary>
        protected sealed override bool ResolveDataSource(object? source)
        {
            if (source is IEnumerable enumerable)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Non-enumerable sources give null. Enumerable ones go through the list conversion below.
        /// </summary>
        protected sealed override IList? GetSourceCollectionList(object? source)
        {
            if (source is IEnumerable convertSource)
            {
                return InitilizeSourceCollectionList(convertSource);
            }
            return null;
        }

        /// <summary>
        /// An IList is returned as is, so later changes to it are seen. An IListSource supplies its
        /// own list. Anything else is copied into a new List, and WPF's
        /// CollectionView.NewItemPlaceholder entries are skipped so the add-new row placeholder
        /// never becomes data.
        /// </summary>
        private IList InitilizeSourceCollectionList(IEnumerable source)
        {
            if (source is IList list)
            {
                return list;
            }
            if (source is IListSource listSource)
            {
                return listSource.GetList();
            }
            else
            {
                var temp = new List<object?>();
                IEnumerable? original;
                // An ICollection is first copied into an array, so the enumeration below runs over
                // that copy.
                if (source is ICollection sourceCollection)
                {
                    var array = new object?[sourceCollection.Count];
                    sourceCollection.CopyTo(array, 0);
                    original = array;
                }
                else
                    original = source;

                var enumerator = original.GetEnumerator();
                if (enumerator != null)
                {
                    while (enumerator.MoveNext())
                    {
                        var item = enumerator.Current;
                        if (item != CollectionView.NewItemPlaceholder)
                        {
                            temp.Add(item);
                        }
                    }
                }
                return temp;
            }
        }

        /// <summary>
        /// With an IEditableCollectionView the item is added and committed at once. Otherwise an
        /// instance of ItemType is created, which needs a public parameterless constructor.
        /// Failures in either path are swallowed, leaving null. Handlers of DataItemCreated may
        /// then replace the item, and the result reports whether a non-null item exists.
        /// </summary>
        protected sealed override bool AddNewItem(Worksheet worksheet, out object newItem)
        {
            newItem = null!;
            DataManager dataManager = worksheet.DataManager;
            object dataSource = dataManager.DataSource!;
            IEditableCollectionView? view = dataSource as IEditableCollectionView;
            if (view != null)
            {
                try
                {
                    newItem = view.AddNew()!;
                    view.CommitNew();
                }
                catch { }
            }
            else
            {
                try
                {
                    newItem = Activator.CreateInstance(dataManager.ItemType)!;
                }
                catch { }
            }
            WpfWorkbook? wpfWorkbook = worksheet.Workbook as WpfWorkbook;
            if (wpfWorkbook != null)
            {
                var spread = wpfWorkbook.Spread;
                DataItemCreatedEventArgs arg = new DataItemCreatedEventArgs(spread, newItem);
                spread.RaiseEvent(arg);
                newItem = arg.DataItem;
            }
            return newItem != null;
        }

        /// <summary>
        /// Shape repaints run only after the controls are created. They visit every pane in the
        /// vertical-by-horizontal pane grid: a given shape is invalidated on its own, while a null
        /// shape refreshes the whole shapes layer of each viewport.
        /// </summary>
        protected override void Invalidate(Worksheet worksheet, DrawingObject? shape)
        {
            WpfWorkbook? workbook = worksheet.Workbook as WpfWorkbook;
            if (workbook != null)
            {
                BelnoRex spread = workbook.Spread;
                if (spread.ControlsCreated)
                {
                    if (shape != null)
                    {
                        var layoutManager = worksheet.LayoutManager;
                        int verticalCount = layoutManager.GetVerticalPaneCount();
                        int horizontalCount = layoutManager.GetHorizontalPaneCount();
                        for (int row = 0; row < verticalCount; row++)
                        {
                            for (int column = 0; column < horizontalCount; column++)
                            {
                                SpreadsheetPane pane = (SpreadsheetPane)spread.GetPane(row, column);
                                pane.InvalidateDrawingObject(shape);
                            }
                        }
                    }
                    else
                    {
                        var layoutManager = worksheet.LayoutManager;
                        int verticalCount = layoutManager.GetVerticalPaneCount();
                        int horizontalCount = layoutManager.GetHorizontalPaneCount();
                        for (int row = 0; row < verticalCount; row++)
                        {
                            for (int column = 0; column < horizontalCount; column++)
                            {
                                SpreadsheetPane spreadsheetPane = (SpreadsheetPane)spread.GetPane(row, column);
                                spreadsheetPane.Viewport.ShapesLayer.Refresh();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Failed commands change nothing. A select command applies its selections directly to the
        /// view. Insert and Add find the cell to reveal. Other commands may repaint selections. A
        /// scroll and a clipboard handoff follow when needed.
        /// </summary>
        protected override void OnExecutedCommand(ref CommandResult result)
        {
            if (!result.Success)
                return;

            bool isNew = false;
            bool scrollToCell = false;
            WpfWorksheet? worksheet = null;
            int row = 0, column = 0;
            Reference range;
            switch (result.CommandAction)
            {
                case CommandActions.Select:
                case CommandActions.SelectAndScroll:
                    {
                        // With no selections the command has nothing to apply.
                        int count = result.SelectionLength;
                        if (count <= 0)
                            break;

                        worksheet = result.Worksheet as WpfWorksheet;
                        if (worksheet == null)
                            break;

                        WorksheetView view = worksheet.View;
                        view.ClearSelections();
                        for (int i = 0; i < count; i++)
                        {
                            range = result.GetSelection(i);
                            view.AddSelection(range.Row, range.Column, range.Row2, range.Column2);
                        }
                        // An empty active cell falls back to the top-left cell of the last
                        // selection, so a selection of (3,2)-(8,5) puts the active cell at (3,2).
                        var activeCell = result.ActiveCell;
                        if (activeCell.IsEmpty())
                        {
                            range = result.GetSelection(count - 1);
                            row = range.Row;
                            column = range.Column;
                        }
                        else
                        {
                            row = activeCell.Row;
                            column = activeCell.Column;
                        }

                        // The viewport is not moved here. Scrolling, when the command asks for it,
                        // happens after the switch.
                        view.SetActiveCell(row, column, moveViewport: false, false);
                        OnActiveCellChanged(worksheet, row, column);

                        BelnoRex spread = ((WpfWorkbook)worksheet.Workbook!).Spread;
                        // Selecting on a sheet that is not shown switches the Spread to it,
                        // repainting and clearing the new-row selection first.
                        if (spread.ActiveSheet != worksheet)
                        {
                            spread.Invalidate(false, false);
                            spread.IsNewRowSelected = false;
                            worksheet.Activate();
                        }

                        OnSelectionChanged(worksheet);
                        spread.FormulaBar?.UpdateCellText();

                        if (spread.ControlsCreated)
                        {
                            worksheet.LayoutManager.GetActivePane(out int paneRow, out int paneColumn);
                            SpreadsheetPane? pane = (SpreadsheetPane)spread.GetPane(paneRow, paneColumn);
                            // Volatile cells are refreshed only when the command asks. The hover
                            // layer then updates from the current mouse position relative to the
                            // viewport.
                            if (result.TriggerVolatileCells)
                            {
                                pane.RefreshVolatileCells();
                            }

                            if (pane != null)
                            {
                                var vp = pane.Viewport;
                                vp.HoverCellLayer?.UpdateHoverCell(Mouse.GetPosition(vp), true);
                            }
                        }
                        // Layout is brought up to date first so the scroll below works on current
                        // geometry.
                        if (result.CommandAction == CommandActions.SelectAndScroll)
                        {
                            spread.UpdateLayout();
                            scrollToCell = true;
                        }
                        break;
                    }
                case CommandActions.Insert:
                case CommandActions.Add:
                    {
                        // Insert scrolls with ScrollMode.TwoStep and Add with ScrollMode.OneStep.
                        // Both reveal the active cell from the result or the view.
                        isNew = result.CommandAction == CommandActions.Insert;
                        worksheet = result.Worksheet as WpfWorksheet;
                        BelnoRex spread = ((WpfWorkbook)worksheet!.Workbook!).Spread;
                        if (spread.ActiveSheet != worksheet)
                        {
                            worksheet.Activate();
                        }

                        int selectionCount = result.SelectionLength;
                        if (selectionCount > 0)
                        {
                            CellReference activeCell = result.ActiveCell;
                            if (activeCell.IsEmpty())
                            {
                                range = result.GetSelection(selectionCount - 1);
                                row = range.Row;
                                column = range.Column;
                            }
                            else
                            {
                                row = activeCell.Row;
                                column = activeCell.Column;
                            }
                        }
                        else
                        {
                            WorksheetView view = worksheet.View;
                            view.GetActiveCell(out row, out column);
                        }
                        scrollToCell = true;
                        break;
                    }

                default:
                    {
                        // Other commands only repaint selections, and only when their category
                        // asks for it.
                        ActionCategory category = result.ActionCategory;
                        if ((category & ActionCategory.InvalidateSelections) != 0)
                        {
                            worksheet = result.Worksheet as WpfWorksheet;
                            BelnoRex spread = ((WpfWorkbook)worksheet!.Workbook!).Spread;
                            spread.InvalidateSelections(false);
                        }
                    }
                    break;
            }

            // A missing layout is forced before scrolling. A viewport whose Row is -2 has its rows
            // and columns recomputed from its render size first.
            if (scrollToCell && worksheet != null)
            {
                BelnoRex spread = ((WpfWorkbook)worksheet.Workbook!).Spread;
                if (!spread.ControlsCreated)
                {
                    spread.UpdateLayout();
                }
                worksheet.LayoutManager.GetActivePane(out int paneRow, out int paneColumn);
                SpreadsheetPane? pane = (SpreadsheetPane)spread.GetPane(paneRow, paneColumn);
                if (pane != null)
                {
                    var viewport = pane.Viewport;
                    if (viewport.Row == -2)
                    {
                        viewport.UpdateRowColumn(viewport.RenderSize);
                    }
                    spread.ScrollToCell(paneRow, paneColumn, row, column, isNew ? ScrollMode.TwoStep : ScrollMode.OneStep, false, false);
                }
                else
                {
                    // Without a pane, the pane's first row or column is set directly, skipping the
                    // frozen axes. Example: with SplitRow 2, row 1 does not scroll vertically. A
                    // value that already matches is not set again.
                    LayoutManager layoutManager = worksheet.LayoutManager;
                    bool scrollColumn = column >= 0;
                    bool scrollRow = row >= 0;
                    WorksheetView view = worksheet.View;
                    if (view.FreezePanes)
                    {
                        if (row < view.SplitRow)
                        {
                            scrollRow = false;
                        }
                        if (column < view.SplitColumn)
                        {
                            scrollColumn = false;
                        }
                    }
                    if (scrollColumn && column != layoutManager.GetPaneColumn(paneColumn))
                    {
                        layoutManager.SetPaneColumn(paneColumn, column);
                    }
                    if (scrollRow && row != layoutManager.GetPaneRow(paneRow))
                    {
                        layoutManager.SetPaneRow(paneRow, row);
                    }
                }
            }

            // Only the first copying range is used. Invoke is synchronous, so clipboard copying
            // has started on the Spread's dispatcher before this method returns.
            if (result.CopyingRanges.Length > 0)
            {
                var copyingRange = result.CopyingRanges[0];
                if (copyingRange.Worksheet != null)
                {
                    var copyingWorksheet = (WpfWorksheet)copyingRange.Worksheet;
                    var spread = ((WpfWorkbook)copyingWorksheet.Workbook!).Spread;
                    bool cutting = result.IsCutting;
                    spread.Dispatcher.Invoke(() => spread.StartClipboardCopyingWorksheet(copyingWorksheet, copyingRange.Range, cutting), DispatcherPriority.ContextIdle);
                }
            }
        }

        protected override bool ResolveImageData(IMedia media, out int width, out int height)
        {
            // Any failure to decode the media as a bitmap is swallowed and reported as false with
            // a size of 0x0.
            try
            {
                var image = ControlUIHelper.GetBitmapImage(media.Data!);
                width = image.PixelWidth;
                height = image.PixelHeight;
                return true;
            }
            catch { }
            width = height = 0;
            return false;
        }

        protected override Stream? ResolveImageData(string path)
        {
            // The base resolver is tried first. Only when it gives null is the path looked up as a
            // WPF application resource URI. Exceptions from that lookup, including one for a path
            // that could not be parsed, are swallowed and null is returned.
            Stream? stream = base.ResolveImageData(path);
            if (stream == null)
            {
                if (!string.IsNullOrEmpty(path))
                {
                    Uri? uri;
                    Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out uri);
                    try
                    {
                        var info = Application.GetResourceStream(uri!);
                        if (info != null)
                            return info.Stream;
                    }
                    catch { }
                }
            }
            return stream;
        }

        /// <summary>
        /// Always saves in the fixed Open XML format, with _preventUpdateRibbon raised for the
        /// duration of the save.
        /// </summary>
        internal void SaveAs(Stream data, Workbook workbook, ExportContext exportContext)
        {
            _preventUpdateRibbon = true;
            workbook.SaveAs(data, FileFormat.OpenXmlExcel2024, exportContext: exportContext);
            _preventUpdateRibbon = false;
        }
    }
}
