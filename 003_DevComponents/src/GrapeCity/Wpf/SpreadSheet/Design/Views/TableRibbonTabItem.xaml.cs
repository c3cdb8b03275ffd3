/*
 * Drives a Fluent ribbon tab that shows and edits one spreadsheet table, found by the TableName
 * field on the active worksheet of the hosting MainWindow's MainSpread. The constructor fills
 * localized headers and screen tips. Loading the tab fills the table-style gallery and attaches
 * the style-option checkbox handlers. UpdateControlStates decides which controls are enabled from
 * the table's range, its flags and the current selections, then LoadTableProperties copies the
 * table's settings into the controls. Renames, option toggles, conversion to a range and gallery
 * actions become commands run through the workbook set's CommandManager, and most of these paths
 * set MainWindow.IsDirtied; the checkbox handlers also mirror each option into flags on the style
 * viewer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Fluent;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Controls;
using GrapeCity.Wpf.SpreadSheet.Design.Dialogs;
using GrapeCity.Wpf.SpreadSheet.Design.Theme;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using DesignResourceHelper = GrapeCity.Wpf.SpreadSheet.Design.Common.ResourceHelper;
using TableNameTextBox = GrapeCity.Wpf.SpreadSheet.Design.Controls.TableNameTextBox;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    [DesignTimeVisible(false)]
    internal partial class TableRibbonTabItem : RibbonTabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Name of the table the tab edits; each handler looks the table up again by this name in
        /// the active sheet's Tables instead of keeping a reference. With null or empty,
        /// UpdateControlStates and CommitTableName return early and the checkbox handlers skip
        /// their commands, so it must be set before those calls have any effect.
        /// </summary>
        internal string? TableName;

        public TableRibbonTabItem()
        {
            // Creates the named controls declared in markup; InitialText writes into them, so it
            // must come after this call.
            InitializeComponent();
            InitialText();
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling this again on a later Loaded
        /// event still leaves one subscription per event. Without the removal, every toggle would
        /// run its table command once per load.
        /// </summary>
        private void HookupEvents()
        {
            ckbHeaderRow.Checked -= ckbHeaderRow_Checked;
            ckbHeaderRow.Checked += ckbHeaderRow_Checked;
            ckbHeaderRow.Unchecked -= ckbHeaderRow_Unchecked;
            ckbHeaderRow.Unchecked += ckbHeaderRow_Unchecked;
            ckbTotalRow.Checked -= ckbTotalRow_Checked;
            ckbTotalRow.Checked += ckbTotalRow_Checked;
            ckbTotalRow.Unchecked -= ckbTotalRow_Unchecked;
            ckbTotalRow.Unchecked += ckbTotalRow_Unchecked;
            ckbBandedRows.Checked -= ckbBandedRows_Checked;
            ckbBandedRows.Checked += ckbBandedRows_Checked;
            ckbBandedRows.Unchecked -= ckbBandedRows_Unchecked;
            ckbBandedRows.Unchecked += ckbBandedRows_Unchecked;
            ckbFirstColumn.Checked -= ckbFirstColumn_Checked;
            ckbFirstColumn.Checked += ckbFirstColumn_Checked;
            ckbFirstColumn.Unchecked -= ckbFirstColumn_Unchecked;
            ckbFirstColumn.Unchecked += ckbFirstColumn_Unchecked;
            ckbLastColumn.Checked -= ckbLastColumn_Checked;
            ckbLastColumn.Checked += ckbLastColumn_Checked;
            ckbLastColumn.Unchecked -= ckbLastColumn_Unchecked;
            ckbLastColumn.Unchecked += ckbLastColumn_Unchecked;
            ckbBandedColumns.Checked -= ckbBandedColumns_Checked;
            ckbBandedColumns.Checked += ckbBandedColumns_Checked;
            ckbBandedColumns.Unchecked -= ckbBandedColumns_Unchecked;
            ckbBandedColumns.Unchecked += ckbBandedColumns_Unchecked;
        }

        #region Private Property

        /// <summary>
        /// Resolved on every access through the window that hosts the tab; it is null when that
        /// window is not a MainWindow, for example before the tab is in a window.
        /// </summary>
        private BelnoRex Spread => (System.Windows.Window.GetWindow(this) as MainWindow)?.MainSpread;

        /// <summary>
        /// Same window lookup as Spread but returns the window itself, which handlers use for
        /// MainSpread and for setting IsDirtied.
        /// </summary>
        private MainWindow MainWindow => System.Windows.Window.GetWindow(this) as MainWindow;

        /// <summary>
        /// Sets every group header, control header and screen tip from localized resources by key.
        /// A screen tip is only filled when the control's ToolTip is already a ScreenTip; any other
        /// tooltip object is left as it is.
        /// </summary>
        private void InitialText()
        {
            rgbProperties.Header = DesignResourceHelper.GetString("Ribbon_Table_Properties");
            rgbProperties.ToolTip = DesignResourceHelper.GetString("Ribbon_Table_Properties");
            tblTableName.Content = DesignResourceHelper.GetString("Ribbon_Table_Properties_TableName");
            if (tbTableName.ToolTip is ScreenTip screenTip)
            {
                screenTip.Title = DesignResourceHelper.GetString("Ribbon_Table_Properties_TableName_Tooltip_Title");
                screenTip.Text = DesignResourceHelper.GetString("Ribbon_Table_Properties_TableName_Tooltip_Text");
            }
            btnResizeTable.Header = DesignResourceHelper.GetString("Ribbon_Table_Properties_ResizeTable");
            if (btnResizeTable.ToolTip is ScreenTip sc1)
            {
                sc1.Title = DesignResourceHelper.GetString("Ribbon_Table_Properties_ResizeTable_Tooltip_Title");
                sc1.Text = DesignResourceHelper.GetString("Ribbon_Table_Properties_ResizeTable_Tooltip_Text");
            }
            btnConvertToRange.Header = DesignResourceHelper.GetString("Ribbon_Table_Properties_ConvertToRange");
            if (btnConvertToRange.ToolTip is ScreenTip sc2)
            {
                sc2.Title = DesignResourceHelper.GetString("Ribbon_Table_Properties_ConvertToRange_Tooltip_Title");
                sc2.Text = DesignResourceHelper.GetString("Ribbon_Table_Properties_ConvertToRange_Tooltip_Text");
            }
            rgbTableStyleOptions.Header = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions");
            ckbHeaderRow.Header = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_HeaderRow");
            if (ckbHeaderRow.ToolTip is ScreenTip sp1)
            {
                sp1.Title = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_HeaderRow_Tooltip_Title");
                sp1.Text = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_HeaderRow_Tooltip_Text");
            }
            ckbTotalRow.Header = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_TotalRow");
            if (ckbTotalRow.ToolTip is ScreenTip tr1)
            {
                tr1.Title = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_TotalRow_Tooltip_Title");
                tr1.Text = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_TotalRow_Tooltip_Text");
            }
            ckbBandedRows.Header = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_BandedRows");
            if (ckbBandedRows.ToolTip is ScreenTip br1)
            {
                br1.Title = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_BandedRows_Tooltip_Title");
                br1.Text = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_BandedRows_Tooltip_Text");
            }
            ckbFirstColumn.Header = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_FirstColumn");
            if (ckbFirstColumn.ToolTip is ScreenTip fc1)
            {
                fc1.Title = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_FirstColumn_Tooltip_Title");
                fc1.Text = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_FirstColumn_Tooltip_Text");
            }
            ckbLastColumn.Header = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_LastColumn");
            if (ckbLastColumn.ToolTip is ScreenTip lc1)
            {
                lc1.Title = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_LastColumn_Tooltip_Title");
                lc1.Text = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_LastColumn_Tooltip_Text");
            }
            ckbBandedColumns.Header = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_BandedColumns");
            if (ckbBandedColumns.ToolTip is ScreenTip bc1)
            {
                bc1.Title = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_BandedColumns_Tooltip_Title");
                bc1.Text = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_BandedColumns_Tooltip_Text");
            }
            ckbFilterButton.Header = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_FilterButton");
            if (ckbFilterButton.ToolTip is ScreenTip fb1)
            {
                fb1.Title = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_FilterButton_Tooltip_Title");
                fb1.Text = DesignResourceHelper.GetString("Ribbon_Table_TableStyleOptions_FilterButton_Tooltip_Text");
            }
            grpTableStyles.Header = DesignResourceHelper.GetString("Ribbon_Table_TableStyles");
            btnTableStyle.Header = DesignResourceHelper.GetString("Ribbon_Table_QuickStyles");
            if (btnTableStyle.ToolTip is ScreenTip bts1)
            {
                bts1.Title = DesignResourceHelper.GetString("Ribbon_Table_QuickStyles_Tooltip_Title");
                bts1.Text = DesignResourceHelper.GetString("Ribbon_Table_TableStyles_Title");
            }
            rgbUtils.Header = DesignResourceHelper.GetString("Ribbon_Home_Tools");
        }

        /// <summary>
        /// Handles an action from the style viewer's menu or item click. The sender is a
        /// PopupAction value rather than a control, and it chooses what is done with the style at
        /// the viewer's SelectedIndex. Both drop-downs are closed first, so dialogs and message
        /// boxes open over a closed ribbon.
        /// </summary>
        private void tableStylesViewerControl_OnItemExecute(object sender, EventArgs e)
        {
            btnTableStyle.IsDropDownOpen = false;
            grpTableStyles.IsDropDownOpen = false;
            // The style is picked by the viewer's SelectedIndex into the workbook's TableStyles.
            // The viewer list must therefore stay in the same order as that collection, which is
            // why it is resynchronized after every change and each time the drop-down opens.
            var tableStyle = MainWindow.MainSpread.Workbook.TableStyles[tableStylesViewerControl.SelectedIndex];

            switch ((PopupAction)sender)
            {
                case PopupAction.Choice0:
                case PopupAction.Apply:
                    // Gathers every table that overlaps any selected range of the active sheet; a
                    // table that overlaps several selected ranges is added once for each of them.
                    var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                    var selections = sheet.View.GetSelections();
                    var tables = new List<Table>();
                    for (int i = 0; i < selections.Length; i++)
                    {
                        var sel = selections[i];
                        var queryResult = sheet.Tables.Query(sel.Row, sel.Column, sel.Row2, sel.Column2);
                        for (int j = 0; j < queryResult.Length; j++)
                        {
                            tables.Add(queryResult[j]);
                        }
                    }

                    // With no style at the selected index, an empty name is passed to the command.
                    string styleName = tableStyle != null ? tableStyle.Name : string.Empty;
                        
                    // Choice0 (a click on an entry, or the menu's Maintain) runs
                    // TableStyleCommand.Apply and PopupAction.Apply (the menu's Apply) runs
                    // TableStyleCommand.Replace.
                    var command = (PopupAction)sender == PopupAction.Choice0 ? TableStyleCommand.Apply(tables.ToArray(), styleName) : TableStyleCommand.Replace(tables.ToArray(), styleName);

                    // The change goes through the workbook set's CommandManager, the same path
                    // every table change in this class uses, and the document is then marked as
                    // changed.
                    sheet.Workbook.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                    MainWindow.IsDirtied = true;
                    break;
                // Choice2 opens the table-style dialog for the picked style with the flag false.
                // Only when the dialog returns true is the document marked and the viewer list
                // rebuilt, so cancelling leaves both alone.
                case PopupAction.Choice2:
                    var dialog1 = BuiltInDialogs.TableStyle(MainWindow.MainSpread, tableStyle, false);
                    if (dialog1.ShowDialog())
                    {
                        MainWindow.IsDirtied = true;
                        this.tableStylesViewerControl.SynchorizeTableStyles(
                            MainWindow.MainSpread.Workbook.TableStyles);
                    }

                    break;
                // Choice3 opens the dialog with the picked style and the flag true, or with no
                // style and false when nothing is picked; on true the viewer is resynchronized so
                // its indexes match TableStyles again.
                case PopupAction.Choice3:
                    IDialog dialog2;
                    if (tableStyle != null)
                    {
                        dialog2 = BuiltInDialogs.TableStyle(MainWindow.MainSpread, tableStyle, true);
                    }
                    else
                    {
                        dialog2 = BuiltInDialogs.TableStyle(MainWindow.MainSpread, null, false);
                    }

                    if (dialog2.ShowDialog())
                    {
                        this.tableStylesViewerControl.SynchorizeTableStyles(
                            MainWindow.MainSpread.Workbook.TableStyles);
                        MainWindow.IsDirtied = true;
                    }

                    break;
                // Delete asks first, putting the style's name into the confirmation text. On Yes
                // the style is deleted and the viewer rebuilt, since a stale list would make the
                // next SelectedIndex point at the wrong style.
                case PopupAction.Delete:
                    if (System.Windows.MessageBox.Show(
                            string.Format(DesignResourceHelper.GetString("CONFIRM_MSG_DELETE_TABLESTYLE"), tableStyle.Name),
                            DesignResourceHelper.GetString("Message_Title"),
                            MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        tableStyle.Delete();
                        this.tableStylesViewerControl.SynchorizeTableStyles(MainWindow.MainSpread.Workbook.TableStyles);
                        MainWindow.IsDirtied = true;
                    }

                    break;
                // Choice5 makes the picked style the workbook's default; the viewer is not rebuilt
                // because the TableStyles collection itself is unchanged.
                case PopupAction.Choice5:
                    Spread.Workbook.DefaultTableStyle = tableStyle;
                    MainWindow.IsDirtied = true;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the viewer's list from the workbook's TableStyles; the drop-down handler calls
        /// it each time the gallery opens.
        /// </summary>
        internal void RefreshTableStyles()
        {
            this.tableStylesViewerControl.SynchorizeTableStyles(MainWindow.MainSpread.Workbook.TableStyles);
        }

        /// <summary>
        /// Enables or disables the controls for the table named by TableName and then reloads its
        /// properties. It returns without touching any control when no name is set or the active
        /// sheet has no table of that name.
        /// </summary>
        public void UpdateControlStates(bool enable)
        {
            if (string.IsNullOrEmpty(this.TableName))
            {
                return;
            }

            var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
            var table = sheet.Tables[this.TableName];
            if (table == null)
            {
                return;
            }

            tbTableName.IsEnabled = enable;
            btnResizeTable.IsEnabled = enable;
            // The header-row box is usable while headers are shown, so they can be hidden, or
            // while a row above or below the table is free. Example: RowCount 100, table rows 0 to
            // 99 without headers gives 0 > 0 false and 99 < 99 false, so the box is disabled.
            ckbHeaderRow.IsEnabled = enable &&
                                     (table.ShowHeaders || table.Range.Row > 0 ||
                                      table.Range.Row2 < Spread.Workbook.ActiveSheet.RowCount - 1);
            // The total-row box is usable when a row remains below the table, or when the table
            // already ends on the last row with totals shown, so they can be removed. Example with
            // RowCount 100: Row2 98 enables it; Row2 99 enables it only if ShowTotals is true.
            if (table.Range.Row2 < Spread.Workbook.ActiveSheet.RowCount - 1 ||
                (table.Range.Row2 == Spread.Workbook.ActiveSheet.RowCount - 1 && table.ShowTotals))
            {
                ckbTotalRow.IsEnabled = enable;
            }
            else
            {
                ckbTotalRow.IsEnabled = false;
            }

            ckbBandedRows.IsEnabled = enable;
            ckbFirstColumn.IsEnabled = enable;
            ckbLastColumn.IsEnabled = enable;
            ckbBandedColumns.IsEnabled = enable;
            // The filter-button box also depends on ShowHeaders: it is disabled while headers are
            // hidden.
            ckbFilterButton.IsEnabled = enable && table.ShowHeaders;

            // Convert to range stays enabled only if every selected range meets exactly one table
            // and lies inside it, either equal to its range or with both corners contained.
            // Example: table A1:D10 and selection B2:C3 enables it; C9:F12 has its far corner
            // outside and disables it; a range touching two tables disables it. With no selections
            // it stays at enable.
            var isConvertRangeBtnEnabled = enable;
            if (isConvertRangeBtnEnabled)
            {
                var selections = sheet.View.GetSelections();
                foreach (var selection in selections)
                {
                    // IntersectWith takes a ref argument, and C# does not allow the foreach
                    // variable to be passed by ref, so the local copy is used there while
                    // selection serves the Equals and Contains checks.
                    var current = selection;
                    var tables = sheet.Tables.Query(selection.Row, selection.Column, selection.Row2, selection.Column2);
                    isConvertRangeBtnEnabled = isConvertRangeBtnEnabled && tables.Length == 1 &&
                                               !tables[0].Range.IntersectWith(ref current).IsEmpty() &&
                                               (tables[0].Range.Equals(selection) ||
                                                (tables[0].Range.Contains(selection.Row, selection.Column) &&
                                                 tables[0].Range.Contains(selection.Row2, selection.Column2)));
                    if (!isConvertRangeBtnEnabled)
                    {
                        break;
                    }
                }
            }

            btnConvertToRange.IsEnabled = isConvertRangeBtnEnabled;
            // Runs after the enable states are set; with enable false it clears the name box and
            // all checkboxes.
            LoadTableProperties(enable);
        }

        /// <summary>
        /// With enable true, copies the table's name and its seven display flags into the controls;
        /// the lookup result is used without a null check, so TableName must name a table on the
        /// active sheet. With false, empties every control instead.
        /// </summary>
        public void LoadTableProperties(bool enable)
        {
            if (enable)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                tbTableName.Text = table.Name;
                ckbHeaderRow.IsChecked = table.ShowHeaders;
                ckbTotalRow.IsChecked = table.ShowTotals;
                ckbBandedRows.IsChecked = table.ShowTableStyleRowStripes;
                ckbFirstColumn.IsChecked = table.ShowTableStyleFirstColumn;
                ckbLastColumn.IsChecked = table.ShowTableStyleLastColumn;
                ckbBandedColumns.IsChecked = table.ShowTableStyleColumnStripes;
                ckbFilterButton.IsChecked = table.ShowAutoFilterDropDown;
            }
            else
            {
                // 关闭
                var tableName = this.TableName;
                // TableName is cleared while the boxes are unchecked, so the Unchecked handlers,
                // which only act when a name is set, do not run commands that would turn the
                // table's options off. The saved name is put back afterwards.
                this.TableName = null;
                this.tbTableName.Text = string.Empty;
                ckbHeaderRow.IsChecked = false;
                ckbTotalRow.IsChecked = false;
                ckbBandedRows.IsChecked = false;
                ckbFirstColumn.IsChecked = false;
                ckbLastColumn.IsChecked = false;
                ckbBandedColumns.IsChecked = false;
                ckbFilterButton.IsChecked = false;
                this.TableName = tableName;
            }
        }

        /// <summary>
        /// Puts the name of the first table overlapping the sheet's Selection into the name box
        /// without changing TableName. Nothing happens when there is no active sheet, no selection
        /// or no overlapping table.
        /// </summary>
        internal void UpdateTableNameFromSelection()
        {
            var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
            if (sheet == null)
            {
                return;
            }

            var selection = sheet.Selection;
            if (selection == null)
            {
                return;
            }

            var spreadSheet = Spread.Workbook.ActiveSheet;
            var tables = (spreadSheet.Tables as Tables)!.Query(selection.Row, selection.Column, selection.Row2,
                selection.Column2);
            if (tables.Length == 0)
            {
                return;
            }

            var table = tables[0];
            this.tbTableName.Text = table.Name;
        }

        /// <summary>
        /// 更改表名之前检查名字是否合法以及是否重复
        /// </summary>
        /// <param name="execute">进行表名修改操作</param>
        /// <returns> true:合法 false:非法</returns>
        public bool CommitTableName(bool execute)
        {
            if (string.IsNullOrEmpty(this.TableName))
            {
                return false;
            }

            var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
            var table = sheet.Tables[this.TableName];
            if (table == null)
            {
                return false;
            }

            // Checks run in order: the text must be non-empty and pass Workbook.IsValidName under
            // the calculation engine's reference style, then no defined name may use it, then no
            // other table may. An invalid name shows the InvalidName warning; a clash reaches the
            // UniqueName warning after the if; both refresh the spread, restore the box to the
            // table's current name and return false.
            if (!string.IsNullOrEmpty(this.tbTableName.Text) && Workbook.IsValidName(this.tbTableName.Text,
                Spread.Workbook.ActiveSheet, Spread.Workbook.WorkbookSet.CalculationEngine.ReferenceStyle))
            {
                var spreadSheet = Spread.Workbook.ActiveSheet as Worksheet;
                var table1 = spreadSheet!.Tables[this.tbTableName.Text];
                if (Spread.Workbook.Names[this.tbTableName.Text] == null)
                {
                    // table1 is null when no table has that name, or it is the edited table
                    // itself, so typing the current name again passes. Example: for Table1,
                    // entering "Table1" returns true and, because the names match, runs no
                    // command.
                    if (table1 == null || table1.Name == this.TableName)
                    {
                        // With execute false the method only validates. TableName is switched to
                        // the new text before the command runs, so later lookups by name find the
                        // renamed table; the overload taking a string is the one used for the
                        // rename.
                        if (execute && table.Name != this.tbTableName.Text)
                        {
                            this.TableName = this.tbTableName.Text;

                            var command = new TableActionsCommand(table as Table, this.TableName);
                            var result = spreadSheet.WorkbookSet.CommandManager.Execute(command, spreadSheet.Workbook);
                            if (result.Success)
                            {
                                MainWindow.IsDirtied = true;
                            }
                        }

                        return true;
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show(
                    DesignResourceHelper.GetString("Ribbon_Table_Properties_InvalidName"),
                    DesignResourceHelper.GetString("SpreadMessageBox_Caption"),
                    MessageBoxButton.OK, MessageBoxImage.Warning);

                Spread.Refresh();
                this.tbTableName.Text = table.Name;
                return false;
            }

            System.Windows.MessageBox.Show(
                DesignResourceHelper.GetString("Ribbon_Table_Properties_UniqueName"),
                DesignResourceHelper.GetString("SpreadMessageBox_Caption"), MessageBoxButton.OK,
                MessageBoxImage.Warning);

            Spread.Refresh();
            this.tbTableName.Text = table.Name;
            return false;
        }

        #endregion

        #region interface PropertyChanged

        public event PropertyChangedEventHandler? PropertyChanged;

        #endregion

        #region Event Handler

        /// <summary>
        /// Rebuilds the gallery and attaches the checkbox handlers once the tab is in a window,
        /// which is when Spread and MainWindow can be found.
        /// </summary>
        private void tableTabItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.tableStylesViewerControl.SynchorizeTableStyles(MainWindow.MainSpread.Workbook.TableStyles);
            HookupEvents();
        }

        /// <summary>
        /// Opens the resize dialog for the current table without blocking, through Show rather than
        /// ShowDialog. It is cast to Window so its Closed event can hand activation back to the
        /// designer. The click is marked handled even when no table name is set.
        /// </summary>
        private void btnResizeTable_Click(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                var dlg = BuiltInDialogs.ResizeTable(Spread, table);
                ((System.Windows.Window)dlg).Closed += ResizeTable_Closed;
                dlg.Show();
            }

            e.Handled = true;
        }

        /// <summary>
        /// When the resize dialog closes, the designer window found from the spread is activated
        /// again.
        /// </summary>
        private void ResizeTable_Closed(object? sender, EventArgs e)
        {
            var mainWindow = SelectionUtilities.FindDesignerWindow(Spread);
            mainWindow.Activate();
        }

        /// <summary>
        /// Skips the command when headers are already shown, so setting IsChecked from
        /// LoadTableProperties does not issue a command. On failure the message is shown and the
        /// box reverted; that raises Unchecked, which finds ShowHeaders still false and runs no
        /// command.
        /// </summary>
        private void ckbHeaderRow_Checked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (table.ShowHeaders)
                {
                    return;
                }

                var command = new TableActionsCommand(table, TableActions.ToggleHeaderRow, true);
                var result = sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                if (!result.Success)
                {
                    TableCommandFailed(result);
                    ckbHeaderRow.IsChecked = false;
                    e.Handled = true;
                    return;
                }
            }

            // Mirrors the option into the style viewer, using the same flags the drop-down handler
            // sets before RefreshState.
            this.tableStylesViewerControl._isOnShowHeaders = true;
            e.Handled = true;
        }

        /// <summary>
        /// Shows the command's CustomData text as a warning when it has any text. In every case it
        /// then returns keyboard focus to the spread.
        /// </summary>
        private void TableCommandFailed(CommandResult result)
        {
            if (result.CustomData != null)
            {
                var msg = result.CustomData.ToString();
                if (!string.IsNullOrEmpty(msg))
                {
                    System.Windows.MessageBox.Show(msg,
                        DesignResourceHelper.GetString("SpreadDesigner"),
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            System.Windows.Input.Keyboard.Focus(Spread);
        }

        /// <summary>
        /// Runs the header command only when the table currently shows headers. The viewer flag is
        /// reset to false in every case, including when no table is found.
        /// </summary>
        private void ckbHeaderRow_Unchecked(object sender, RoutedEventArgs e)
        {
            var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
            var table = string.IsNullOrEmpty(this.TableName) ? null : sheet.Tables[this.TableName];
            if (table != null && table.ShowHeaders)
            {
                if (table != null && table.ShowHeaders)
                {
                    var command = new TableActionsCommand(table as Table, TableActions.ToggleHeaderRow, false);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }

                e.Handled = true;
            }

            this.tableStylesViewerControl._isOnShowHeaders = false;
        }

        /// <summary>
        /// Same pattern as the header row. A failure reverts the box, and the Unchecked handler
        /// then sees ShowTotals false and returns without a command.
        /// </summary>
        private void ckbTotalRow_Checked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (table.ShowTotals)
                {
                    return;
                }

                var command = new TableActionsCommand(table, TableActions.ToggleTotalRow, true);
                var result = sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                if (!result.Success)
                {
                    TableCommandFailed(result);
                    ckbTotalRow.IsChecked = false;
                    e.Handled = true;
                    return;
                }
            }

            this.tableStylesViewerControl._isOnShowTotals = true;
            e.Handled = true;
        }

        /// <summary>
        /// When totals are already hidden, it returns early and the viewer's total flag keeps its
        /// earlier value. The command is built from a fresh lookup by name.
        /// </summary>
        private void ckbTotalRow_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (!table.ShowTotals)
                {
                    e.Handled = true;
                    return;
                }

                var command = new TableActionsCommand(sheet.Tables[this.TableName], TableActions.ToggleTotalRow,
                    false);
                sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
            }

            this.tableStylesViewerControl._isOnShowTotals = false;
            e.Handled = true;
        }

        /// <summary>
        /// Runs the command only when the table's flag differs from the box, so loading properties
        /// does not issue commands; the command's result is not checked here. The viewer flag is
        /// updated even without a table name.
        /// </summary>
        private void ckbBandedRows_Checked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (!table.ShowTableStyleRowStripes)
                {
                    var command = new TableActionsCommand(table, TableActions.ToggleBandedRows, true);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }
            }

            this.tableStylesViewerControl._isOnShowTableStyleRowStripes = true;
            e.Handled = true;
        }

        /// <summary>
        /// Mirror of the checked case: the banded-rows command is sent only while the table still
        /// shows row stripes.
        /// </summary>
        private void ckbBandedRows_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (table.ShowTableStyleRowStripes)
                {
                    var command = new TableActionsCommand(table, TableActions.ToggleBandedRows, false);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }
            }

            this.tableStylesViewerControl._isOnShowTableStyleRowStripes = false;
            e.Handled = true;
        }

        /// <summary>
        /// First-column option, using the same compare-then-command pattern as banded rows.
        /// </summary>
        private void ckbFirstColumn_Checked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (!table.ShowTableStyleFirstColumn)
                {
                    var command = new TableActionsCommand(table, TableActions.ToggleFirstColumn, true);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }
            }

            this.tableStylesViewerControl._isOnShowTableStyleFirstColumn = true;
            e.Handled = true;
        }

        /// <summary>
        /// Turns the first-column option off only when the table still has it on.
        /// </summary>
        private void ckbFirstColumn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (table.ShowTableStyleFirstColumn)
                {
                    var command = new TableActionsCommand(table, TableActions.ToggleFirstColumn, false);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }
            }

            this.tableStylesViewerControl._isOnShowTableStyleFirstColumn = false;
            e.Handled = true;
        }

        /// <summary>
        /// Last-column option, using the same pattern as the first column.
        /// </summary>
        private void ckbLastColumn_Checked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (!table.ShowTableStyleLastColumn)
                {
                    var command = new TableActionsCommand(table, TableActions.ToggleLastColumn, true);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }
            }

            this.tableStylesViewerControl._isOnShowTableStyleLastColumn = true;
            e.Handled = true;
        }

        /// <summary>
        /// Turns the last-column option off only when the table still has it on.
        /// </summary>
        private void ckbLastColumn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (table.ShowTableStyleLastColumn)
                {
                    var command = new TableActionsCommand(table, TableActions.ToggleLastColumn,
                        false);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }
            }

            this.tableStylesViewerControl._isOnShowTableStyleLastColumn = false;
            e.Handled = true;
        }

        /// <summary>
        /// Banded-columns option, using the same compare-then-command pattern.
        /// </summary>
        private void ckbBandedColumns_Checked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (!table.ShowTableStyleColumnStripes)
                {
                    var command = new TableActionsCommand(table, TableActions.ToggleBandedColumns, true);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }
            }

            this.tableStylesViewerControl._isOnShowTableStyleColumnStripes = true;
            e.Handled = true;
        }

        /// <summary>
        /// Turns column stripes off only when the table still shows them.
        /// </summary>
        private void ckbBandedColumns_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (table.ShowTableStyleColumnStripes)
                {
                    var command = new TableActionsCommand(table, TableActions.ToggleBandedColumns,
                        false);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }
            }

            this.tableStylesViewerControl._isOnShowTableStyleColumnStripes = false;
            e.Handled = true;
        }

        /// <summary>
        /// Same compare-then-command pattern, but no viewer flag is set, because the viewer has
        /// none for the filter button.
        /// </summary>
        private void ckbFilterButton_Checked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (!table.ShowAutoFilterDropDown)
                {
                    var command = new TableActionsCommand(table, TableActions.ToggleFilterButton, true);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Hides the filter drop-downs only when the table currently shows them.
        /// </summary>
        private void ckbFilterButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.TableName != null)
            {
                var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                var table = sheet.Tables[this.TableName];
                if (table.ShowAutoFilterDropDown)
                {
                    var command = new TableActionsCommand(table, TableActions.ToggleFilterButton,
                        false);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }
            }

            e.Handled = true;
        }

        private void btnTableStyle_DropDownOpened(object sender, EventArgs e)
        {
            // The workbook's styles are listed anew, so a style an undo took away is gone.
            RefreshTableStyles();
            // Uses the first table found in the selected ranges, scanned in selection order, as
            // the source for the gallery's preview state.
            var sheet = (Worksheet)MainWindow.MainSpread.Workbook.ActiveSheet;
            var selections = sheet.View.GetSelections();
            ITable? table = null;
            for (int i = 0; i < selections.Length; i++)
            {
                var sel = selections[i];
                var queryResult = sheet.Tables.Query(sel.Row, sel.Column, sel.Row2, sel.Column2);
                if (queryResult.Length != 0)
                {
                    table = queryResult[0];
                    break;
                }
            }

            // The six option flags are copied before RefreshState, and the table's current style
            // is selected only after the refresh, so the selection lands in the rebuilt list.
            this.tableStylesViewerControl._isOnShowTableStyleColumnStripes = table!.ShowTableStyleColumnStripes;
            this.tableStylesViewerControl._isOnShowTableStyleRowStripes = table.ShowTableStyleRowStripes;
            this.tableStylesViewerControl._isOnShowTableStyleFirstColumn = table.ShowTableStyleFirstColumn;
            this.tableStylesViewerControl._isOnShowTableStyleLastColumn = table.ShowTableStyleLastColumn;
            this.tableStylesViewerControl._isOnShowHeaders = table.ShowHeaders;
            this.tableStylesViewerControl._isOnShowTotals = table.ShowTotals;
            tableStylesViewerControl.RefreshState();
            tableStylesViewerControl.RefreshScroller();
            tableStylesViewerControl.Select(table.TableStyle);
        }

        /// <summary>
        /// The confirmation defaults to Yes. The command built from the table alone converts it
        /// back to a plain range. Focus returns to the spread after Yes even when no table name is
        /// set.
        /// </summary>
        private void btnConvertToRange_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show(
                    DesignResourceHelper.GetString("Ribbon_Table_ConvertToRangeMessage"),
                    DesignResourceHelper.GetString("SpreadMessageBox_Caption"), MessageBoxButton.YesNo,
                    MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                if (this.TableName != null)
                {
                    var sheet = (Worksheet)Spread.Workbook.ActiveSheet;
                    var table = sheet.Tables[this.TableName];
                    var command = new TableActionsCommand(table);
                    sheet.WorkbookSet.CommandManager.Execute(command, sheet.Workbook);
                }

                System.Windows.Input.Keyboard.Focus(Spread);
            }
        }

        /// <summary>
        /// Enter is marked handled so the box does not process it, and focus moves to the spread.
        /// </summary>
        private void tbTableName_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                e.Handled = true;
                System.Windows.Input.Keyboard.Focus(Spread);
            }
        }

        /// <summary>
        /// Commits the typed name with execute true. Only a rejected or unchangeable name moves
        /// focus to the spread; on success focus stays where it is.
        /// </summary>
        private void tbTableName_OnExecute(object sender, EventArgs e)
        {
            if (!CommitTableName(true))
            {
                System.Windows.Input.Keyboard.Focus(Spread);
            }
        }

        /// <summary>
        /// Passes key presses on the style button to the viewer's shortcut check.
        /// </summary>
        private void btnTableStyle_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            tableStylesViewerControl.CheckThemeShortcut(sender, e);
        }

        #endregion

        /// <summary>
        /// Returns false for a null element, otherwise the element's HasFormat value.
        /// </summary>
        internal static bool HasAnyFormat(ITableStyleElement element)
        {
            return element != null && element.HasFormat;
        }
    }
}
