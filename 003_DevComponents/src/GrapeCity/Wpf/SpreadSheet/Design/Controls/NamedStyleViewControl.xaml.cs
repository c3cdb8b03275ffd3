/*
 * Shows a workbook's cell styles as a clickable gallery drawn inside the embedded spreadsheet
 * spread, and reports what the user picks through OnExecuteHoveredItem. LoadStyles copies the
 * theme and styles from a source workbook. It then asks GetStyleGroups for a custom group followed
 * by cached built-in groups, and lays out each non-empty group as a header row, rows of up to six
 * preview cells in the odd columns, spacer rows and a footer, while StyleCells and styleRows
 * record where every name sits. Mouse moves and arrow keys look names up in those maps, place the
 * hover or selection frame over the matching cell and set hoveredStyleName. Clicks, Return, N,
 * Escape and context menu items then set PendingStyleName and raise OnExecuteHoveredItem with a
 * PopupAction as the sender, so the layout must be built before hover, selection or navigation can
 * find anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Dialogs;
using GrapeCity.Wpf.SpreadSheet.Design.Views;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// NamedStyleViewControl.xaml 的交互逻辑
    /// </summary>
    internal partial class NamedStyleViewControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set once LoadStyles has built the gallery; while it is true, a call without a style name
        /// and without reload returns at once.
        /// </summary>
        internal bool stylesApplied = false;

        /// <summary>
        /// Layout sizes of the gallery: header, footer, preview and spacer row heights, preview and
        /// spacer column widths, and six previews per row.
        /// </summary>
        private const int HeaderRowHeight = 25;
        private const int FooterRowHeight = 10;
        private const int ItemRowHeight = 22;
        private const int ItemColumnWidth = 100;
        private const int SpacerColumnWidth = 8;
        private const int SpacerRowHeight = 8;
        private const int ItemsPerRow = 6;
        /// <summary>
        /// Padding and border offset that size the highlight frame around a preview cell;
        /// PlaceHighlight works with 3 and 1.
        /// </summary>
        private const int HighlightPadding = 3;
        private const int HighlightBorderOffset = 1;
        /// <summary>
        /// Preview cells sit in the odd columns 1 to 11; the even columns between them are narrow
        /// spacers.
        /// </summary>
        private const int ItemColumn1 = 1;
        private const int ItemColumn2 = 3;
        private const int ItemColumn3 = 5;
        private const int ItemColumn4 = 7;
        private const int ItemColumn5 = 9;
        private const int ItemColumn6 = 11;
        /// <summary>
        /// Largest font size a preview cell keeps; LimitCellFormat caps larger sizes at 15.
        /// </summary>
        private const int MaxFontSize = 15;
        /// <summary>
        /// Colour given to the bottom edge of each group footer row.
        /// </summary>
        private GrapeCity.Spreadsheet.Color groupBorderColor = GrapeCity.Spreadsheet.Color.FromArgb(225, 223, 221);
        /// <summary>
        /// Frame that follows the mouse over preview cells; it also carries the style context menu,
        /// so right-clicking a hovered preview opens that menu.
        /// </summary>
        private Rectangle hoverRect;
        /// <summary>
        /// Frame that marks the style chosen by SelectStyle, for example through the arrow keys.
        /// </summary>
        private Rectangle selectionRect;
        /// <summary>
        /// Stroke colour shared by both frames when PlaceHighlight shows them.
        /// </summary>
        private System.Windows.Media.Color hoverStrokeColor = System.Windows.Media.Color.FromArgb(255, 197, 197, 197);
        /// <summary>
        /// Name of the style last found under the mouse or last selected; Return, left click and
        /// the context menu act on it.
        /// </summary>
        private string hoveredStyleName;
        private const char NameSeparator = '_';
        private const string NameFormat = "{0}_{1}";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Running height of all rows added since the last full build; LoadStyles copies it into
        /// spread.Height.
        /// </summary>
        private int TotalHeight
        {
            get { return totalHeight; }
            set { totalHeight = value; }
        }

        private int totalHeight = 0;

        /// <summary>
        /// Backing value of IsHovering, true only while the last mouse move ended over a preview
        /// cell.
        /// </summary>
        private bool isHovering = false;

        /// <summary>
        /// Name of the style the OnExecuteHoveredItem handler should act on; null or empty means
        /// none, as for the new-style action.
        /// </summary>
        internal string PendingStyleName
        {
            get { return pendingStyleName; }
            set { pendingStyleName = value; }
        }

        /// <summary>
        /// Raised for every user choice; the sender is the boxed PopupAction to perform, not this
        /// control, and the EventArgs carries nothing.
        /// </summary>
        public event EventHandler<EventArgs> OnExecuteHoveredItem;

        /// <summary>
        /// True between ContextMenuOpening and ContextMenuClosing of the hover frame; mouse moves
        /// then keep the hover frame's stroke hidden.
        /// </summary>
        private bool isContextMenuOpen = false;

        /// <summary>
        /// Gallery map from sheet row to preview column to style name; only preview rows appear as
        /// keys, and only odd columns within them.
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> styleCells = new Dictionary<int, Dictionary<int, string>>();

        private Dictionary<int, Dictionary<int, string>> StyleCells
        {
            get { return styleCells; }
            set { styleCells = value; }
        }

        /// <summary>
        /// Preview rows in the order AddStyleCell first saw them, which is top to bottom; Up and
        /// Down step through this list.
        /// </summary>
        private readonly List<int> styleRows = new List<int>();

        /// <summary>
        /// Style last chosen by SelectStyle; HandleKeyDown starts each arrow move from its cell.
        /// </summary>
        private string selectedStyleName = null;
        private string pendingStyleName = null;

        /// <summary>
        /// The sheet of the embedded spreadsheet that holds the gallery.
        /// </summary>
        private IWorksheet ActiveSheet
        {
            get { return spread.Workbook.ActiveSheet; }
        }

        /// <summary>
        /// Built-in groups cached by GetBuiltInStyleGroups; LoadStyles sets this to null before a
        /// full build so the groups are computed again.
        /// </summary>
        List<Tuple<string, List<BuiltInStyle>, List<string>>> builtInStyleGroups = null;

        /// <summary>
        /// InitializeComponent must run first because every later step uses spread or grid. Both
        /// frames are added to grid after its existing children, so they draw above them. The
        /// selection frame ignores hit tests, so the mouse reaches the hover frame and the spread
        /// beneath it.
        /// </summary>
        public NamedStyleViewControl()
        {
            InitializeComponent();
            AttachEvents();
            ResetSpread(null);
            hoverRect = new Rectangle();
            hoverRect.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            hoverRect.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            hoverRect.ContextMenu = HomeRibbonTabItem.CreateNamedStyleContextMenu(ContextMenuItem_Click, false);
            hoverRect.ContextMenuOpening += HoverRect_ContextMenuOpening;
            hoverRect.MouseRightButtonUp += new MouseButtonEventHandler(HoverRect_MouseRightButtonUp);
            hoverRect.ContextMenuClosing += HoverRect_ContextMenuClosing;
            grid.Children.Add(hoverRect);
            selectionRect = new Rectangle();

            selectionRect.IsHitTestVisible = false;
            grid.Children.Add(selectionRect);
        }

        /// <summary>
        /// Returns the spread to a bare state with no row or column headers, gridlines, outline,
        /// sheet tabs or scroll bars, so only formatted cells show and the surrounding scrollViewer
        /// does the scrolling.
        /// </summary>
        private void ResetSpread(GrapeCity.Core.Theme theme = null)
        {
            spread.Reset();
            spread.ViewMode = ViewMode.Compat;
            spread.Cursor = Cursors.Arrow;
            ActiveSheet.RowHeader.Visible = ActiveSheet.ColumnHeader.Visible = false;
            spread.Workbook.ActiveSheet.View.DisplayGridlines = false;
            spread.Workbook.ActiveSheet.View.DisplayOutline = false;
            spread.ShowSheetTabs = false;
            spread.ShowVerticalScroll = false;
            spread.ShowHorizontalScroll = false;
        }

        /// <summary>
        /// Keyboard navigation of the gallery, called by the owner. It first finds the selected
        /// style's row and column in StyleCells. With no selection, the lookups return default
        /// pairs, so row is 0, which is the first group's header and never a StyleCells key; this
        /// leaves rowStyles null and column 0.
        /// </summary>
        internal void HandleKeyDown(object sender, KeyEventArgs e)
        {
            int row = 0;
            int column = 0;
            int rowIndex = 0;
            Dictionary<int, string> rowStyles = null;
            KeyValuePair<int, Dictionary<int, string>> rowEntry = StyleCells.FirstOrDefault((KeyValuePair<int, Dictionary<int, string>> x) => x.Value.FirstOrDefault((KeyValuePair<int, string> y) => y.Value == selectedStyleName).Value != null);
            row = rowEntry.Key;
            if (StyleCells.ContainsKey(row))
            {
                rowStyles = StyleCells[row];
                KeyValuePair<int, string> cellEntry = rowStyles.FirstOrDefault((KeyValuePair<int, string> x) => x.Value == selectedStyleName);
                column = cellEntry.Key;
            }

            // Every key routed here is marked handled, including keys the switch ignores.
            e.Handled = true;
            switch (e.Key)
            {
                // Preview columns are two apart, so column - 2 is the previous preview in the row;
                // from the first column the move wraps to the row's last entry. Nothing happens
                // while the new-style button has focus or nothing is selected.
                case Key.Left:
                    {
                        if (btnNewStyleInfo.IsFocused || rowStyles == null)
                            return;
                        string previousStyle;
                        if (!rowStyles.ContainsKey(column - 2))
                        {
                            KeyValuePair<int, string> cellEntry = rowStyles.LastOrDefault();
                            previousStyle = cellEntry.Value;
                        }
                        else
                        {
                            previousStyle = rowStyles[column - 2];
                        }

                        SelectStyle(previousStyle);
                        break;
                    }
                // Mirror of Left using column + 2, wrapping from the last preview to the row's
                // first entry; for example, column 11 moves to the first entry because 13 is no
                // key.
                case Key.Right:
                    {
                        if (btnNewStyleInfo.IsFocused || rowStyles == null)
                            return;
                        string nextStyle;
                        if (!rowStyles.ContainsKey(column + 2))
                        {
                            KeyValuePair<int, string> cellEntry = rowStyles.FirstOrDefault();
                            nextStyle = cellEntry.Value;
                        }
                        else
                        {
                            nextStyle = rowStyles[column + 2];
                        }

                        SelectStyle(nextStyle);
                        break;
                    }
                // From the top row, or with no selection (IndexOf gives -1), the first Up moves
                // focus to the new-style button and clears the selection. A second Up, with the
                // button focused, continues with rowIndex equal to the row count and so lands in
                // the last row.
                case Key.Up:
                    {
                        rowIndex = styleRows.IndexOf(row);
                        if (rowIndex <= 0)
                        {
                            rowIndex = styleRows.Count;
                            if (Keyboard.FocusedElement != btnNewStyleInfo)
                            {
                                btnNewStyleInfo.Focus();
                                selectedStyleName = (hoveredStyleName = null);
                                selectionRect.Stroke = new SolidColorBrush(Colors.Transparent);
                                break;
                            }
                        }

                        if (btnNewStyleInfo.IsFocused)
                        {
                            spread.Focus();
                        }

                        // Example: with three preview rows, rowIndex 3 after wrapping gives
                        // previousIndex 2, the last row. Reaching index 0 scrolls the viewer to
                        // the top so the first group's header shows too.
                        int previousIndex = rowIndex - 1;
                        rowStyles = StyleCells[styleRows[previousIndex]];
                        if (previousIndex == 0 && scrollViewer.VerticalOffset > 0.0)
                        {
                            scrollViewer.ScrollToTop();
                        }

                        // The same column is kept when the target row has it; a shorter row falls
                        // back to its first entry.
                        string upperStyle;
                        if (!rowStyles.ContainsKey(column))
                        {
                            KeyValuePair<int, string> cellEntry = rowStyles.FirstOrDefault();
                            upperStyle = cellEntry.Value;
                        }
                        else
                        {
                            upperStyle = rowStyles[column];
                        }

                        SelectStyle(upperStyle);
                        break;
                    }
                // Down from the last row moves focus to the new-style button and clears the
                // selection. With no selection IndexOf gives -1, so rowIndex + 1 is 0 and Down
                // from the button lands in the first row.
                case Key.Down:
                    {
                        rowIndex = styleRows.IndexOf(row);
                        if (rowIndex >= styleRows.Count - 1)
                        {
                            rowIndex = -1;
                            btnNewStyleInfo.Focus();
                            selectedStyleName = (hoveredStyleName = null);
                            selectionRect.Stroke = new SolidColorBrush(Colors.Transparent);
                            break;
                        }

                        if (btnNewStyleInfo.IsFocused)
                        {
                            spread.Focus();
                        }

                        rowStyles = StyleCells[styleRows[rowIndex + 1]];
                        string lowerStyle;
                        if (!rowStyles.ContainsKey(column))
                        {
                            KeyValuePair<int, string> cellEntry = rowStyles.FirstOrDefault();
                            lowerStyle = cellEntry.Value;
                        }
                        else
                        {
                            lowerStyle = rowStyles[column];
                        }

                        SelectStyle(lowerStyle);
                        break;
                    }
                // Return on the new-style button requests the new-style action with no pending
                // name; anywhere else it applies the hovered style.
                case Key.Return:
                    if (e.OriginalSource != null)
                    {
                        Button button = e.OriginalSource as Button;
                        if (button != null && button.Name.Equals(btnNewStyleInfo.Name))
                        {
                            hoveredStyleName = null;
                            PendingStyleName = null;
                            this.OnExecuteHoveredItem?.Invoke(PopupAction.Choice3, new EventArgs());
                            break;
                        }
                    }

                    // SelectStyle also sets hoveredStyleName, so Return applies the keyboard
                    // selection as well as a hovered preview.
                    PendingStyleName = hoveredStyleName;
                    this.OnExecuteHoveredItem?.Invoke(PopupAction.Apply, new EventArgs());
                    break;
                // Escape passes PopupAction -1 to the handler.
                case Key.Escape:
                    this.OnExecuteHoveredItem?.Invoke((PopupAction)(-1), new EventArgs());
                    e.Handled = true;
                    break;
                // N is a shortcut for the new-style action, the same request the button makes.
                case Key.N:
                    hoveredStyleName = null;
                    PendingStyleName = null;
                    this.OnExecuteHoveredItem?.Invoke(PopupAction.Choice3, new EventArgs());
                    break;
            }
        }

        /// <summary>
        /// Passing null as the property name tells listeners that every property may have changed.
        /// </summary>
        public void RaisePropertyChanged()
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        /// <summary>
        /// Selects a style by name and moves the selection frame onto its cell; both
        /// selectedStyleName and hoveredStyleName take the name. An empty name does nothing, and an
        /// unknown name yields the default row 0, which TryGetValue rejects, so nothing changes.
        /// With deferred true, the frame is placed at ContextIdle priority, after pending layout
        /// and rendering, so cell positions are read once the gallery has been laid out.
        /// </summary>
        public void SelectStyle(string styleName, bool deferred = false)
        {
            if (!string.IsNullOrEmpty(styleName))
            {
                int row;
                if ((row = (from x in StyleCells
                            where (from y in x.Value
                                   where y.Value == styleName
                                   select y).FirstOrDefault().Value != null
                            select x).FirstOrDefault().Key) == -1)
                    return;

                Dictionary<int, string> rowStyles;
                if (StyleCells.TryGetValue(row, out rowStyles))
                {
                    KeyValuePair<int, string> cellEntry = rowStyles.FirstOrDefault((KeyValuePair<int, string> x) => x.Value == styleName);
                    hoveredStyleName = (selectedStyleName = styleName);
                    if (deferred)
                    {
                        base.Dispatcher!.BeginInvoke(new Action(delegate
                        {
                            double left = 0.0;
                            double top = 0.0;
                            spread.GetCellAbsolutePosition(row, cellEntry.Key, out left, out top);
                            PlaceHighlight(ref selectionRect, (int)left, (int)top);
                        }), System.Windows.Threading.DispatcherPriority.ContextIdle, Array.Empty<object>());
                    }
                    else
                    {
                        double left = 0.0;
                        double top = 0.0;
                        spread.GetCellAbsolutePosition(row, cellEntry.Key, out left, out top);
                        PlaceHighlight(ref selectionRect, (int)left, (int)top);
                    }
                }
            }
        }

        /// <summary>
        /// When the menu closes, the pending name is cleared to empty, so later actions need a
        /// fresh hover or selection.
        /// </summary>
        private void HoverRect_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            isContextMenuOpen = false;
            PendingStyleName = string.Empty;
        }

        /// <summary>
        /// The fifth menu item is disabled when the hovered style is the workbook's Normal style.
        /// PendingStyleName takes the hovered name when the menu opens, so the item clicked later
        /// acts on the style under the pointer.
        /// </summary>
        private void HoverRect_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            MenuItem menuItem = hoverRect.ContextMenu.Items[4] as MenuItem;
            menuItem.IsEnabled = hoveredStyleName != spread.Workbook.Styles[BuiltInStyle.Normal].Name;
            isContextMenuOpen = true;
            PendingStyleName = hoveredStyleName;
        }

        /// <summary>
        /// Each menu item carries its PopupAction in CommandParameter, which is forwarded as the
        /// event's sender.
        /// </summary>
        private void ContextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            PopupAction action = (PopupAction)menuItem.CommandParameter;
            this.OnExecuteHoveredItem?.Invoke(action, new EventArgs());
        }

        /// <summary>
        /// A left click applies the style only if the last mouse move ended over a preview cell.
        /// </summary>
        private void NamedStyleViewControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsHovering)
            {
                PendingStyleName = hoveredStyleName;
                this.OnExecuteHoveredItem?.Invoke(PopupAction.Apply, new EventArgs());
            }
        }

        /// <summary>
        /// Wheel input over the spread is redirected to the outer scroll viewer by
        /// Spread_PreviewMouseWheel.
        /// </summary>
        private void AttachEvents()
        {
            base.MouseLeftButtonUp += NamedStyleViewControl_MouseLeftButtonUp;
            spread.MouseMove += Spread_MouseMove;
            spread.PreviewMouseWheel += Spread_PreviewMouseWheel;
        }

        /// <summary>
        /// Works in three modes. A style name refreshes just that preview after copying the style
        /// from source, and expects the name to be already shown. Without a name, the first call
        /// builds the gallery; later calls return unless reload is true, which resets the spread,
        /// syncs every style from source and rebuilds.
        /// </summary>
        public void LoadStyles(BelnoRex source, bool reload = false, string styleName = "")
        {
            lblNewCellStyle.Content = ResourceHelper.GetString("Ribbon_Home_Styles_NamedStyleInfo_New");
            if (!string.IsNullOrEmpty(styleName))
            {
                int row;
                if ((row = (from x in StyleCells
                            where (from y in x.Value
                                   where y.Value == styleName
                                   select y).FirstOrDefault().Value != null
                            select x).FirstOrDefault().Key) == -1)
                    return;

                Dictionary<int, string> rowStyles = StyleCells[row];
                int column = rowStyles.FirstOrDefault((KeyValuePair<int, string> x) => x.Value == styleName).Key;
                SyncStyles(source, spread, styleName);
                RefreshStyleCell(row, column, styleName);
            }
            else
            {
                if (stylesApplied)
                {
                    if (reload)
                    {
                        ResetSpread(null);
                    }
                    else
                    {
                        return;
                    }
                }

                // The spread takes the source workbook's theme, and the built-in group cache is
                // dropped so GetBuiltInStyleGroups reads visibility again from the updated styles.
                spread.Workbook.ApplyTheme(source.Workbook.Theme);
                builtInStyleGroups = null;
                stylesApplied = true;
                if (reload)
                {
                    SyncStyles(source, spread, "");
                }

                spread.Workbook.Styles.Merge(source.Workbook, YesNoCancel.Yes);
                // Clearing the rows lets AddStyleGroup append each group at RowCount. Thirteen
                // columns give six 100-wide preview columns at odd indexes, separated by 8-wide
                // spacer columns at even indexes 0 to 10; column 12 keeps its default width.
                ActiveSheet.RowCount = 0;
                ActiveSheet.ColumnCount = 13;
                ActiveSheet.Columns[1].ColumnWidth = 100;
                ActiveSheet.Columns[3].ColumnWidth = 100;
                ActiveSheet.Columns[5].ColumnWidth = 100;
                ActiveSheet.Columns[7].ColumnWidth = 100;
                ActiveSheet.Columns[9].ColumnWidth = 100;
                ActiveSheet.Columns[11].ColumnWidth = 100;
                ActiveSheet.Columns[0].ColumnWidth = 8;
                ActiveSheet.Columns[2].ColumnWidth = 8;
                ActiveSheet.Columns[4].ColumnWidth = 8;
                ActiveSheet.Columns[6].ColumnWidth = 8;
                ActiveSheet.Columns[8].ColumnWidth = 8;
                ActiveSheet.Columns[10].ColumnWidth = 8;
                List<Tuple<string, List<BuiltInStyle>, List<string>>> groups = GetStyleGroups(spread);
                // The maps and height are rebuilt together with the rows, so row keys stay in step
                // with the sheet.
                StyleCells.Clear();
                styleRows.Clear();
                TotalHeight = 0;
                foreach (Tuple<string, List<BuiltInStyle>, List<string>> group in groups)
                {
                    AddStyleGroup(group.Item1, group.Item2, group.Item3);
                }

                // The spread is sized to the sum of row heights so all rows show without the
                // spread scrolling; on reload, when that height changed, grid is resized to the
                // new height plus the spread's top margin.
                bool heightChanged = spread.Height != (double)TotalHeight;
                spread.Height = TotalHeight;
                if (reload & heightChanged)
                {
                    grid.Height = (double)TotalHeight + spread.Margin.Top;
                }
            }
        }

        /// <summary>
        /// With a name, only that style is copied. Otherwise every source style is copied, then
        /// target styles whose names the source lacks are deleted. Deletions are gathered into a
        /// list first because deleting while walking Styles by index would shift the indexes still
        /// to visit.
        /// </summary>
        private void SyncStyles(BelnoRex source, BelnoRex target, string styleName = "")
        {
            if (!string.IsNullOrEmpty(styleName))
            {
                SyncStyle(source, target, styleName);
                return;
            }

            for (int i = 0, count = source.Workbook.Styles.Count; i < count; i++)
            {
                SyncStyle(source, target, source.Workbook.Styles[i].Name);
            }

            List<IStyle> obsoleteStyles = new List<IStyle>();
            for (int i = 0, count = target.Workbook.Styles.Count; i < count; i++)
            {
                IStyle style = target.Workbook.Styles[i];
                if (style != null)
                {
                    IStyle sourceStyle = source.Workbook.Styles[style.Name];
                    if (sourceStyle == null)
                    {
                        obsoleteStyles.Add(style);
                    }
                }
            }

            for (int i = 0; i < obsoleteStyles.Count; i++)
            {
                obsoleteStyles[i]?.Delete();
            }
        }

        /// <summary>
        /// Copies one named style from source to target, creating it in the target when missing; a
        /// name the source lacks does nothing.
        /// </summary>
        private void SyncStyle(BelnoRex source, BelnoRex target, string styleName = "")
        {
            IStyle sourceStyle = source.Workbook.Styles[styleName];
            if (sourceStyle != null)
            {
                string name = sourceStyle.Name;
                if (target.Workbook.Styles[name] == null)
                {
                    target.Workbook.Styles.Add(name, null);
                }

                // Formatting is copied only when the source workbook has an active sheet; the
                // Include flags below are copied either way.
                if (source.Workbook.ActiveSheet != null)
                {
                    StyleFormat format = ((GrapeCity.Spreadsheet.Styles)source.Workbook.Styles).GetStyleFormat(sourceStyle);
                    // A gradient fill is rebuilt through the target workbook's styles from the
                    // effect read in the source, instead of being assigned as read.
                    if (format.Fill.HasGradientEffect)
                    {
                        GradientFillEffect effect = ((GrapeCity.Spreadsheet.Workbook)source.Workbook).Styles.GetGradientEffect(format.Fill);
                        format.Fill = ((GrapeCity.Spreadsheet.Workbook)target.Workbook).Styles.CreateGradientFill(effect);
                    }

                    // A custom source style replaces a built-in target style of the same name,
                    // which is deleted before Modify writes the format.
                    if (!sourceStyle.BuiltIn)
                    {
                        IStyle existingStyle = target.Workbook.Styles[name];
                        if (existingStyle != null && existingStyle.BuiltIn)
                        {
                            existingStyle.Delete();
                        }
                    }

                    ((GrapeCity.Spreadsheet.Styles)target.Workbook.Styles).Modify(name, format, false);
                }

                IStyle targetStyle = target.Workbook.Styles[name];
                if (targetStyle != null)
                {
                    targetStyle.IncludeNumber = sourceStyle.IncludeNumber;
                    targetStyle.IncludeAlignment = sourceStyle.IncludeAlignment;
                    targetStyle.IncludeFont = sourceStyle.IncludeFont;
                    targetStyle.IncludeBorder = sourceStyle.IncludeBorder;
                    targetStyle.IncludePatterns = sourceStyle.IncludePatterns;
                    targetStyle.IncludeProtection = sourceStyle.IncludeProtection;
                }
            }
        }

        /// <summary>
        /// Appends one group below the current rows: a header, then for each batch of six previews
        /// a spacer row and a preview row, one more spacer after the last preview, then the footer.
        /// Example with 7 previews starting at row 0: header 0, spacer 1, previews 2, spacer 3,
        /// previews 4, spacer 5, footer 6, adding 25 + 8 + 22 + 8 + 22 + 8 + 10 = 103 to
        /// TotalHeight. An empty list adds nothing.
        /// </summary>
        private void AddStyleGroup(string groupName, List<BuiltInStyle> builtInStyles, List<string> styleNames)
        {
            if (builtInStyles.Count == 0)
                return;

            int rowIndex = ActiveSheet.RowCount;
            bool hasNames = styleNames.Count > 0;
            AddGroupHeader(ref rowIndex, groupName);
            int column = 0;
            int itemRow = rowIndex;
            for (int i = 0; i < builtInStyles.Count; i++)
            {
                if (i % 6 == 0)
                {
                    AddSpacerRow(ref rowIndex);
                    ActiveSheet.InsertRows(rowIndex++, 1);
                    ActiveSheet.Rows[rowIndex - 1].RowHeight = 22;
                    TotalHeight += 22;
                }

                if (i == builtInStyles.Count - 1)
                {
                    AddSpacerRow(ref rowIndex);
                }
            }

            // This pass fills the preview rows the first pass created. itemRow advances by 2 per
            // batch, so itemRow - 1 is the preview row, and i % 6 * 2 + 1 gives columns 1, 3 and
            // so on up to 11. In the example above, i = 6 gives itemRow 5, so the cell goes to row
            // 4, column 1.
            for (int i = 0; i < builtInStyles.Count; i++)
            {
                if (i % 6 == 0)
                {
                    itemRow += 2;
                }

                column = i % 6 * 2 + 1;
                // Custom groups pass real names in styleNames alongside Normal placeholders;
                // built-in groups pass no names, so the name comes from the spread's built-in
                // style.
                string styleName = hasNames && styleNames[i] != null ? styleNames[i] : spread.Workbook.Styles[builtInStyles[i]].Name;
                AddStyleCell(itemRow - 1, column, styleName);
            }

            AddGroupFooter(ref rowIndex);
        }

        /// <summary>
        /// Inserts a 25-high header row, writes the title in column 0 on the bold baseline in
        /// Calibri with no fill, then merges the row across all columns. The ref index is left on
        /// the row after the header.
        /// </summary>
        private void AddGroupHeader(ref int rowIndex, string title)
        {
            ActiveSheet.InsertRows(rowIndex++, 1);
            IRange range = ActiveSheet.Cells[rowIndex - 1, 0, rowIndex - 1, ActiveSheet.ColumnCount - 1];
            ResetCellFormat(range);
            range.RowHeight = 25;
            TotalHeight += 25;
            range = ActiveSheet.Cells[rowIndex - 1, 0];
            ResetCellFormat(range);
            range.Text = title;
            range.Font.Name = "Calibri";
            range = ActiveSheet.Cells[rowIndex - 1, 0, rowIndex - 1, ActiveSheet.ColumnCount - 1];
            range.Interior.ApplyInterior(GrapeCity.Spreadsheet.Fill.NoFill);
            LimitCellFormat(range);
            range.Merge(false, true, false);
        }

        /// <summary>
        /// Inserts a 10-high footer row that closes a group, merged across all columns, with fill,
        /// borders and font cleared.
        /// </summary>
        private void AddGroupFooter(ref int rowIndex)
        {
            ActiveSheet.InsertRows(rowIndex++, 1);
            IRange range = ActiveSheet.Cells[rowIndex - 1, 0, rowIndex - 1, ActiveSheet.ColumnCount - 1];
            ClearCellFormat(range);
            range.Merge(false, true, false);
            range.RowHeight = 10;
            TotalHeight += 10;
            range.Borders[BordersIndex.EdgeTop].LineStyle = BorderLineStyle.None;
            range.Borders[BordersIndex.EdgeBottom].LineStyle = BorderLineStyle.None;
            range.Borders[BordersIndex.EdgeBottom].Color = groupBorderColor;
        }

        /// <summary>
        /// Inserts an 8-high empty row between a header and previews or between preview rows; its
        /// format is cleared and then set to the plain baseline.
        /// </summary>
        private void AddSpacerRow(ref int rowIndex)
        {
            ActiveSheet.InsertRows(rowIndex++, 1);
            ClearCellFormat(ActiveSheet.Rows[rowIndex - 1]);
            ActiveSheet.Rows[rowIndex - 1].RowHeight = 8.0;
            TotalHeight += 8;
            ResetCellFormat(ActiveSheet.Rows[rowIndex - 1]);
        }

        /// <summary>
        /// Records a preview in StyleCells and styleRows, then writes the name into the cell and
        /// formats it with that style. The non-bold baseline is applied before ApplyStyle, then
        /// LimitCellFormat trims what would not suit a small preview. A second name at the same row
        /// and column makes Dictionary.Add throw.
        /// </summary>
        private void AddStyleCell(int row, int column, string styleName)
        {
            IRange range = ActiveSheet.Cells[row, column];
            range.ColumnWidth = 100;
            if (!styleRows.Contains(row))
            {
                styleRows.Add(row);
            }

            Dictionary<int, string> rowStyles = StyleCells.ContainsKey(row) ? StyleCells[row] : null;
            if (rowStyles == null)
            {
                rowStyles = new Dictionary<int, string>();
                StyleCells.Add(row, rowStyles);
            }

            rowStyles.Add(column, styleName);
            range.Text = styleName;
            ResetCellFormat(range, isBold: false);
            range.ApplyStyle(styleName);
            LimitCellFormat(range);
        }

        /// <summary>
        /// Formats an existing preview again after its style changed, in the same order as
        /// AddStyleCell but with the bold baseline and without touching the maps or text.
        /// </summary>
        private void RefreshStyleCell(int row, int column, string styleName)
        {
            IRange range = ActiveSheet.Cells[row, column];
            ResetCellFormat(range);
            range.ApplyStyle(styleName);
            LimitCellFormat(range);
        }

        /// <summary>
        /// Plain baseline: empty font at size 11 in black, no wrap, left and vertically centred, no
        /// borders or rotation. Headers keep bold; previews pass isBold false.
        /// </summary>
        private void ResetCellFormat(IRange range, bool isBold = true)
        {
            range.Font.ApplyFont(GrapeCity.Spreadsheet.Font.Empty);
            range.Font.Size = 11.0;
            range.WrapText = false;
            range.HorizontalAlignment = GrapeCity.Spreadsheet.HorizontalAlignment.Left;
            range.VerticalAlignment = GrapeCity.Spreadsheet.VerticalAlignment.Center;
            range.Borders.ApplyBorder(GrapeCity.Spreadsheet.Border.NoBorder);
            range.Borders[BordersIndex.EdgeTop].LineStyle = BorderLineStyle.None;
            range.Borders[BordersIndex.EdgeBottom].LineStyle = BorderLineStyle.None;
            range.Orientation = 0;
            range.Font.Bold = isBold;
            range.Font.Strikethrough = false;
            range.Font.Italic = false;
            range.ShrinkToFit = false;
            range.Font.Underline = UnderlineStyle.None;
            range.Font.Color = GrapeCity.Spreadsheet.Color.FromKnownColor(GrapeCity.Core.KnownColor.Black, 0.0);
        }

        /// <summary>
        /// Caps the font at 15 and removes indent, rotation, superscript, subscript and diagonal
        /// borders; for example, a style with an 18-point font previews at 15.
        /// </summary>
        private void LimitCellFormat(IRange range)
        {
            if (range.Font.Size > 15.0)
            {
                range.Font.Size = 15.0;
            }

            range.IndentLevel = 0;
            range.Orientation = 0;
            range.Font.Superscript = false;
            range.Font.Subscript = false;
            range.Borders[BordersIndex.DiagonalDown].LineStyle = BorderLineStyle.None;
            range.Borders[BordersIndex.DiagonalUp].LineStyle = BorderLineStyle.None;
        }

        /// <summary>
        /// Removes borders, fill and font from the range.
        /// </summary>
        private void ClearCellFormat(IRange range)
        {
            range.Borders.ApplyBorder(GrapeCity.Spreadsheet.Border.NoBorder);
            range.Interior.ApplyInterior(GrapeCity.Spreadsheet.Fill.NoFill);
            range.Font.ApplyFont(GrapeCity.Spreadsheet.Font.Empty);
        }

        /// <summary>
        /// Returns the groups AddStyleGroup lays out: a custom group first, if there is one, then
        /// the built-in groups. Styles from index BuiltInVisibleCount on that are not built in form
        /// the custom group. Each gets a Normal placeholder, so the two lists stay the same length
        /// and AddStyleGroup's empty check passes.
        /// </summary>
        public List<Tuple<string, List<BuiltInStyle>, List<string>>> GetStyleGroups(BelnoRex sheet)
        {
            IWorkbook workbook = sheet.Workbook;
            IStyles styles = workbook.Styles;
            int count = styles.Count;
            List<Tuple<string, List<BuiltInStyle>, List<string>>> groups = new List<Tuple<string, List<BuiltInStyle>, List<string>>>();
            List<BuiltInStyle> builtInStyles = new List<BuiltInStyle>();
            List<string> styleNames = new List<string>();
            string customGroupName = null;

            for (int i = ((GrapeCity.Spreadsheet.Workbook)sheet.Workbook).Styles.BuiltInVisibleCount; i < count; i++)
            {
                IStyle style = styles[i];
                if (style != null && !style.BuiltIn)
                {
                    if (customGroupName == null)
                    {
                        customGroupName = ResourceHelper.GetString("Dialog_Colors_Custom");
                    }

                    builtInStyles.Add(BuiltInStyle.Normal);
                    styleNames.Add(style.Name);
                }
            }

            if (styleNames.Count > 0)
            {
                groups.Add(new Tuple<string, List<BuiltInStyle>, List<string>>(customGroupName, builtInStyles, styleNames));
            }

            groups.AddRange(GetBuiltInStyleGroups(sheet));
            return groups;
        }

        /// <summary>
        /// Builds five groups once, in fixed order: Normal, Bad, Good and Neutral; Calculation to
        /// Warning; Heading1 to Total; the accent styles; Comma to Percent. A style is listed only
        /// if the workbook has it and Styles.IsHidden is false, and a group left empty is dropped.
        /// The result is cached, so later calls return it whatever sheet they pass until LoadStyles
        /// clears the cache.
        /// </summary>
        private List<Tuple<string, List<BuiltInStyle>, List<string>>> GetBuiltInStyleGroups(BelnoRex sheet)
        {
            if (builtInStyleGroups == null)
            {
                builtInStyleGroups = new List<Tuple<string, List<BuiltInStyle>, List<string>>>();
                IWorkbook workbook = sheet.Workbook;
                IStyles styles = workbook.Styles;
                List<BuiltInStyle> list = new List<BuiltInStyle>();
                string groupName = ResourceHelper.GetString("Ribbon_Home_NamedStyle_GoodBandNeutral");
                IStyle style = styles[BuiltInStyle.Normal];
                if (style != null && !Styles.IsHidden(style))
                {
                    list.Add(BuiltInStyle.Normal);
                }

                style = styles[BuiltInStyle.Bad];
                if (style != null && !Styles.IsHidden(style))
                {
                    list.Add(BuiltInStyle.Bad);
                }

                style = styles[BuiltInStyle.Good];
                if (style != null && !Styles.IsHidden(style))
                {
                    list.Add(BuiltInStyle.Good);
                }

                style = styles[BuiltInStyle.Neutral];
                if (style != null && !Styles.IsHidden(style))
                {
                    list.Add(BuiltInStyle.Neutral);
                }

                if (list.Count > 0)
                {
                    builtInStyleGroups.Add(new Tuple<string, List<BuiltInStyle>, List<string>>(groupName, list, new List<string>()));
                    // A fresh list is needed because the tuple just added holds this one.
                    list = new List<BuiltInStyle>();
                }

                groupName = ResourceHelper.GetString("Ribbon_Home_NamedStyle_DataModel");
                if (styles[BuiltInStyle.Calculation] != null && !Styles.IsHidden(styles[BuiltInStyle.Calculation]))
                {
                    list.Add(BuiltInStyle.Calculation);
                }

                if (styles[BuiltInStyle.Check] != null && !Styles.IsHidden(styles[BuiltInStyle.Check]))
                {
                    list.Add(BuiltInStyle.Check);
                }

                if (styles[BuiltInStyle.Explanatory] != null && !Styles.IsHidden(styles[BuiltInStyle.Explanatory]))
                {
                    list.Add(BuiltInStyle.Explanatory);
                }

                if (styles[BuiltInStyle.InputStyle] != null && !Styles.IsHidden(styles[BuiltInStyle.InputStyle]))
                {
                    list.Add(BuiltInStyle.InputStyle);
                }

                if (styles[BuiltInStyle.Linked] != null && !Styles.IsHidden(styles[BuiltInStyle.Linked]))
                {
                    list.Add(BuiltInStyle.Linked);
                }

                if (styles[BuiltInStyle.Note] != null && !Styles.IsHidden(styles[BuiltInStyle.Note]))
                {
                    list.Add(BuiltInStyle.Note);
                }

                if (styles[BuiltInStyle.OutputStyle] != null && !Styles.IsHidden(styles[BuiltInStyle.OutputStyle]))
                {
                    list.Add(BuiltInStyle.OutputStyle);
                }

                if (styles[BuiltInStyle.Warning] != null && !Styles.IsHidden(styles[BuiltInStyle.Warning]))
                {
                    list.Add(BuiltInStyle.Warning);
                }

                if (list.Count > 0)
                {
                    builtInStyleGroups.Add(new Tuple<string, List<BuiltInStyle>, List<string>>(groupName, list, new List<string>()));
                    list = new List<BuiltInStyle>();
                }

                groupName = ResourceHelper.GetString("Ribbon_Home_NamedStyle_TitlesHeadings");
                if (styles[BuiltInStyle.Heading1] != null && !Styles.IsHidden(styles[BuiltInStyle.Heading1]))
                {
                    list.Add(BuiltInStyle.Heading1);
                }

                if (styles[BuiltInStyle.Heading2] != null && !Styles.IsHidden(styles[BuiltInStyle.Heading2]))
                {
                    list.Add(BuiltInStyle.Heading2);
                }

                if (styles[BuiltInStyle.Heading3] != null && !Styles.IsHidden(styles[BuiltInStyle.Heading3]))
                {
                    list.Add(BuiltInStyle.Heading3);
                }

                if (styles[BuiltInStyle.Heading4] != null && !Styles.IsHidden(styles[BuiltInStyle.Heading4]))
                {
                    list.Add(BuiltInStyle.Heading4);
                }

                if (styles[BuiltInStyle.Title] != null && !Styles.IsHidden(styles[BuiltInStyle.Title]))
                {
                    list.Add(BuiltInStyle.Title);
                }

                if (styles[BuiltInStyle.Total] != null && !Styles.IsHidden(styles[BuiltInStyle.Total]))
                {
                    list.Add(BuiltInStyle.Total);
                }

                if (list.Count > 0)
                {
                    builtInStyleGroups.Add(new Tuple<string, List<BuiltInStyle>, List<string>>(groupName, list, new List<string>()));
                    list = new List<BuiltInStyle>();
                }

                groupName = ResourceHelper.GetString("Ribbon_Home_NamedStyle_ThemedCellStyles");
                // Accents come in four passes over Accent1 to Accent6: the 20, 40 and 60 variants,
                // then the plain accents, so with none hidden each preview row holds one variant.
                if (styles[BuiltInStyle.Accent1_20] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent1_20]))
                {
                    list.Add(BuiltInStyle.Accent1_20);
                }

                if (styles[BuiltInStyle.Accent2_20] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent2_20]))
                {
                    list.Add(BuiltInStyle.Accent2_20);
                }

                if (styles[BuiltInStyle.Accent3_20] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent3_20]))
                {
                    list.Add(BuiltInStyle.Accent3_20);
                }

                if (styles[BuiltInStyle.Accent4_20] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent4_20]))
                {
                    list.Add(BuiltInStyle.Accent4_20);
                }

                if (styles[BuiltInStyle.Accent5_20] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent5_20]))
                {
                    list.Add(BuiltInStyle.Accent5_20);
                }

                if (styles[BuiltInStyle.Accent6_20] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent6_20]))
                {
                    list.Add(BuiltInStyle.Accent6_20);
                }

                if (styles[BuiltInStyle.Accent1_40] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent1_40]))
                {
                    list.Add(BuiltInStyle.Accent1_40);
                }

                if (styles[BuiltInStyle.Accent2_40] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent2_40]))
                {
                    list.Add(BuiltInStyle.Accent2_40);
                }

                if (styles[BuiltInStyle.Accent3_40] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent3_40]))
                {
                    list.Add(BuiltInStyle.Accent3_40);
                }

                if (styles[BuiltInStyle.Accent4_40] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent4_40]))
                {
                    list.Add(BuiltInStyle.Accent4_40);
                }

                if (styles[BuiltInStyle.Accent5_40] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent5_40]))
                {
                    list.Add(BuiltInStyle.Accent5_40);
                }

                if (styles[BuiltInStyle.Accent6_40] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent6_40]))
                {
                    list.Add(BuiltInStyle.Accent6_40);
                }

                if (styles[BuiltInStyle.Accent1_60] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent1_60]))
                {
                    list.Add(BuiltInStyle.Accent1_60);
                }

                if (styles[BuiltInStyle.Accent2_60] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent2_60]))
                {
                    list.Add(BuiltInStyle.Accent2_60);
                }

                if (styles[BuiltInStyle.Accent3_60] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent3_60]))
                {
                    list.Add(BuiltInStyle.Accent3_60);
                }

                if (styles[BuiltInStyle.Accent4_60] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent4_60]))
                {
                    list.Add(BuiltInStyle.Accent4_60);
                }

                if (styles[BuiltInStyle.Accent5_60] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent5_60]))
                {
                    list.Add(BuiltInStyle.Accent5_60);
                }

                if (styles[BuiltInStyle.Accent6_60] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent6_60]))
                {
                    list.Add(BuiltInStyle.Accent6_60);
                }

                if (styles[BuiltInStyle.Accent1] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent1]))
                {
                    list.Add(BuiltInStyle.Accent1);
                }

                if (styles[BuiltInStyle.Accent2] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent2]))
                {
                    list.Add(BuiltInStyle.Accent2);
                }

                if (styles[BuiltInStyle.Accent3] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent3]))
                {
                    list.Add(BuiltInStyle.Accent3);
                }

                if (styles[BuiltInStyle.Accent4] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent4]))
                {
                    list.Add(BuiltInStyle.Accent4);
                }

                if (styles[BuiltInStyle.Accent5] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent5]))
                {
                    list.Add(BuiltInStyle.Accent5);
                }

                if (styles[BuiltInStyle.Accent6] != null && !Styles.IsHidden(styles[BuiltInStyle.Accent6]))
                {
                    list.Add(BuiltInStyle.Accent6);
                }

                if (list.Count > 0)
                {
                    builtInStyleGroups.Add(new Tuple<string, List<BuiltInStyle>, List<string>>(groupName, list, new List<string>()));
                    list = new List<BuiltInStyle>();
                }

                groupName = ResourceHelper.GetString("Ribbon_Home_NamedStyle_NumberFormat");
                if (styles[BuiltInStyle.Comma] != null && !Styles.IsHidden(styles[BuiltInStyle.Comma]))
                {
                    list.Add(BuiltInStyle.Comma);
                }

                if (styles[BuiltInStyle.Comma_0] != null && !Styles.IsHidden(styles[BuiltInStyle.Comma_0]))
                {
                    list.Add(BuiltInStyle.Comma_0);
                }

                if (styles[BuiltInStyle.Currency] != null && !Styles.IsHidden(styles[BuiltInStyle.Currency]))
                {
                    list.Add(BuiltInStyle.Currency);
                }

                if (styles[BuiltInStyle.Currency_0] != null && !Styles.IsHidden(styles[BuiltInStyle.Currency_0]))
                {
                    list.Add(BuiltInStyle.Currency_0);
                }

                if (styles[BuiltInStyle.Percent] != null && !Styles.IsHidden(styles[BuiltInStyle.Percent]))
                {
                    list.Add(BuiltInStyle.Percent);
                }

                if (list.Count > 0)
                {
                    builtInStyleGroups.Add(new Tuple<string, List<BuiltInStyle>, List<string>>(groupName, list, new List<string>()));
                    list = new List<BuiltInStyle>();
                }
            }

            return builtInStyleGroups;
        }

        /// <summary>
        /// The wheel is handled here so the spread does not scroll; the outer viewer moves by a
        /// third of the delta, for example 40 units toward the top for a notch of 120.
        /// </summary>
        private void Spread_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta / 3);
        }

        /// <summary>
        /// Right-clicking the hover frame reads the style under the pointer again, with the stroke
        /// shown.
        /// </summary>
        private void HoverRect_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(spread);
            UpdateHover(point);
        }

        /// <summary>
        /// Same new-style request as the N key, but the pending name becomes empty rather than
        /// null.
        /// </summary>
        private void btnNewStyleInfo_Click(object sender, RoutedEventArgs e)
        {
            hoveredStyleName = null;
            PendingStyleName = string.Empty;
            this.OnExecuteHoveredItem?.Invoke(PopupAction.Choice3, new EventArgs());
        }

        /// <summary>
        /// IsHovering is cleared first and set again by UpdateHover only over a preview, so leaving
        /// the previews stops left clicks from applying. While the context menu is open, the frame
        /// gets no stroke.
        /// </summary>
        private void Spread_MouseMove(object sender, MouseEventArgs e)
        {
            IsHovering = false;
            Point point = e.GetPosition(spread);
            UpdateHover(point, !isContextMenuOpen);
        }

        /// <summary>
        /// Hides and collapses the hover frame, then, if a preview is under the point, moves the
        /// frame there with the name as tooltip. hoveredStyleName keeps its old value when no
        /// preview is found.
        /// </summary>
        private void UpdateHover(Point position, bool showStroke = true)
        {
            hoverRect.Stroke = new SolidColorBrush(Colors.Transparent);
            hoverRect.Width = (hoverRect.Height = 0.0);
            int x;
            int y;
            string styleName;
            if (TryGetStyleAt(position, out x, out y, out styleName))
            {
                hoverRect.ToolTip = styleName;
                PlaceHighlight(ref hoverRect, x, y, showStroke);
                IsHovering = true;
                hoveredStyleName = styleName;
            }
        }

        /// <summary>
        /// Collapses the hover frame and clears both names to empty, so a later Apply passes an
        /// empty name.
        /// </summary>
        public void ClearHover()
        {
            hoverRect.Width = (hoverRect.Height = 0.0);
            hoveredStyleName = string.Empty;
            PendingStyleName = string.Empty;
        }

        /// <summary>
        /// Frames a preview cell whose top-left is (x, y). The margin moves the rectangle 4 left
        /// and 4 up, and 107 by 29 covers the 100 by 22 cell with padding; a cell at (120, 60)
        /// gives 116 to 223 across and 56 to 85 down. The stroke is set only when showStroke is
        /// true. The method ends by giving keyboard focus to the rectangle.
        /// </summary>
        private void PlaceHighlight(ref Rectangle rectangle, int x, int y, bool showStroke = true)
        {
            rectangle.Focusable = false;
            spread.Focusable = false;
            rectangle.Margin = new Thickness(x - 3 - 1, y - 3 - 1, 0.0, 0.0);
            rectangle.Width = 107.0;
            rectangle.Height = 29.0;
            if (showStroke)
            {
                rectangle.Stroke = new SolidColorBrush(hoverStrokeColor);
            }

            rectangle.Focusable = true;
            spread.Focusable = true;
            spread.Focus();
            rectangle.Focus();
            Keyboard.Focus(rectangle);
        }

        /// <summary>
        /// Every assignment raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        private bool IsHovering
        {
            get { return isHovering; }
            set
            {
                isHovering = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Hit-tests a point against the gallery: only odd columns 1 to 11 can hold previews, and
        /// the row must be in StyleCells with that column. On success it returns the cell's
        /// absolute top-left and the style name; spacer, header and footer cells return false with
        /// zeroed outputs.
        /// </summary>
        private bool TryGetStyleAt(Point position, out int x, out int y, out string styleName)
        {
            int row;
            int column;
            spread.GetCellLocation(position, out row, out column);
            switch (column)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                case 9:
                case 11:
                    {
                        Dictionary<int, string> rowStyles = StyleCells.ContainsKey(row) ? StyleCells[row] : null;
                        if (StyleCells.Count > 0 && rowStyles != null && rowStyles.ContainsKey(column))
                        {
                            double left = 0.0;
                            double top = 0.0;
                            spread.GetCellAbsolutePosition(row, column, out left, out top);
                            x = (int)left;
                            y = (int)top;
                            styleName = rowStyles[column];
                            return true;
                        }

                        break;
                    }
            }

            styleName = null;
            x = 0;
            y = 0;
            return false;
        }

        /// <summary>
        /// Escape is marked handled at the parent, and every key is then passed to this control's
        /// OnPreviewKeyDown.
        /// </summary>
        private void OnPreviewParentKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
            }

            OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Registers OnPreviewParentKeyDown on the parent element, so keys routed through the
        /// parent reach this control during tunnelling.
        /// </summary>
        public override void OnApplyTemplate()
        {
            Keyboard.AddPreviewKeyDownHandler(base.Parent, this.OnPreviewParentKeyDown);
            base.OnApplyTemplate();
        }
    }
}
