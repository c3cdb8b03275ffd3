/*
 * Handles keyboard movement and cell editing for the spreadsheet control. CellNavigation works out
 * where a one-cell step (Enter, Shift+Enter, Tab, Shift+Tab) or a jump lands. It counts only rows
 * and columns shown in the cell viewport's layout models and moves the result onto the top-left of
 * any merged cell. BelnoRex applies this to the active sheet, and arrow keys use it to pick
 * references into a formula being typed. The partial class also records which pane, cell and
 * editor control are in use while editing. It starts and stops editing through the active pane,
 * keeps the formula bar on the active cell, and turns the tab strip, split bars and splitter on or
 * off around editing. SetEditingControl fills the editing state, StopCellEditing reads it, and
 * ClearEditingVariables empties it after a stop that is not cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO.Packaging;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using GrapeCity.CalcEngine;
using GrapeCity.Common;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Automation;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Printing.Interactive;
using GrapeCity.Wpf.SpreadSheet.Properties;
using GrapeCity.Wpf.SpreadSheet.Resources;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Utilities;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using Reference = GrapeCity.Spreadsheet.Reference;
using WpfBinding = System.Windows.Data.Binding;
using WpfControl = System.Windows.Controls.Control;
using WpfDataFormats = System.Windows.DataFormats;
using WpfDataObject = System.Windows.DataObject;
using WpfDragDrop = System.Windows.DragDrop;
using WpfKeyboard = System.Windows.Input.Keyboard;
using WpfKeyEventArgs = System.Windows.Input.KeyEventArgs;
using WpfKeyEventHandler = System.Windows.Input.KeyEventHandler;
using WpfMessageBox = System.Windows.MessageBox;
using WpfMouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using WpfMouseButtonEventHandler = System.Windows.Input.MouseButtonEventHandler;
using WpfMouseEventArgs = System.Windows.Input.MouseEventArgs;
using WpfMouseEventHandler = System.Windows.Input.MouseEventHandler;
using WpfPrintQueue = System.Printing.PrintQueue;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using System.Windows.Media.Effects;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The control's step rules over a sheet and its layout, apart from the control.
    /// </summary>
    internal static class CellNavigation
    {
        /// <summary>
        /// Works out the cell a move lands on. With nextCell true it takes one step from (baseRow,
        /// baseCol) in the given direction, counting only shown rows or columns and stepping over
        /// merged cells. With nextCell false it jumps along the base row or column, guided by the
        /// sheet's next and previous non-empty searches. It returns RangeReference.Empty when the
        /// move cannot happen. Otherwise the result is a single cell, moved onto the top-left of
        /// any merge, that keeps the range's top-left relation.
        /// </summary>
        internal static RangeReference AdjustRangeReference(Worksheet viewSource, LayoutData layoutData, Direction direction, RangeReference range, int baseRow, int baseCol, bool nextCell, bool isFormula = true)
        {
            // An empty range has no position to move from, so nothing is moved.
            if (range.IsEmpty())
            {
                return RangeReference.Empty;
            }
            // The move starts from the range's top-left. A -1 row or column in the range is
            // replaced below by the first shown index.
            int newRow = range.Row;
            int newCol = range.Column;

            // With neither a base row nor a base column there is no anchor to step from. With only
            // one missing, that axis starts from 0.
            if (baseRow == -1 && baseCol == -1)
            {
                return RangeReference.Empty;
            }
            if (baseRow == -1)
            {
                baseRow = 0;
            }
            if (baseCol == -1)
            {
                baseCol = 0;
            }
            // These layout models map between model indexes (sheet rows and columns) and view
            // indexes (the shown order, without hidden ones). Every step below is counted in view
            // indexes and then turned back into model indexes.
            LayoutModel layoutModelColumn = layoutData.GetColumnLayoutModel(ViewportType.Cell);
            LayoutModel layoutModelRow = layoutData.GetRowLayoutModel(ViewportType.Cell);

            if (newRow == -1)
            {
                // If no rows are shown, this falls back to the sheet's last row. Otherwise it uses
                // the model index of the first shown row. For example, with rows 0 to 2 hidden,
                // view 0 maps to model row 3.
                newRow = layoutModelRow.Count == 0 ? viewSource.RowCount - 1 : layoutModelRow.GetModelIndex(0);
            }
            if (newCol == -1)
            {
                newCol = layoutModelColumn.Count == 0 ? viewSource.ColumnCount - 1: layoutModelColumn.GetModelIndex(0);
            }

            int index = 0;

            if (nextCell)
            {
                // These start at the current position. Each case overwrites the axis it moves
                // along, and the other axis only when the landing cell is part of a merge.
                int newRowOrigin = newRow;
                int newColOrigin = newCol;

                switch (direction)
                {
                    // Key Enter
                    case Direction.Down:
                        // Down steps from the bottom row of a merge that contains the base cell,
                        // so the step leaves the merge. For a base cell in a merge over rows 4 to
                        // 6, the search starts at row 6 and lands on row 7 if it is shown.
                        if (viewSource.LayoutManager.FindMergedCell(baseRow, baseCol, out Reference r3))
                        {
                            index = layoutModelRow.GetViewIndex(r3.Row2);
                        }
                        else
                        {
                            index = layoutModelRow.GetViewIndex(baseRow);
                        }

                        // The code reads a negative view index as the complement of the view
                        // position of the next shown row. That row is already below the hidden
                        // base row, so it is taken as it is. A shown base row needs the increment
                        // instead.
                        if (index < 0)
                        {
                            index = ~index;
                        }
                        else
                        {
                            index++;
                        }

                        // There is still a shown row below. If it is covered by a merge in the
                        // base column, it lands on that merge's top-left, unless the merge is the
                        // one being left.
                        if (index < layoutModelRow.Count)
                        {
                            newRowOrigin = layoutData.GetRowLayoutModel(ViewportType.Cell).GetModelIndex(index);
                            if (viewSource.LayoutManager.FindMergedCell(newRowOrigin, baseCol, out Reference r2))
                            {
                                // The landing row is in the same merge as the base cell, which
                                // happens when Down started from a hidden row inside it. The step
                                // then goes to the row just past the merge's bottom.
                                if (viewSource.LayoutManager.FindMergedCell(baseRow, baseCol, out Reference r1) &&
                                    r2.Row == r1.Row)
                                {
                                    newRowOrigin = r2.Row2 + 1;
                                }
                                else
                                {
                                    newRowOrigin = r2.Row;
                                    newColOrigin = r2.Column;
                                }
                            }
                            else
                            {
                                // The row is not merged, so the column goes back to the base
                                // column, which can differ from the range's column.
                                newColOrigin = baseCol;
                            }
                        }
                        else if (viewSource.IsBindingData())
                        {
                            if (isFormula)
                            {
                                return RangeReference.Empty;
                            }
                            else
                            {
                                var dataManager = viewSource.DataManager;
                                if (dataManager.DataAllowAddNew && dataManager.NewRowPosition == NewRowPosition.Bottom)
                                {
                                    newRowOrigin = 2147483646;
                                }
                            }
                        }
                        else
                        {
                            // On an unbound sheet, Down from the last shown row does not move.
                            return RangeReference.Empty;
                        }
                        break;
                    // Key Shift + Enter
                    case Direction.Up:
                        // Up steps from the base row itself, not from the top of a merge. The
                        // merge checks below then move past the merge.
                        index = layoutModelRow.GetViewIndex(baseRow);
                        if (index < 0)
                        {
                            index = ~index;
                        }
                        // At the first shown row, the index stays 0 only when the range has no row
                        // with more than one shown row, or the range spans several rows. In every
                        // other case it becomes -1, so the move is refused.
                        if (index == 0)
                        {
                            if (!((range.Row == -1 && layoutModelRow.Count > 1)
                                || range.Row < range.Row2))
                            {
                                index--;
                            }
                        }
                        else
                        {
                            // For a hidden base row the complement points at the next shown row
                            // below, so one less is the shown row above. For a shown base row it
                            // is simply the row above.
                            index--;
                        }

                        if (index >= 0)
                        {
                            newRowOrigin = layoutData.GetRowLayoutModel(ViewportType.Cell).GetModelIndex(index);
                            // If the landing row falls in the base cell's own merge, the step goes
                            // to the row above the merge's top, or stays on the base row when the
                            // merge starts at row 0. If it falls in a different merge, it goes to
                            // that merge's top-left.
                            if (viewSource.LayoutManager.FindMergedCell(newRowOrigin, baseCol, out Reference r1))
                            {
                                if (viewSource.LayoutManager.FindMergedCell(baseRow, baseCol, out Reference r2)
                                    && r1.Row == r2.Row)
                                {
                                    if (r1.Row > 0)
                                    {
                                        newRowOrigin = r1.Row - 1;
                                    }
                                    else
                                    {
                                        newRowOrigin = baseRow;
                                    }
                                }
                                else
                                {
                                    newRowOrigin = r1.Row;
                                    newColOrigin = r1.Column;
                                }
                            }
                            else
                            {
                                newColOrigin = baseCol;
                            }
                        }
                        else
                        {
                            return RangeReference.Empty;
                        }
                        break;
                    // Key Shift + Tab
                    case Direction.Left:
                        // A formula edit on row 2147483646 (the new-row number used above) does
                        // not move sideways.
                        if (isFormula && baseRow == 2147483646)
                        {
                            return RangeReference.Empty;
                        }

                        // Left has the same complement handling as Up. A hidden base column
                        // resolves to the shown column on its right, and the decrement then gives
                        // the shown column on the left.
                        index = layoutModelColumn.GetViewIndex(baseCol);
                        if (index < 0)
                        {
                            index = ~index;
                        }
                        index--;
                        if (index >= 0)
                        {
                            newColOrigin = layoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(index);
                            // Merges are treated as in Up, but along columns. A step inside the
                            // base cell's own merge jumps to the column before the merge. A step
                            // into another merge moves to that merge's top-left.
                            if (viewSource.LayoutManager.FindMergedCell(baseRow, newColOrigin, out Reference r1))
                            {
                                if (viewSource.LayoutManager.FindMergedCell(baseRow, baseCol, out Reference r2) &&
                                    r1.Column == r2.Column)
                                {
                                    if (r1.Column > 0)
                                    {
                                        newColOrigin = r1.Column - 1;
                                    }
                                    else
                                    {
                                        newColOrigin = baseCol;
                                    }
                                }
                                else
                                {
                                    newRowOrigin = r1.Row;
                                    newColOrigin = r1.Column;
                                }
                            }
                            else
                            {
                                // Without a merge, the row goes back to the base row, because the
                                // range's row may differ from it.
                                newRowOrigin = baseRow;
                            }
                        }
                        else
                        {
                            return RangeReference.Empty;
                        }
                        break;
                    // Key Tab
                    case Direction.Right:
                        if (isFormula && baseRow == 2147483646)
                        {
                            return RangeReference.Empty;
                        }

                        // Like Down, Tab starts from the rightmost column of a merge that contains
                        // the base cell, so one step leaves the whole merge.
                        if (viewSource.LayoutManager.FindMergedCell(baseRow, baseCol,
                            out Reference r4))
                        {
                            index = layoutModelColumn.GetViewIndex(r4.Column2);
                        }
                        else
                        {
                            index = layoutModelColumn.GetViewIndex(baseCol);
                        }

                        if (index < 0)
                        {
                            index = ~index;
                        }
                        else
                        {
                            index++;
                        }
                        // Past the last shown column, Tab does not wrap to the next row. The move
                        // is refused instead.
                        if (index < layoutModelColumn.Count)
                        {
                            newColOrigin = layoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(index);
                            // A landing column inside the base cell's own merge becomes the column
                            // after that merge. One inside another merge becomes that merge's
                            // top-left.
                            if (viewSource.LayoutManager.FindMergedCell(baseRow, newColOrigin, out Reference r2))
                            {
                                if (viewSource.LayoutManager.FindMergedCell(baseRow, baseCol, out Reference r1) &&
                                    r2.Column == r1.Column)
                                {
                                    newColOrigin = r2.Column + 1;
                                }
                                else
                                {
                                    newRowOrigin = r2.Row;
                                    newColOrigin = r2.Column;
                                }
                            }
                            else
                            {
                                newRowOrigin = baseRow;
                            }
                        }
                        else
                        {
                            return RangeReference.Empty;
                        }
                        break;
                    default:
                        break;
                }

                // The result of the step replaces the start position. The merge snap at the end
                // still applies.
                newRow = newRowOrigin;
                newCol = newColOrigin;
            }
            else
            {
                // The jump branch moves only along the base row or the base column. Every search
                // returns a model index, which is then checked against the layout so the result is
                // a shown cell.
                switch (direction)
                {
                    case Direction.Left:
                        {
                            // Whether the start cell holds a value is passed to the first search.
                            // Later searches inside the inner loop pass false.
                            var isNotBlanck = viewSource.GetValue(baseRow, baseCol) != null;
                            int columnOrigin = baseCol;

                            // This loop repeats while a search lands on a hidden column, each time
                            // moving the start nearer to a shown column.
                            while (true)
                            {
                                var columnOrigin2 = columnOrigin;
                                columnOrigin = viewSource.PreviousNonEmptyColumnInRow(baseRow, columnOrigin, isNotBlanck, false);

                                bool found = false;
                                bool stepBack = false;
                                while (true)
                                {
                                    // No non-empty column was found to the left, so the jump stops
                                    // at the first shown column.
                                    if (columnOrigin < 0)
                                    {
                                        columnOrigin = layoutModelColumn.GetModelIndex(0);
                                        found = true;
                                        break;
                                    }

                                    // The found column is shown, so it is the result.
                                    index = layoutModelColumn.GetViewIndex(columnOrigin);
                                    if (index >= 0)
                                    {
                                        found = true;
                                        break;
                                    }

                                    // The found column is hidden. index is the view position of
                                    // the next shown column to its right, and index2 is the
                                    // start's view position. For example, with columns 0, 1, 4 and
                                    // 5 shown, a start at 5 and a hit at 3: index is 2 (column 4)
                                    // and index2 is 3. Since index2 is greater than index, column
                                    // 4 becomes the candidate below.
                                    index = ~index;
                                    var index2 = layoutModelColumn.GetViewIndex(columnOrigin2);
                                    if (index2 < 0) index2 = ~index2;
                                    // No shown column lies between the hidden hit and the start,
                                    // so the outer loop steps back past the hidden block.
                                    if (index2 <= index)
                                    {
                                        stepBack = true;
                                        break;
                                    }

                                    columnOrigin2 = layoutModelColumn.GetModelIndex(index);
                                    // The candidate column after the hidden hit holds a value, or
                                    // no search to the left can continue, so the candidate is
                                    // kept. Otherwise the search goes on leftward.
                                    if (columnOrigin <= 0 || !viewSource.IsEmpty(baseRow, columnOrigin2))
                                        break;

                                    columnOrigin = viewSource.PreviousNonEmptyColumnInRow(baseRow, columnOrigin, false, false);
                                }

                                if (found)
                                    break;

                                // The inner loop stopped on a filled candidate, so that shown
                                // column is the result.
                                if (!stepBack)
                                {
                                    columnOrigin = columnOrigin2;
                                    break;
                                }

                                // The step back goes to the shown column before the hidden block.
                                // If there is none, the jump stops at the first shown column.
                                index--;
                                if (index < 0)
                                {
                                    columnOrigin = layoutModelColumn.GetModelIndex(0);
                                    break;
                                }

                                // The search restarts one column past that shown column, so the
                                // next leftward search can reach it.
                                columnOrigin = layoutModelColumn.GetModelIndex(index) + 1;
                            }

                            newRow = baseRow;
                            newCol = columnOrigin;
                            break;
                        }

                    case Direction.Right:
                        {
                            // Right mirrors Left, using the forward search. It has no inner loop,
                            // and `continue` repeats the outer search from an adjusted start.
                            var isNotBlanck = viewSource.GetValue(baseRow, baseCol) != null;
                            int columnOrigin = baseCol;

                            while (true)
                            {
                                var columnOrigin2 = columnOrigin;
                                columnOrigin = viewSource.NextNonEmptyColumnInRow(baseRow, columnOrigin, isNotBlanck);

                                // No non-empty column was found to the right, so the jump stops at
                                // the last shown column.
                                if (columnOrigin < 0)
                                {
                                    columnOrigin = layoutModelColumn.GetModelIndex(layoutModelColumn.Count - 1);
                                    break;
                                }

                                index = layoutModelColumn.GetViewIndex(columnOrigin);
                                if (index >= 0)
                                    break;

                                index = ~index;
                                // Past the last shown column, the result is also the last shown
                                // column.
                                if (index >= layoutModelColumn.Count)
                                {
                                    columnOrigin = layoutModelColumn.GetModelIndex(layoutModelColumn.Count - 1);
                                    break;
                                }

                                // For a hidden start, the complement minus one gives the shown
                                // column before it. If no shown column lies between the start and
                                // the hidden hit, the search restarts just before the next shown
                                // column. For example, with columns 0, 1, 4 and 5 shown, a start
                                // at 1 and a hit at 3: index is 2 and index2 is 1, so the next
                                // search starts from column 3.
                                var index2 = layoutModelColumn.GetViewIndex(columnOrigin2);
                                if (index2 < 0) index2 = ~index2 - 1;
                                if (index - 1 <= index2)
                                {
                                    columnOrigin = layoutModelColumn.GetModelIndex(index) - 1;
                                    continue;
                                }
                                else
                                {
                                    columnOrigin2 = layoutModelColumn.GetModelIndex(index - 1);
                                    // The shown column before the hidden hit is on or left of the
                                    // base column, or it is empty. In that case the jump moves to
                                    // the shown column after the hit, and keeps searching if that
                                    // column is empty. Otherwise the filled column before the
                                    // hidden block is the result.
                                    if (columnOrigin2 <= baseCol || viewSource.IsEmpty(baseRow, columnOrigin2))
                                    {
                                        columnOrigin = layoutModelColumn.GetModelIndex(index);
                                        if (viewSource.IsEmpty(baseRow, columnOrigin))
                                            continue;
                                    }
                                    else
                                    {
                                        columnOrigin = columnOrigin2;
                                    }
                                }

                                break;
                            }

                            newRow = baseRow;
                            newCol = columnOrigin;
                            break;

                        }
                    case Direction.Down:
                        {
                            // The base row may be 2147483646, past RowCount, so it is checked
                            // before reading a value.
                            var isNotBlanck = baseRow < viewSource.RowCount && viewSource.GetValue(baseRow, baseCol) != null;
                            int rowOrigin = baseRow;

                            while (true)
                            {
                                var rowOrigin2 = rowOrigin;
                                rowOrigin = viewSource.NextNonEmptyRowInColumn(baseCol, rowOrigin, isNotBlanck);

                                if (rowOrigin < 0)
                                {
                                    // Down mirrors Right along rows. Running out of non-empty
                                    // rows, or passing the last shown row, ends on the last shown
                                    // row.
                                    rowOrigin = layoutModelRow.GetModelIndex(layoutModelRow.Count - 1);
                                    break;
                                }

                                index = layoutModelRow.GetViewIndex(rowOrigin);
                                if (index >= 0)
                                    break;

                                index = ~index;
                                if (index >= layoutModelRow.Count)
                                {
                                    rowOrigin = layoutModelRow.GetModelIndex(layoutModelRow.Count - 1);
                                    break;
                                }

                                var index2 = layoutModelRow.GetViewIndex(rowOrigin2);
                                if (index2 < 0) index2 = ~index2 - 1;
                                // No shown row lies between the start and the hidden hit, so the
                                // search restarts just before the next shown row.
                                if (index - 1 <= index2)
                                {
                                    rowOrigin = layoutModelRow.GetModelIndex(index) - 1;
                                    continue;
                                }
                                else
                                {
                                    rowOrigin2 = layoutModelRow.GetModelIndex(index - 1);
                                    // An empty or earlier shown row before the hidden hit means
                                    // the jump moves to the shown row after it. A filled one ends
                                    // the jump there.
                                    if (rowOrigin2 <= baseRow || viewSource.IsEmpty(rowOrigin2, baseCol))
                                    {
                                        rowOrigin = layoutModelRow.GetModelIndex(index);
                                        if (viewSource.IsEmpty(rowOrigin, baseCol))
                                            continue;
                                    }
                                    else
                                    {
                                        rowOrigin = rowOrigin2;
                                    }
                                }

                                break;
                            }

                            newRow = rowOrigin;
                            newCol = baseCol;
                            break;
                        }

                    case Direction.Up:
                        {
                            var isNotBlanck = baseRow < viewSource.RowCount && viewSource.GetValue(baseRow, baseCol) != null;
                            // Up from row 2147483646 starts its search at RowCount, so the sheet's
                            // last row can be found.
                            int rowOrigin = baseRow == 2147483646 ? viewSource.RowCount : baseRow;

                            while (true)
                            {
                                var rowOrigin2 = rowOrigin;
                                rowOrigin = viewSource.PreviousNonEmptyRowInColumn(baseCol, rowOrigin, isNotBlanck);

                                bool found = false;
                                bool stepBack = false;
                                while (true)
                                {
                                    // Up mirrors Left along rows. No non-empty row above means the
                                    // jump ends on the first shown row.
                                    if (rowOrigin < 0)
                                    {
                                        rowOrigin = layoutModelRow.GetModelIndex(0);
                                        found = true;
                                        break;
                                    }

                                    index = layoutModelRow.GetViewIndex(rowOrigin);
                                    if (index >= 0)
                                    {
                                        found = true;
                                        break;
                                    }

                                    index = ~index;
                                    var index2 = layoutModelRow.GetViewIndex(rowOrigin2);
                                    if (index2 < 0) index2 = ~index2;
                                    // No shown row lies between the hidden hit and the start, so
                                    // the outer loop steps back past the hidden block.
                                    if (index2 <= index)
                                    {
                                        stepBack = true;
                                        break;
                                    }

                                    rowOrigin2 = layoutModelRow.GetModelIndex(index);
                                    // The shown row after the hidden hit holds a value, or the
                                    // search has reached row 0, so that row is kept.
                                    if (rowOrigin <= 0 || !viewSource.IsEmpty(rowOrigin2, baseCol))
                                        break;

                                    rowOrigin = viewSource.PreviousNonEmptyRowInColumn(baseCol, rowOrigin, false);
                                }

                                if (found)
                                    break;

                                if (!stepBack)
                                {
                                    rowOrigin = rowOrigin2;
                                    break;
                                }

                                // Stepping back goes to the shown row above the hidden block, or
                                // to the first shown row if there is none. The search then
                                // restarts one row past it.
                                index--;
                                if (index < 0)
                                {
                                    rowOrigin = layoutModelRow.GetModelIndex(0);
                                    break;
                                }

                                rowOrigin = layoutModelRow.GetModelIndex(index) + 1;
                            }

                            newRow = rowOrigin;
                            newCol = baseCol;
                            break;
                        }
                    // The jump handles only the four directions. Any other value gives no move.
                    default:
                        return RangeReference.Empty;
                }
            }

            // The result keeps the range top-left's relation. For a whole-row range a Row relation
            // is widened to Both, and for a whole-column range a Column relation is widened to
            // Both.
            var topLeftRelation = range.TopLeft.Relation;
            if (range.IsWholeRow)
            {
                if (topLeftRelation == CellRelation.Row)
                    topLeftRelation = CellRelation.Both;
            }
            else if (range.IsWholeColumn)
            {
                if (topLeftRelation == CellRelation.Column)
                    topLeftRelation = CellRelation.Both;
            }
            // A target inside a merged cell is moved to the merge's top-left. This applies to
            // steps and jumps alike.
            if (viewSource.LayoutManager.FindMergedCell(newRow, newCol, out Reference mr2))
            {
                newRow = mr2.Row;
                newCol = mr2.Column;
            }
            return new RangeReference(newRow, newCol, topLeftRelation);
        }

        /// <summary>
        /// The row a page key moves to from row: pageRows shown rows further down (or up), over
        /// hidden rows, stopping at the first or last shown row.
        /// </summary>
        internal static int PageStep(LayoutModel rows, int row, int pageRows, bool up)
        {
            // A hidden start row is read as the shown row after it. The move counts pageRows shown
            // rows.
            int index = rows.GetViewIndex(row);
            if (index < 0)
            {
                index = ~index;
            }
            index = up ? index - pageRows : index + pageRows;
            // The result is clamped to the shown rows. For example, with 10 shown rows, view index
            // 8 and pageRows 5 going down: 13 is clamped to 9, the last shown row.
            return rows.GetModelIndex(Math.Max(0, Math.Min(rows.Count - 1, index)));
        }
    }

    public partial class BelnoRex : WpfControl, GenericAdorner<ResizingLine>.IAdornerLayout, IBackgroundHoverManager
    {
        /// <summary>
        /// The cell a Tab, Enter or jump key moves to on the active sheet (see
        /// <see cref="CellNavigation.AdjustRangeReference"/>).
        /// </summary>
        internal RangeReference AdjustRangeReference(Direction direction, RangeReference range, int baseRow, int baseCol, bool nextCell, bool isFormula = true)
        {
            // Passes the active sheet and the control's layout data to CellNavigation.
            return CellNavigation.AdjustRangeReference(this.ActiveSheet, this.LayoutData, direction, range, baseRow, baseCol, nextCell, isFormula);
        }

        /// <summary>
        /// Whether an arrow key picks a reference into the formula being typed in the cell: the
        /// caret stands where a reference can go, or an arrow picked the reference being appended.
        /// </summary>
        internal bool CanPickReferenceByKey
        {
            get
            {
                // This only applies while a cell is being edited.
                if (!IsEditing || ProcessingAction != ProcessingAction.Editing)
                {
                    return false;
                }
                // A reference picked earlier by arrow keys, with RowMain set, keeps arrow keys
                // picking even where the caret alone would not allow a reference.
                var param = _formulaSelectionFeature.FormulaEditorConnector._appendingParamInfo;
                return (param.IsAppending && param.RowMain >= 0) || _formulaSelectionFeature.InputableRange;
            }
        }

        /// <summary>
        /// Picks into the formula the cell an arrow steps (nextCell) or jumps to: first from the
        /// edited cell, then from the cell picked last (RowMain, ColumnMain), whose reference the
        /// new one replaces.
        /// </summary>
        internal void PickReferenceByKey(Direction direction, bool nextCell)
        {
            var connector = _formulaSelectionFeature.FormulaEditorConnector;
            var param = connector._appendingParamInfo;
            Worksheet sheet = ActiveSheet;
            int row = param.RowMain;
            int column = param.ColumnMain;
            // No reference has been picked by key yet, so the move starts from the edited cell.
            // When the new row is selected, that is the new row with its anchor column. Otherwise
            // it is the active cell.
            if (!param.IsAppending || row < 0)
            {
                if (IsNewRowSelected)
                {
                    row = Viewport.NewRowIndex;
                    column = _newRowAnchorColumn;
                }
                else
                {
                    sheet.View.GetActiveCell(out row, out column);
                }
            }
            // isFormula keeps its default of true here, so moves off the new row, or past the last
            // bound row, return Empty.
            RangeReference next = AdjustRangeReference(direction, new RangeReference(row, column, CellRelation.Both), row, column, nextCell);
            // A reference to the new row is never appended. The formula and the picked position
            // stay as they were.
            if (next.IsEmpty() || next.Row == Viewport.NewRowIndex)
            {
                return;
            }
            // The reference is appended as a single cell. RowMain and ColumnMain then record it,
            // so the next arrow key steps from here.
            connector.AppendReference(new RangeReference(next.Row, next.Column, CellRelation.Both), sheet);
            param.RowMain = next.Row;
            param.ColumnMain = next.Column;
            // The picked cell becomes the only highlighted formula range. The highlight layer is
            // redrawn and remeasured.
            FormulaChoosingRanges.Clear();
            FormulaChoosingRanges.Add(new Reference(next.Row, next.Column, next.Row, next.Column));
            InvalidateFormulaSelectionLayer(true);
            GetActivePane(sheet, out int paneRow, out int paneColumn);
            // The picked cell is scrolled into view within the active pane.
            ScrollToRange(paneRow, paneColumn, next.Row, next.Column, next.Row, next.Column, ScrollMode.Nearest);
        }

        internal void RemoveControls(FrameworkElement element)
        {
            this.Children.Remove(element);
        }

        internal bool Contains(FrameworkElement element)
        {
            // A null element is treated as not contained.
            return element != null && this.Children.Contains(element);
        }

        /// <summary>
        /// The setter moves the GotFocus handler from the old editor to the new one. Only the
        /// current editor is subscribed, and setting the same instance again does not subscribe
        /// twice.
        /// </summary>
        internal FrameworkElement EditingControl
        {
            get => _editingControl;
            set
            {
                FrameworkElement old = _editingControl;
                if (!ReferenceEquals(old, value))
                {
                    if (old != null) old.GotFocus -= EditingControl_GotFocus;
                    _editingControl = value;
                    if (value != null) value.GotFocus += EditingControl_GotFocus;
                }
            }
        }
        /// <summary>
        /// This is the sheet that editing started on. StopCellEditing falls back to the active
        /// sheet when it is null, and compares the two to tell whether the sheet changed during
        /// editing.
        /// </summary>
        internal Worksheet WorkingWorksheet { get; set; }

        internal CellTypeBase EditingCellType { get; private set; }

        internal int EditingPaneRow { get; private set; }

        internal int EditingPaneColumn { get; private set; }

        public int EditingRow { get; private set; }

        public int EditingColumn { get; private set; }

        /// <summary>內部使用。</summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public IWorksheet EditingWorksheet => IsEditing ? this.WorkingWorksheet : null;

        internal int ModelEditingRow { get; private set; }

        internal int ModelEditingColumn { get; private set; }

        /// <summary>
        /// A non-null editor records the active pane, the view coordinates and their model
        /// coordinates. A null editor resets all of them to 0 or -1.
        /// </summary>
        internal void SetEditingControl(int viewRow, int viewColumn, CellTypeBase cellType, FrameworkElement editingControl)
        {
            if (editingControl != null)
            {
                int paneRow, paneCol;
                this.GetActivePane(this.ActiveSheet, out paneRow, out paneCol);
                EditingPaneRow = paneRow;
                EditingPaneColumn = paneCol;
                EditingRow = viewRow;
                EditingColumn = viewColumn;
                // On the new row there is no model row, so the model editing row is -1.
                ModelEditingRow = _isNewRowSelected ? -1 : LayoutData.GetRowLayoutModel(ViewportType.Cell).GetModelIndex(viewRow);
                ModelEditingColumn = LayoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(viewColumn);
                EditingCellType = cellType;
                EditingControl = editingControl;
            }
            else
            {
                EditingPaneRow = 0;
                EditingPaneColumn = 0;
                ModelEditingRow = -1;
                ModelEditingColumn = -1;
                EditingRow = -1;
                EditingColumn = -1;
                EditingCellType = null;
                EditingControl = null;
            }
        }


        /// <summary>
        /// Releases the editing state after a stop that is not cancelled. It also detaches the
        /// editor from whichever panel or control holds it.
        /// </summary>
        private void ClearEditingVariables()
        {
            this.WorkingWorksheet = null;

            FrameworkElement editingControl = this.EditingControl;
            if (editingControl != null)
            {
                // The editor may sit in any panel, or be a child of this control. Any other parent
                // leaves it attached, but it is still forgotten.
                DependencyObject owner = editingControl.Parent;
                Panel ownerPanel = owner as Panel;
                if (ownerPanel != null)
                {
                    ownerPanel.Children.Remove(editingControl);
                }
                else if (owner == this)
                {
                    RemoveControls(editingControl);
                }

                this.EditingControl = null;
            }

            this.EditingCellType = null;
        }
    }

    partial class BelnoRex
    {
        /// <summary>
        /// Both split bar arrays, and entries within them, may be null. Those are skipped.
        /// </summary>
        private void SetSplitBarsEnabled(bool enabled)
        {
            void SetEnabled(SplitBar[] splitBars)
            {
                if (splitBars != null)
                {
                    for (int j = 0; j < splitBars.Length; j++)
                    {
                        if (splitBars[j] != null)
                        {
                            splitBars[j].IsEnabled = enabled;
                        }
                    }
                }
            }

            SetEnabled(_horizontalSplitViewers);
            SetEnabled(_verticalSplitViewers);
        }

        /// <summary>
        /// The formula bar is only refreshed when the active cell or sheet differs from the cached
        /// row, column and sheet, which avoids rebuilding its text on repeated selection events.
        /// </summary>
        private void SyncFormulaBar(Worksheet worksheet)
        {
            GcFormulaBar formulaBar = this.FormulaBar;
            if (formulaBar != null)
            {
                // With no sheet, the bar is reset to row 0, column 0 and a null sheet.
                if (worksheet == null)
                {
                    this.SyncFormulaBar(worksheet, 0, 0);
                    return;
                }

                int row, column;
                if (IsNewRowSelected)
                {
                    // When the new row is selected, the bar shows row 2147483646 at the new-row
                    // anchor column.
                    row = 2147483646;
                    column = _newRowAnchorColumn;
                }
                else
                {
                    worksheet.View.GetActiveCell(out row, out column);
                }
                if (_formulaBarRow != row || _formulaBarColumn != column || _formulaBarWorksheet != worksheet)
                {
                    this.SyncFormulaBar(worksheet, row, column);
                }
            }
        }

        /// <summary>
        /// Checks only the cached row and column, not the sheet.
        /// </summary>
        internal bool IsFormulaBarCell(int row, int column)
        {
            return row == _formulaBarRow && column == _formulaBarColumn;
        }

        /// <summary>
        /// Refreshes the data validation floating button in every pane of the active sheet. Panes
        /// that are missing are skipped.
        /// </summary>
        private void SyncDataValidationFloatingButton()
        {
            if (ControlsCreated)
            {
                var layoutManager = this.ActiveSheet.LayoutManager;
                int vPaneCount = layoutManager.GetVerticalPaneCount(), hPaneCount = layoutManager.GetHorizontalPaneCount();
                for (int hPane = 0; hPane < vPaneCount; hPane++)
                {
                    for (int vPane = 0; vPane < hPaneCount; vPane++)
                    {
                        SpreadsheetPane pane = (SpreadsheetPane)GetPane(hPane, vPane);
                        pane?.Viewport.SyncDataValidationFloatingButton(moveMouse: false, placeFocus: true, selectionChanged: false);
                    }
                }
            }
        }

        /// <summary>
        /// The cache is written before UpdateCellText, so both the change check in the other
        /// overload and IsFormulaBarCell match the cell the bar shows.
        /// </summary>
        internal void SyncFormulaBar(Worksheet worksheet, int row, int column)
        {
            GcFormulaBar formulaBar = this.FormulaBar;
            if (formulaBar != null)
            {
                _formulaBarWorksheet = worksheet;
                _formulaBarRow = row;
                _formulaBarColumn = column;
                formulaBar.UpdateCellText();
            }
        }

        /// <summary>
        /// Runs on each selection change. It keeps the formula bar and the validation buttons on
        /// the current cell.
        /// </summary>
        internal void OnSelectionChanged(Worksheet worksheet)
        {
            this.SyncFormulaBar(worksheet);
            this.SyncDataValidationFloatingButton();
        }

        /// <summary>
        /// Returns the text an editor starts with for the active cell, or for the new-row anchor
        /// cell. formulaType is 1 for a spilled formula, 2 for an array formula and 0 otherwise.
        /// isFormulaSupported tells whether the cell type allows the formula editor.
        /// </summary>
        internal string GetEditingText(out byte formulaType, out bool isFormulaSupported)
        {
            CellData data;

            Worksheet worksheet = this.ActiveSheet;
            if (worksheet == null)
            {
                formulaType = 0;
                isFormulaSupported = false;
                return "";
            }

            if (IsNewRowSelected)
            {
                data = GetNewRowCellData(_newRowAnchorColumn, false);
            }
            else
            {
                worksheet.View.GetActiveCell(out var row, out var column);
                // A negative active row or column means there is no cell to read, which is treated
                // like an empty cell.
                if (row >= 0 && column >= 0)
                {
                    data = LayoutData.CreateCellDataFromModelIndexes(worksheet, row, column, true);
                }
                else
                {
                    data = null;
                }
            }
            if (data != null && data != CellData.Empty)
            {
                CellTypeBase cellType = data.CellType;
                // A formula wins over the value. The formula text is returned unformatted.
                if (!string.IsNullOrEmpty(data.Formula))
                {
                    formulaType = data.IsSpilled ? (byte)1 : data.IsFormulaArray ? (byte)2 : (byte)0;
                    isFormulaSupported = cellType == null || cellType.IsFormulaEditorSupported();

                    return data.Formula;
                }

                formulaType = 0;
                // An empty value gives empty text, but the cell type still decides whether
                // formulas may be typed.
                if (data.Value == null)
                {
                    isFormulaSupported = cellType == null || cellType.IsFormulaEditorSupported();

                    return "";
                }

                // A cell without its own cell type is formatted as the workbook's universal cell
                // type.
                if (cellType == null)
                {
                    cellType = this.WorkbookInternal.UniversalCellType;
                }

                // With the universal type, the value is formatted through the cell's number format
                // and the workbook set's culture. EditFormula is added to the workbook's format
                // options so the text suits editing. For example, a date shows as typed input
                // rather than its display form.
                if (cellType is UniversalCellType)
                {
                    isFormulaSupported = true;

                    var workbook = worksheet.Workbook;
                    var workbookSet = worksheet.WorkbookSet;
                    var options = workbook.FormatOptions | FormatOptions.EditFormula;
                    var result = data.CellFormatInternal.Format.GetFormatter(workbook, workbookSet.Culture).Format(data.Value, options);
                    return result.Text;
                }

                isFormulaSupported = cellType.IsFormulaEditorSupported();
                // Other cell types format the value themselves when they implement IFormatter. Any
                // remaining type falls back to ToString.
                if (cellType is IFormatter formatter)
                {
                    Workbook workbook = worksheet.Workbook;
                    var options = workbook.FormatOptions | FormatOptions.EditFormula;
                    var result = formatter.Format(data.Value, options);
                    return result.Text;
                }

                return data.Value.ToString();
            }

            // Having no cell data, or empty cell data, gives empty text with formulas allowed.
            formulaType = 0;
            isFormulaSupported = true;
            return "";
        }

        /// <summary>
        /// Looks up the pane that GetActivePane reports for the active sheet.
        /// </summary>
        private Pane GetActivePane()
        {
            this.GetActivePane(this.ActiveSheet, out int paneRow, out int paneColum);
            return _panes[paneRow, paneColum];
        }

        /// <summary>
        /// While a tab name is edited, tabs and split bars are turned off, but the new-sheet button
        /// is not.
        /// </summary>
        internal void StartSheetTabEditing()
        {
            if (_tabStrip != null && _tabStrip.StartTabEditing())
            {
                this.UpdateStructureStatus(false, false);
            }
        }

        /// <summary>
        /// 在內部使用。
        /// </summary>
        /// <param name="cancel">cancel</param>
        /// <param name="focusToSpread">focusToSpread</param>
        /// <returns>true：停止編輯工作表標籤; otherwise, false</returns>
        internal bool StopSheetTabEditing(bool cancel, bool focusToSpread)
        {
            // Structure controls are turned back on only when the tab strip reports that it
            // stopped editing.
            if (_tabStrip != null && _tabStrip.StopTabEditing(cancel, focusToSpread))
            {
                this.UpdateStructureStatus(true, false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// On the new row with frozen panes, the pane comes from the splits instead of the layout
        /// manager. For example, with SplitColumn 2, anchor column 3 and SplitRow 0, the result is
        /// paneRow 0 and paneColumn 1.
        /// </summary>
        internal void GetActivePane(Worksheet worksheet, out int paneRow, out int paneColumn)
        {
            // 在新增列中，但VH分割可見時 activepane 為 VH 合併後的，需要處理
            if (_isNewRowSelected && this.ActiveSheet.View.FreezePanes)
            {
                var view = this.ActiveSheet.View;
                int vSplit = view.SplitColumn;
                paneColumn = (vSplit > 0 && _newRowAnchorColumn >= vSplit) ? 1 : 0;

                int hSplit = view.SplitRow;
                paneRow = hSplit > 0 ? 1 : 0;
            }
            else
            {
                worksheet.LayoutManager.GetActivePane(out paneRow, out paneColumn);
            }
        }

        /// <summary>
        /// Starts editing the active cell in its pane. It returns true if a cell editor started, or
        /// if the formula bar could edit without one. Editing is only possible in SpreadsheetMode
        /// with a sheet.
        /// </summary>
        internal bool StartCellEditing(object parameter)
        {
            var worksheet = this.ActiveSheet;
            if (worksheet == null || this.ViewMode != ViewMode.SpreadsheetMode)
                return false;

            // The layout is forced if the panes have not been created yet, so _panes is filled
            // before it is indexed.
            if (!this.ControlsCreated)
                this.UpdateLayout();

            this.StopClipboardCopyingWorksheet(true);

            this.GetActivePane(worksheet, out int paneRow, out int paneColum);
            Pane pane = _panes[paneRow, paneColum];
            if (pane.StartEditing(parameter))
            {
                // After the pane accepts, the control enters the Editing action and turns off
                // structure controls. It records the sheet so a later stop can find the editing
                // pane even if another sheet becomes active.
                this.ProcessingAction = ProcessingAction.Editing;
                UpdateStructureStatus(false);
                this.WorkingWorksheet = worksheet;

                // The editor that started editing receives the formula selection feature. This is
                // the formula bar if it was the trigger, or otherwise the cell editor, with the
                // formula bar following along.
                if (parameter is GcFormulaBar formulaBar)
                {
                    _formulaSelectionFeature.SetEditor(formulaBar);
                    formulaBar.StartEditing(false);
                }
                else
                {
                    _formulaSelectionFeature.SetEditor(this.EditingControl);

                    formulaBar = this.FormulaBar;
                    formulaBar?.StartEditing(false);
                }
                ((global::GrapeCity.Wpf.SpreadSheet.UI.WpfUIManager)worksheet.WorkbookSet.UIManager)?.OnEditModeOn();

                return true;
            }
            else if (parameter is GcFormulaBar formulaBar2)
            {
                worksheet.View.GetActiveCell(out var row, out var column);
                bool isVisible;
                if (pane is SpreadsheetPane sp)
                {
                    // A spreadsheet pane checks visibility with merged cells counted. Other panes
                    // accept the cell when both its row and its column are shown.
                    isVisible = sp.Viewport.IsCellVisible(row, column, Viewport.CellVisibleType.MergedCell, Viewport.CellVisibleType.MergedCell, false);
                }
                else
                {
                    var rowLayoutModel = LayoutData.GetRowLayoutModel(ViewportType.Cell);
                    var columnLayoutModel = LayoutData.GetColumnLayoutModel(ViewportType.Cell);
                    isVisible = columnLayoutModel.GetViewIndex(column) >= 0 && rowLayoutModel.GetViewIndex(row) >= 0;
                }

                if (isVisible)
                {
                    var styleInfo = LayoutData.CreateCellDataFromModelIndexes(worksheet, row, column, null);
                    if (styleInfo != CellData.Empty)
                    {
                        var cellType = styleInfo.CellType;
                        if (cellType != null && cellType.IsFormulaEditorSupported())
                        {
                            formulaBar2.StartEditing(true);
                            if (formulaBar2.IsEditingWithoutEditor)
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Focusing the cell editor makes it the formula selection target again. The formula bar
        /// may have taken that role.
        /// </summary>
        private void EditingControl_GotFocus(object sender, RoutedEventArgs e)
        {
            _formulaSelectionFeature.SetEditor(EditingControl);
        }

        /// <summary>
        /// Ends editing and returns the pane's result. With nothing being edited and
        /// stopWithoutEditing false it just returns Normal. A Cancel result means editing goes on.
        /// </summary>
        internal StopEditingResult StopCellEditing(bool moveActiveCell = false, bool cancel = false, bool changeSelections = false, bool arrayFormula = false, bool takeFocus = true, bool stopWithoutEditing = false, bool triggerVolatileCells = true)
        {
            var activeSheet = this.ActiveSheet;
            var worksheet = this.WorkingWorksheet ?? activeSheet;
            bool isEditing = this.IsEditing;
            if (isEditing || stopWithoutEditing)
            {
                // With stopWithoutEditing and no editor, the active cell is used as the edited
                // position.
                if (stopWithoutEditing && !isEditing)
                {
                    worksheet.View.GetActiveCell(out var r, out var c);
                    ModelEditingRow = r;
                    ModelEditingColumn = c;
                }

                // View updates are postponed while stopping. Every path that stops editing sets
                // them back to the saved value.
                bool cachedPostpone = this.PostponeUpdateView;
                this.PostponeUpdateView = true;

                this.ProcessingAction = ProcessingAction.None;

                int row = this.EditingPaneRow;
                int column = this.EditingPaneColumn;
                Pane pane = null;
                FormulaChoosingRanges.Clear();
                StopEditingResult result;
                // Editing on the active sheet ends through the pane that started it. Editing on
                // another sheet ends through the spreadsheet engine's static stop. Any other
                // engine cannot stop it and gets Cancel.
                if (worksheet == activeSheet)
                {
                    pane = _panes[row, column];
                    result = pane.StopEditing(cancel, changeSelections, arrayFormula);
                }
                else if (this.ViewEngine is SpreadsheetViewEngine)
                {
                    result = SpreadsheetPane.StopEditingInternal(this, cancel, changeSelections, arrayFormula);
                }
                else
                {
                    result = StopEditingResult.Cancel;
                }

                GcFormulaBar formulaBar = this.FormulaBar;
                if (result != StopEditingResult.Cancel)
                {
                    // A range reference still being picked is committed before the formula
                    // selection is detached and cleared.
                    if (this.FormulaSelectionFeauture.IsInputingRangeRef)
                    {
                        this.FormulaSelectionFeauture.FormulaEditorConnector.ConfirmAppendingParam();
                    }

                    _formulaSelectionFeature.SetEditor(null);
                    _formulaSelectionFeature.ClearFormulaSelectionItems();

                    if (formulaBar != null)
                    {
                        formulaBar.StopEditing();
                    }

                    // moveActiveCell runs the MoveDown command, which sets the active cell and
                    // pane itself. Otherwise, without frozen panes, the pane that edited becomes
                    // active again.
                    if (moveActiveCell)
                    {
                        BuiltInCommands.MoveDown.Execute(null, this);
                    }
                    else if (!worksheet.View.FreezePanes)
                    {
                        worksheet.LayoutManager.SetActivePane(row, column);
                    }
                    if (takeFocus)
                    {
                        this.Focus();
                    }

                    // Editing ended on a sheet that is no longer active, so that sheet is
                    // activated again. View updates are restored before the activation.
                    if (worksheet != activeSheet)
                    {
                        this.PostponeUpdateView = cachedPostpone;
                        ((ISheet)worksheet).Activate();
                        ((global::GrapeCity.Wpf.SpreadSheet.UI.WpfUIManager)worksheet.WorkbookSet.UIManager)?.OnEditModeOff();
                    }
                    else
                    {
                        // On the same sheet, structure controls are turned back on. Unless the
                        // edit was cancelled or triggerVolatileCells is false, the pane refreshes
                        // its volatile cells before view updates resume.
                        this.UpdateStructureStatus(true);
                        if (triggerVolatileCells && !cancel)
                        {
                            pane?.RefreshVolatileCells();
                        }

                        this.PostponeUpdateView = cachedPostpone;
                        ((global::GrapeCity.Wpf.SpreadSheet.UI.WpfUIManager)worksheet.WorkbookSet.UIManager)?.OnEditModeOff();
                    }

                    // The editing state is cleared only after a stop that is not cancelled. A
                    // cancelled stop keeps the editor and its coordinates.
                    this.ClearEditingVariables();

                    InvalidateFormulaSelectionLayer(includeMeasure: true);
                    return result;
                }
                else
                {
                    // A cancelled stop keeps editing alive, so the control is editing again and
                    // focus goes back to the cell editor unless the formula bar already has it; its text
                    // is selected, so a retry types over the refused entry.
                    this.PostponeUpdateView = cachedPostpone;
                    this.ProcessingAction = ProcessingAction.Editing;

                    // formula bar 有可能是唯讀的，所以可能沒有 focus
                    if (formulaBar == null || !formulaBar.formulaTextBox.IsKeyboardFocused)
                    {
                        // This assumes EditingControl is set while editing continues after a
                        // cancel.
                        if (!this.EditingControl.IsFocused)
                        {
                            this.EditingControl.Focus();
                        }
                        (this.EditingControl as System.Windows.Controls.Primitives.TextBoxBase)?.SelectAll();
                    }
                    InvalidateFormulaSelectionLayer(includeMeasure: true);
                    return StopEditingResult.Cancel;
                }

            }

            return StopEditingResult.Normal;
        }

        /// <summary>
        /// Turns structure controls on or off. When affectNewSheetButton is false, enabled does not
        /// affect the new-sheet button.
        /// </summary>
        internal void UpdateStructureStatus(bool enabled, bool affectNewSheetButton = true)
        {
            if (_tabStrip != null)
            {
                // The new-sheet button also needs the lowest bit of the workbook's Locks to be
                // clear, and a ViewMode other than ViewOnly.
                _tabStrip.NewSheetEnabled = (affectNewSheetButton ? enabled : true)
                    && ((int)this.WorkbookInternal.Locks & 1) == 0
                    && this.ViewMode != ViewMode.ViewOnly;
                // Sheet tabs follow enabled only while a formula reference is being picked and the
                // connector cannot change its reference source. In every other case they stay on.
                _tabStrip.SetSheetTabsEnable(this.IsFormulaSelecting && !this.FormulaSelectionFeauture.FormulaEditorConnector.CanChangeReferenceSource ? enabled : true);
            }

            // Split bars and the tab strip splitter always follow enabled.
            this.SetSplitBarsEnabled(enabled);
            if (_tabStripGridSplitter != null)
            {
                _tabStripGridSplitter.IsEnabled = enabled;
            }
        }
    }
}
