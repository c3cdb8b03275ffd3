/*
 * Draws the row or column outline bar beside one spreadsheet pane: optional numbered level
 * buttons, then a clipped container of nested OutlineGroup elements built from the worksheet
 * outline's blocks. Children are built lazily, because MeasureOverride calls Draw only when the
 * panel has no visual children, and Refresh clears them and invalidates measure so the next layout
 * pass rebuilds them. Draw walks the blocks in model order, keeps one open group per level, and
 * nests each group into its parent when the level drops. Every button click bubbles to one handler
 * that runs a RowColumnActionsCommand through the workbook's command manager.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    internal sealed class Outline : Panel
    {
        private SpreadsheetPane _pane;
        private BelnoRex _spread;
        private GrapeCity.Spreadsheet.Outline _outline;
        private bool _horizontal;
        private Button[] _levelButtons;
        internal static double MARGIN_LEVELBUTTON_OUTLINE_GROUP = 2.0;
        private bool _showLevelButtons;

        static Outline()
        {
            // Makes WPF look up the default style keyed by this type instead of the one for Panel.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Outline), new FrameworkPropertyMetadata(typeof(Outline)));
        }

        /// <summary>
        /// The outline supplies the blocks and the level count, and the pane supplies the scroll
        /// position and the spread; horizontal selects columns instead of rows.
        /// </summary>
        public Outline(GrapeCity.Spreadsheet.Outline outline, bool horizontal, SpreadsheetPane pane, bool showLevelButtons = false)
        {
            Cursor = Cursors.Arrow;
            _outline = outline;
            _horizontal = horizontal;
            VerticalAlignment = VerticalAlignment.Top;
            HorizontalAlignment = HorizontalAlignment.Left;
            _pane = pane;
            _spread = pane.Spread;
            _showLevelButtons = showLevelButtons;

            VisualEdgeMode = EdgeMode.Aliased;
            // A class handler on the bubbling Click event catches clicks from every descendant
            // button, both level buttons and the buttons inside OutlineGroup elements, so one
            // method serves all of them.
            AddHandler(Button.ClickEvent, new RoutedEventHandler(ExpandCollapseButton_Click));
        }

        void ExpandCollapseButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's parent decides the action: an OutlineGroup parent means expand
            // or collapse that group, and this panel as parent means a level button.
            FrameworkElement parent = ((Button)e.OriginalSource).Parent as FrameworkElement;
            LayoutData layoutData = _spread.LayoutData;
            GrapeCity.Spreadsheet.Worksheet ws = layoutData.Worksheet;
            var layoutManager = ws.LayoutManager;

            GrapeCity.Spreadsheet.Commands.Command command = null;
            OutlineGroup outlineGroup = parent as OutlineGroup;
            if (outlineGroup != null)
            {
                GrapeCity.Spreadsheet.IOutline outline = ws.Outline;

                bool horizontal = outlineGroup.IsHorizontalOutline();
                bool summaryAtEnd = horizontal ? outline.SummaryColumn == GrapeCity.Spreadsheet.SummaryColumn.Right
                    : outline.SummaryRow == GrapeCity.Spreadsheet.SummaryRow.Below;
                // The target is the group's summary row or column, one past its last index or one
                // before its first. Example: a group over rows 5..9 gives 10 when the summary is
                // below and 4 when it is above.
                int index = summaryAtEnd ? outlineGroup.ModelIndex2 + 1 : outlineGroup.ModelIndex - 1;
                // For a collapsed group, the pane is scrolled back first so the group's first
                // index is in view, and the command gets false as its last argument. An expanded
                // group gets true.
                if (outlineGroup.Collapsed)
                {
                    bool freezePanes = ws.View.FreezePanes;
                    if (horizontal)
                    {
                        int paneColumn = _pane.PaneColumn;
                        int paneViewIndexColumn = layoutManager.GetPaneColumn(paneColumn);
                        // The pane is moved only when its first visible column lies after the
                        // group's start. With frozen panes, a pane already starting at column 0 is
                        // left alone.
                        if (paneViewIndexColumn > outlineGroup.ModelIndex && (!freezePanes || paneViewIndexColumn > 0))
                        {
                            paneViewIndexColumn = outlineGroup.ModelIndex;
                            if (freezePanes)
                            {
                                int splitColumn = ws.View.SplitColumn;
                                // A pane other than the first in a frozen layout cannot start
                                // before the split. Example: split at 3 and group starting at 1
                                // gives a first column of 3.
                                if (splitColumn > 0 && paneColumn > 0 && paneViewIndexColumn < splitColumn)
                                {
                                    paneViewIndexColumn = splitColumn;
                                }
                            }
                            layoutManager.SetPaneColumn(paneColumn, paneViewIndexColumn);
                        }
                    }
                    else
                    {
                        int paneRow = _pane.PaneRow;
                        int paneViewIndexRow = layoutManager.GetPaneRow(paneRow);
                        // Same scroll adjustment as the column case, applied to the pane's first
                        // visible row.
                        if (paneViewIndexRow > outlineGroup.ModelIndex)
                        {
                            if (!freezePanes || paneViewIndexRow > 0)
                            {
                                paneViewIndexRow = outlineGroup.ModelIndex;
                                if (freezePanes)
                                {
                                    int splitRow = ws.View.SplitRow;
                                    if (splitRow > 0 && paneRow > 0 && paneViewIndexRow < splitRow)
                                    {
                                        paneViewIndexRow = splitRow;
                                    }
                                }
                                layoutManager.SetPaneRow(paneRow, paneViewIndexRow);
                            }
                        }
                    }
                    if (horizontal)
                    {
                        // Column commands pass -1 for the row arguments and the summary index for
                        // the column arguments; the row branch below does the reverse.
                        command = new RowColumnActionsCommand(ws, -1, index, -1, index, false);
                    }
                    else
                    {
                        command = new RowColumnActionsCommand(ws, index, -1, index, -1, false);
                    }
                }
                else
                {
                    if (horizontal)
                    {
                        command = new RowColumnActionsCommand(ws, -1, index, -1, index, true);
                    }
                    else
                    {
                        command = new RowColumnActionsCommand(ws, index, -1, index, -1, true);
                    }
                }
            }
            else
            {
                Outline outline = parent as Outline;
                if (outline != null)
                {
                    Button btn = (Button)e.OriginalSource;
                    // The button text is the 1-based level number written by Draw, parsed back
                    // into the level to show.
                    int index = int.Parse((string)btn.Content);
                    command = new RowColumnActionsCommand(outline.IsHorizonal, ws, index);
                }
            }
            if (command != null)
            {
                // Outline changes go through the command manager rather than straight to the
                // worksheet; one a protected sheet refuses shows its reason.
                var result = ws.WorkbookSet.CommandManager.Execute(command, null, true);
                // A refusal message appears only when execution failed and the result carries
                // data.
                if (!result.Success && result.CustomData != null)
                {
                    BuiltInCommands.ShowRefusal(result.CustomData.ToString());
                }
            }
            // Marking the event handled stops further bubbling, and focus returns to the spread so
            // keyboard input goes back to the grid.
            e.Handled = true;
            _spread.Focus();
        }

        /// <summary>
        /// Area reserved before the group container for the level buttons. It is set from outside,
        /// and ArrangeOverride reduces it to one button thickness when level buttons are hidden.
        /// </summary>
        public System.Windows.Size CornerSize
        {
            get;
            set;
        }

        /// <summary>
        /// Square button size computed in MeasureOverride and read by ArrangeOverride, so arranging
        /// relies on a prior measure.
        /// </summary>
        public System.Windows.Size ButtonSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Checks whether a group, widened to include its summary index, overlaps the visible model
        /// range. Example: group 5..9 with summary at end and visible range 10..20 gives 9 + 1 =
        /// 10, not below 10, so it counts as visible.
        /// </summary>
        bool IsOutlineGroupCanVisibile(bool summaryAtEnd, int firstModelIndex, int lastModelIndex, OutlineGroup outlineGroup)
        {
            if (summaryAtEnd)
            {
                return !(outlineGroup.ModelIndex2 + 1 < firstModelIndex || outlineGroup.ModelIndex > lastModelIndex);
            }
            return !(outlineGroup.ModelIndex2 < firstModelIndex || outlineGroup.ModelIndex - 1 > lastModelIndex);
        }

        /// <summary>
        /// Builds the children for the current scroll position: level buttons first, then the group
        /// container holding only groups that reach the visible range, with model indexes converted
        /// to view indexes at the end.
        /// </summary>
        void Draw(System.Windows.Size constraint)
        {
            bool editing = _spread.IsEditing;
            var children = Children;
            GrapeCity.Spreadsheet.Outline outline = _outline;
            int maxOutlineLevel = outline.MaxOutlineLevel;
            Thickness lineThickness = new Thickness(1);

            // The array always has one slot per level from 0 to MaxOutlineLevel, but it is kept
            // and filled only when level buttons are shown.
            Button[] buttons = new Button[maxOutlineLevel + 1];
            if (_showLevelButtons)
            {
                _levelButtons = buttons;
                for (int i = 0; i <= maxOutlineLevel; i++)
                {
                    Button button = new Button();
                    button.Content = (i + 1).ToString();
                    buttons[i] = button;
                    if (editing)
                    {
                        // Level buttons are disabled while a cell is being edited, and the group
                        // container below is too.
                        button.IsEnabled = false;
                    }

                    children.Add(button);
                }
            }

            LayoutData layoutData = _spread.LayoutData;
            bool horizontal = _horizontal;
            GrapeCity.Spreadsheet.Worksheet ws = layoutData.Worksheet;
            GrapeCity.Spreadsheet.IOutline outlineObject = ws.Outline;
            bool summaryAtEnd = horizontal ? outlineObject.SummaryColumn == GrapeCity.Spreadsheet.SummaryColumn.Right
                : outlineObject.SummaryRow == GrapeCity.Spreadsheet.SummaryRow.Below;

            LayoutModel layoutModel = horizontal ? layoutData.GetColumnLayoutModel(ViewportType.Cell)
                : layoutData.GetRowLayoutModel(ViewportType.Cell);
            // With no laid-out cells there is nothing to group, so only the level buttons, if any,
            // are added.
            if (layoutModel.Count == 0)
            {
                return;
            }

            // The first visible index comes from the pane's scroll position.
            int firstModelIndex = horizontal ? ws.LayoutManager.GetPaneColumn(_pane.PaneColumn) : ws.LayoutManager.GetPaneRow(_pane.PaneRow);
            int firstViewIndex = layoutModel.GetViewIndex(firstModelIndex);
            // A negative view index is treated as the complement of the nearest view index, as
            // with Array.BinarySearch; -4 becomes 3, and the model index is re-read from it.
            if (firstViewIndex < 0)
            {
                firstViewIndex = ~firstViewIndex;
                firstModelIndex = layoutModel.GetModelIndex(firstViewIndex);
            }
            // Finds the last view index that fits in the pane's length. A negative result becomes
            // the complement minus one, so -8 gives 6.
            int lastViewIndex = layoutModel.FindIndex(firstViewIndex, horizontal ? constraint.Width : constraint.Height, true);
            if (lastViewIndex < 0)
            {
                lastViewIndex = ~lastViewIndex - 1;
            }
            int lastModelIndex = layoutModel.GetModelIndex(lastViewIndex);
            // An inverted range means nothing is visible, so no groups are built.
            if (firstModelIndex > lastModelIndex)
            {
                return;
            }

            // Holds the open group for each level 1..MaxOutlineLevel; slot 0 is never filled
            // because level 0 means outside any group.
            var outlineGroups = new OutlineGroup[maxOutlineLevel + 1];
            int viewCount = layoutModel.Count;
            // This is the model index of the last view entry, used below to detect a summary lying
            // past the laid-out cells.
            int modelCount = layoutModel.GetModelIndex(viewCount - 1);

            int blockStart;
            int blockEnd;
            int blockLevel;
            bool collapsed;
            // Iteration starts with the block at model 0. Each block reports its start, end, level
            // and collapsed state, and GetNextBlock returns Int32.MaxValue when none remain.
            int modelIndex = outline.GetFirstBlock(0, out blockStart, out blockEnd, out blockLevel, out collapsed);

            double startPosition = layoutModel.GetStartPostion(0);
            var outlineContainer = new OutlineGroupContainer(this);
            // Groups that extend past the pane's length are clipped by the container.
            outlineContainer.ClipToBounds = true;
            if (editing)
            {
                outlineContainer.IsEnabled = false;
            }

            children.Add(outlineContainer);
            // From here on, top-level groups go into the container instead of the panel.
            children = outlineContainer.Children;

            OutlineGroup cachedGroup = null; // Reused group that lies outside the visible range.
            // Level of the most recent collapsed block, or -1 when none is pending.
            int lastcollapsedLevel = -1;
            int lastLevel = 0;

            do
            {
                // The level dropped, so the group at lastLevel is finished. It is nested into each
                // intermediate parent in turn, down to the new block's level.
                if (lastLevel > blockLevel)
                {
                    var endOutline = outlineGroups[lastLevel];
                    outlineGroups[lastLevel] = null;
                    int level = lastLevel - 1;
                    while (level > blockLevel)
                    {
                        OutlineGroup parent = outlineGroups[level];

                        // With the summary at the end, a child ending where its parent ends shares
                        // the parent's button, so its own button is hidden. If it also starts
                        // there, its line is hidden as well.
                        if (summaryAtEnd)
                        {
                            if (endOutline.Index2 == parent.Index2)
                            {
                                endOutline.HideButton = true;
                                if (endOutline.Index == parent.Index)
                                {
                                    endOutline.HideLine = true;
                                }
                            }
                        }
                        else if (endOutline.Index == parent.Index)
                        {
                            endOutline.HideButton = true;
                            if (endOutline.Index2 == parent.Index2)
                            {
                                endOutline.HideLine = true;
                            }
                        }
                        OnBeforeAddOutlineGroup(parent, endOutline, summaryAtEnd);
                        parent.Children.Add(endOutline);
                        endOutline = parent;
                        level--;
                    }
                    // A finished outermost group goes into the container only if its display range
                    // reaches the visible model range. Otherwise its children are dropped and the
                    // group is kept for reuse.
                    if (level == 0)
                    {
                        int startIndex = endOutline.DisplayIndex;
                        int endIndex = endOutline.DisplayIndex2;
                        if (endIndex >= firstModelIndex && startIndex <= lastModelIndex)
                        {
                            if (summaryAtEnd)
                            {
                                // A summary past the last laid-out entry would fall outside the
                                // bar, so that button is hidden.
                                if (endIndex > modelCount)
                                {
                                    endOutline.HideButton = true;
                                }
                            }
                            else if (endOutline.Index == 0)
                            {
                                // A group starting at index 0 has no room for a summary before it,
                                // so its button and line are hidden.
                                endOutline.HideButton = true;
                                endOutline.HideLine = true;
                            }
                            OnBeforeAddOutlineGroup(null, endOutline, summaryAtEnd);
                            children.Add(endOutline);
                        }
                        else
                        {
                            endOutline.Children.Clear();
                            cachedGroup = endOutline;
                        }
                    }
                    else
                    {
                        // A finished inner group is nested into the still-open group at the new
                        // level only when its widened range overlaps the view.
                        if (IsOutlineGroupCanVisibile(summaryAtEnd, firstModelIndex, lastModelIndex, endOutline))
                        {
                            OnBeforeAddOutlineGroup(outlineGroups[level], endOutline, summaryAtEnd);
                            outlineGroups[level].Children.Add(endOutline);
                        }
                    }
                }

                // Level 0 blocks are gaps between groups and open nothing.
                if (blockLevel != 0)
                {
                    // A collapsed block records its level, and a later expanded block at the same
                    // or a shallower level clears it. Groups opened or extended at the recorded
                    // level are marked collapsed.
                    if (collapsed)
                    {
                        lastcollapsedLevel = blockLevel;
                    }
                    else if (lastcollapsedLevel >= 0)
                    {
                        if (blockLevel <= lastcollapsedLevel)
                        {
                            lastcollapsedLevel = -1;
                        }
                    }

                    // Going deeper opens one group for every level from lastLevel + 1 to
                    // blockLevel, all spanning this block. The first one reuses the cached
                    // off-screen group if there is one.
                    if (blockLevel > lastLevel)
                    {
                        for (int level = lastLevel + 1; level <= blockLevel; level++)
                        {
                            if (cachedGroup != null)
                            {
                                cachedGroup.SetData(blockStart, blockEnd, level, false, horizontal, summaryAtEnd, layoutData, true);
                                outlineGroups[level] = cachedGroup;
                                cachedGroup = null;
                            }
                            else
                            {
                                outlineGroups[level] = new OutlineGroup(this, blockStart, blockEnd, level, false, horizontal, summaryAtEnd, layoutData);
                            }
                            if (level == lastcollapsedLevel)
                            {
                                outlineGroups[level].Collapsed = true;
                            }
                        }

                        // Open shallower groups are stretched to this block's end, so a containing
                        // group grows as its inner blocks are visited.
                        for (int level = 1; level <= lastLevel; level++)
                        {
                            OutlineGroup parent = outlineGroups[level];
                            if (parent != null)
                            {
                                parent.ModelIndex2 = parent.Index2 = blockEnd;
                                if (level == lastcollapsedLevel)
                                {
                                    parent.Collapsed = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // At the same or a shallower level, the open groups up to blockLevel are
                        // likewise extended to this block's end.
                        for (int level = 1; level <= blockLevel; level++)
                        {
                            OutlineGroup group = outlineGroups[level];
                            if (group != null)
                            {
                                group.ModelIndex2 = group.Index2 = blockEnd;
                                if (level == lastcollapsedLevel)
                                {
                                    group.Collapsed = true;
                                }
                            }
                        }
                    }
                }

                lastLevel = blockLevel;
                modelIndex = outline.GetNextBlock(modelIndex, out blockStart, out blockEnd, out blockLevel, out collapsed);
                // After a gap block, the walk stops once the next block starts past the view. With
                // the summary before the group, one extra index is allowed. Example: last visible
                // 20, so a block starting at 21 still has its summary at 20 and is kept, while one
                // starting at 22 ends the loop.
                if (lastLevel == 0)
                {
                    if (summaryAtEnd)
                    {
                        if (blockStart > lastModelIndex)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (blockStart > lastModelIndex + 1)
                        {
                            break;
                        }
                    }
                }
            }
            while (modelIndex != Int32.MaxValue);

            // Groups still open when the walk ends are chained: level 1 into the container, and
            // each deeper one into the group above it.
            for (int level = 1; level <= lastLevel; level++)
            {
                if (level == 1)
                {
                    children.Add(outlineGroups[level]);
                }
                else
                {
                    outlineGroups[level - 1].Children.Add(outlineGroups[level]);
                }
            }

            // Groups were built with model indexes, so this last step maps them to view positions
            // for layout.
            OutlineGroup.ConvertToViewIndexes(children, layoutData, _horizontal);
        }

        /// <summary>
        /// Adjusts the decorations of a finished group's descendants just before it is attached.
        /// Collapsed groups are left untouched.
        /// </summary>
        void OnBeforeAddOutlineGroup(OutlineGroup parent, OutlineGroup outlineGroup, bool summaryAtEnd)
        {
            if (!outlineGroup.Collapsed)
            {
                UIElementCollection level = outlineGroup.Children;
                int count = level.Count;
                if (count > 0)
                {
                    OutlineGroup previousOutline = outlineGroup;
                    OutlineGroup outline = (OutlineGroup)level[count - 1];
                    // A single collapsed child covering exactly the parent's range makes the
                    // parent collapsed instead, and no further changes are made.
                    if (count == 1 && outline.Collapsed && outline.Index == outlineGroup.Index && outline.Index2 == outlineGroup.Index2)
                    {
                        outlineGroup.Collapsed = true;
                        return;
                    }

                    // With the summary at the end, the chain of last children that end where this
                    // group ends shares its summary button. Their lines are hidden, and the dot of
                    // a same-start predecessor is hidden too.
                    if (summaryAtEnd)
                    {
                        while (outline.Index2 == outlineGroup.Index2)
                        {
                            outline.HideLine = true;
                            if (previousOutline != null && previousOutline.Index == outline.Index)
                            {
                                previousOutline.HideDot = true;
                            }

                            previousOutline = outline;
                            level = outline.Children;
                            count = level.Count;
                            if (count > 0)
                            {
                                outline = (OutlineGroup)level[count - 1];
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With the summary before, the chain of first children that start where
                        // this group starts loses its buttons and lines. The dot of a same-end
                        // predecessor is hidden.
                        outline = (OutlineGroup)level[0];
                        while (outline.Index == outlineGroup.Index)
                        {
                            outline.HideButton = true;
                            outline.HideLine = true;
                            if (previousOutline != null && previousOutline.Index2 == outline.Index2)
                            {
                                previousOutline.HideDot = true;
                            }
                            previousOutline = outline;
                            level = outline.Children;
                            count = level.Count;
                            if (count > 0)
                            {
                                outline = (OutlineGroup)level[0];
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // A group starting where its parent starts would repeat the parent's
                        // button, so its own button is hidden.
                        if (parent != null && parent.Index == outlineGroup.Index)
                        {
                            outlineGroup.HideButton = true;
                        }
                    }
                }
            }
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            // Children are built only on the first measure after construction or Refresh.
            if (VisualChildrenCount == 0)
            {
                this.Draw(constraint);
            }

            bool horizontal = _horizontal;
            LayoutData layoutData = _spread.LayoutData;
            GrapeCity.Wpf.SpreadSheet.Views.LayoutModel layoutModel = horizontal ? layoutData.GetColumnLayoutModel(ViewportType.Cell) : layoutData.GetRowLayoutModel(ViewportType.Cell);

            int level = layoutData.Worksheet.LayoutManager.GetMaxOutlineLevel(!_horizontal);

            double buttonSize;
            double outlineSize;
            GetOutlineButtonSize(horizontal, out buttonSize, out outlineSize);
            // Without level buttons, the corner takes no room along the bar's own axis.
            if (!_showLevelButtons)
            {
                if (horizontal)
                {
                    this.CornerSize = new System.Windows.Size(0, CornerSize.Height);
                }
                else
                {
                    this.CornerSize = new System.Windows.Size(CornerSize.Width, 0);
                }
            }
            this.ButtonSize = new System.Windows.Size(buttonSize, buttonSize);

            // The container follows the level buttons in Children, or is first when there are
            // none.
            int index = _showLevelButtons ? level + 1 : 0;
            if (horizontal)
            {
                double totalHegith = Math.Max(0, constraint.Width - CornerSize.Width);
                // The container may be missing if Draw returned early, so the index is checked
                // before the cast.
                if (index < this.Children.Count && totalHegith > 0)
                {
                    OutlineGroupContainer container = (OutlineGroupContainer)this.Children[index];
                    container.Measure(new System.Windows.Size(totalHegith, outlineSize));
                }

                return new System.Windows.Size(totalHegith, outlineSize);
            }
            else
            {
                double totalWidth = Math.Max(0, constraint.Height - CornerSize.Height);
                if (index < this.Children.Count && totalWidth > 0)
                {
                    OutlineGroupContainer container = (OutlineGroupContainer)this.Children[index];
                    container.Measure(new System.Windows.Size(outlineSize, totalWidth));
                }

                return new System.Windows.Size(outlineSize, totalWidth);
            }
        }

        internal void GetOutlineButtonSize(bool horizontal, out double buttonSize, out double outlineSize)
        {
            LayoutData layoutData = _spread.LayoutData;
            int level = layoutData.Worksheet.LayoutManager.GetMaxOutlineLevel(!horizontal);
            double zoom = layoutData.Zoom;
            // The button size is 19 scaled by zoom and truncated, and the bar is one button per
            // level plus one. Example: zoom 1.5 gives 28, and two levels give 84.
            buttonSize = (int)(19 * zoom);
            outlineSize = buttonSize * (level + 1);
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeSize)
        {
            bool horizontal = _horizontal;
            LayoutData layoutData = _spread.LayoutData;
            GrapeCity.Spreadsheet.Worksheet worksheet = layoutData.Worksheet;
            var mgr = worksheet.LayoutManager;
            GrapeCity.Wpf.SpreadSheet.Views.LayoutModel layoutModel = horizontal ? layoutData.GetColumnLayoutModel(ViewportType.Cell) : layoutData.GetRowLayoutModel(ViewportType.Cell);
            SpreadsheetPane pane = _pane;
            GrapeCity.Spreadsheet.Outline outline = _outline;
            int level = outline.MaxOutlineLevel;
            System.Windows.Size buttonSize = ButtonSize;
            double buttonWidth = buttonSize.Width;
            double buttonHeight = buttonSize.Height;

            // Without level buttons, the corner becomes one button thick on the cross axis so the
            // groups line up with the cells.
            if (!_showLevelButtons)
            {
                if (horizontal)
                {
                    CornerSize = new System.Windows.Size(0, buttonHeight);
                }
                else
                {
                    CornerSize = new System.Windows.Size(buttonWidth, 0);
                }
            }
            else
            {
                var buttons = _levelButtons;
                if (horizontal)
                {
                    // Buttons are centred in the corner after a 3-unit inset when an outline
                    // exists. Example: corner width 40 and button 19 gives x = 3 + (40 - 3 - 19) /
                    // 2 = 12.
                    int space = mgr.IsOutlineAvailable(true) ? 3 : 0;
                    double x = space + (this.CornerSize.Width - space - buttonWidth) / 2;
                    double y = 0;
                    // The loop bound uses the same MaxOutlineLevel that sized the button array in
                    // Draw, so every arranged slot exists.
                    for (int i = 0; i <= level; i++)
                    {
                        buttons[i].Arrange(new Rect(x, y, buttonWidth, buttonHeight));
                        y += buttonHeight;
                    }
                }
                else
                {
                    double x = 0;
                    // A corner shorter than a button shifts the row of buttons up so their bottoms
                    // meet the corner's edge. Example: corner 15 and button 19 gives y = -4.
                    double y = CornerSize.Height >= buttonHeight ? 0 : CornerSize.Height - buttonHeight;
                    for (int i = 0; i <= level; i++)
                    {
                        buttons[i].Arrange(new Rect(x, y, buttonWidth, buttonHeight));
                        x += buttonWidth;
                    }
                }
            }

            // This index must match the position used in MeasureOverride to find the same
            // container.
            int index = _showLevelButtons ? level + 1 : 0;
            if (index < this.Children.Count)
            {
                OutlineGroupContainer container = (OutlineGroupContainer)this.Children[index];
                Viewport viewport = pane.Viewport;
                var desiredSize = container.DesiredSize;
                if (horizontal)
                {
                    if (desiredSize.Width > 0)
                    {
                        container.Arrange(new Rect(CornerSize.Width, 0, desiredSize.Width, desiredSize.Height));
                        // The clip is in the container's own coordinates, which limits drawing to
                        // its measured size.
                        container.Clip = new RectangleGeometry(new Rect(0, 0, desiredSize.Width, desiredSize.Height));
                    }
                }
                else
                {
                    if (desiredSize.Height > 0)
                    {
                        container.Arrange(new Rect(0, CornerSize.Height, desiredSize.Width, desiredSize.Height));
                        container.Clip = new RectangleGeometry(new Rect(0, 0, desiredSize.Width, desiredSize.Height));
                    }
                }
            }
            return arrangeSize;
        }

        public bool IsHorizonal
        {
            get
            {
                return _horizontal;
            }
        }

        public int MaxOutlineLevel
        {
            get
            {
                return _outline.MaxOutlineLevel;
            }
        }

        public BelnoRex Spread
        {
            get
            {
                return _spread;
            }
        }

        public SpreadsheetPane Pane
        {
            get
            {
                return _pane;
            }
        }

        /// <summary>
        /// The index is not used; the whole bar is rebuilt.
        /// </summary>
        public void SetLocation(int index)
        {
            this.Refresh();
        }

        internal void Refresh()
        {
            // The old button array is dropped so that the next Draw, run on the next measure,
            // creates fresh buttons and groups.
            _levelButtons = null;
            this.Children.Clear();
            this.InvalidateMeasure();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Applies to every direct child, meaning the level buttons and the group container, whose
        /// own children follow their parent's enabled state.
        /// </summary>
        internal void SetEnable(bool enable)
        {
            var ch = this.Children;
            for (int i = 0, l = ch.Count; i < l; i++)
            {
                ch[i].IsEnabled = enable;
            }
        }
    }
}
