/*
 * Builds the spreadsheet designer's Data ribbon tab, which holds data validation,
 * workbook-structure protection, row and column grouping, outline detail, and sort controls. The
 * constructor first fills every caption and screen tip from string resources, then attaches
 * routed-command bindings to the validation, protection and grouping buttons. All actions reach
 * the spreadsheet through the Spread property, which looks up the hosting MainWindow at call time.
 * Grouping, ungrouping and showing or hiding detail each build a RowColumnActionsCommand from the
 * active sheet's single selection area and hand it to ExecuteOutlineCommand, which shows a refused
 * command's reason. After grouping or ungrouping, the ungroup and detail buttons are enabled or
 * disabled from the sheet's current outline levels.
 */
using System.Windows;
using Fluent;
using GrapeCity.Spreadsheet;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Controls;
using GrapeCity.Wpf.SpreadSheet.Design.Dialogs;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    using MessageBox = System.Windows.MessageBox;

    [System.ComponentModel.DesignTimeVisible(false)]
	internal partial class DataRibbonTabItem : RibbonTabItem
    {
        /// <summary>
        /// InitializeComponent must run first, because localizeStrings and setCallBack both touch
        /// the named controls that the markup creates.
        /// </summary>
        public DataRibbonTabItem()
        {
            InitializeComponent();
            localizeStrings();
            setCallBack();
        }

        /// <summary>
        /// Looks up the window on every read instead of caching it, so it may only be read once the
        /// tab sits inside a MainWindow. Before that, Window.GetWindow yields null, the cast keeps
        /// the null, and reading MainSpread throws.
        /// </summary>
        private BelnoRex Spread
        {
            get
            {
                return ((MainWindow) Window.GetWindow(this)).MainSpread;
            }
        }

        /// <summary>
        /// Unlike Spread, this returns null instead of throwing when the tab has no window yet. The
        /// CanExecute handlers test it before they touch Spread.
        /// </summary>
        private MainWindow MWindow
        {
            get
            {
                return (MainWindow) Window.GetWindow(this);
            }
        }

        /// <summary>
        /// Runs once from the constructor and sets text only, never behaviour. Every visible string
        /// comes from a ResourceHelper key, so changing wording means changing the resource values
        /// rather than this code.
        /// </summary>
        private void localizeStrings()
        {
            grpDataTools.Header = ResourceHelper.GetString("Ribbon_Data_DataTools");
            grpDataTools.ToolTip = ResourceHelper.GetString("Ribbon_Data_DataTools");
            btnValidation.Header = ResourceHelper.GetString("Ribbon_Data_DataTools_DataValidation_Text");

            // The validation button's tooltip is expected to be a ScreenTip declared in markup. If
            // it is anything else, the as-cast gives null and the tip keeps whatever text the
            // markup gave it.
            ScreenTip validationTip = btnValidation.ToolTip as ScreenTip;
            if (validationTip != null)
            {
                validationTip.Title = ResourceHelper.GetString("Ribbon_Data_DataTools_DataValidation_Title");
                validationTip.Text = ResourceHelper.GetString("Ribbon_Data_DataTools_DataValidation_ToolTip");
            }
            setValidation.Header = ResourceHelper.GetString("Ribbon_Data_DataTools_DataValidation");
            setCirclesInvalid.Header = ResourceHelper.GetString("Ribbon_Data_DataTools_DataValidation_CircleInvalid");
            clearCirclesInvalid.Header = ResourceHelper.GetString("Ribbon_Data_DataTools_DataValidation_ClearCircles");

            grpProtect.Header = ResourceHelper.GetString("Ribbon_Data_Protect_Title");
            grpProtect.ToolTip = ResourceHelper.GetString("Ribbon_Data_Protect_Title");
            btnProtectSheet.Header = ResourceHelper.GetString("Ribbon_Data_Protect_ProtectWorkbook_Tooltip_Title");
            // The protect button gets a new ScreenTip that replaces any markup tooltip, and its
            // title reuses the same key as the button header.
            btnProtectSheet.ToolTip = new ScreenTip()
                                          {
                                              Text =
                                                  ResourceHelper.GetString(
                                                      "Ribbon_Data_Protect_ProtectWorkbook_Tooltip_Text"),
                                              Title =
                                                  ResourceHelper.GetString(
                                                      "Ribbon_Data_Protect_ProtectWorkbook_Tooltip_Title")
                                          };
            // The sort group and the Sort button below share the same header and tip keys, so both
            // always show identical text.
            grpSort.Header = ResourceHelper.GetString("Ribbon_Data_Protect_Sort_Tooltip_Title");
            grpSort.ToolTip = new ScreenTip()
                                  {
                                      Text = ResourceHelper.GetString("Ribbon_Data_Protect_Sort_Tooltip_Text"),
                                      Title = ResourceHelper.GetString("Ribbon_Data_Protect_Sort_Tooltip_Title")
                                  };
            btnSortASC.ToolTip = new ScreenTip()
                                     {
                                         Text = ResourceHelper.GetString("Ribbon_Data_Protect_SortASC_Tooltip_Text"),
                                         Title = ResourceHelper.GetString("Ribbon_Data_Protect_SortASC_Tooltip_Title")
                                     };
            btnSortDES.ToolTip = new ScreenTip()
                                     {
                                         Text = ResourceHelper.GetString("Ribbon_Data_Protect_SortDES_Tooltip_Text"),
                                         Title = ResourceHelper.GetString("Ribbon_Data_Protect_SortDES_Tooltip_Title")
                                     };
            btnSort.Header = ResourceHelper.GetString("Ribbon_Data_Protect_Sort_Tooltip_Title");
            btnSort.ToolTip = new ScreenTip()
                                  {
                                      Text = ResourceHelper.GetString("Ribbon_Data_Protect_Sort_Tooltip_Text"),
                                      Title = ResourceHelper.GetString("Ribbon_Data_Protect_Sort_Tooltip_Title")
                                  };

            // The outline group's header and tooltip are plain strings; only the buttons inside it
            // get ScreenTips.
            grpOutline.Header = ResourceHelper.GetString("Ribbon_Data_Group_Outline");
            grpOutline.ToolTip = ResourceHelper.GetString("Ribbon_Data_Group_Outline");
            btnGroup.Header = ResourceHelper.GetString("Ribbon_Data_Group_Tooltip_Title");
            btnGroup.ToolTip = new ScreenTip()
                                          {
                                              Text = ResourceHelper.GetString("Ribbon_Data_Group_Tooltip_Text"),
                                              Title = ResourceHelper.GetString("Ribbon_Data_Group_Tooltip_Title")
                                          };
            btnUnGroup.Header = ResourceHelper.GetString("Ribbon_Data_Ungroup_Tooltip_Title");
            btnUnGroup.ToolTip = new ScreenTip()
            {
                Text = ResourceHelper.GetString("Ribbon_Data_Ungroup_Tooltip_Text"),
                Title = ResourceHelper.GetString("Ribbon_Data_Ungroup_Tooltip_Title")
            };
            btnShowDetail.Header = ResourceHelper.GetString("Ribbon_Data_ShowDetail_Tooltip_Title");
            btnShowDetail.ToolTip = new ScreenTip()
            {
                Text = ResourceHelper.GetString("Ribbon_Data_ShowDetail_Tooltip_Text"),
                Title = ResourceHelper.GetString("Ribbon_Data_ShowDetail_Tooltip_Title")
            };
            btnHideDetail.Header = ResourceHelper.GetString("Ribbon_Data_HideDetail_Tooltip_Title");
            btnHideDetail.ToolTip = new ScreenTip()
            {
                Text = ResourceHelper.GetString("Ribbon_Data_HideDetail_Tooltip_Text"),
                Title = ResourceHelper.GetString("Ribbon_Data_HideDetail_Tooltip_Title")
            };
        }

        /// <summary>
        /// Each button gets a CommandBinding on itself and then has its Command set. When a button
        /// raises a routed command with no explicit target, the routing starts at that button, so
        /// its own binding is found first and decides both CanExecute and Executed.
        /// </summary>
        private void setCallBack()
        {
            btnProtectSheet.CommandBindings.Add(new CommandBinding(DesignerCommands.ProtectSheet, (a,b) => protectStructureSettingButton_Click(a,b),(a,b) => protectStructureSettingButton_CanExecute(a,b)));
            btnProtectSheet.Command = DesignerCommands.ProtectSheet;
            // btnGroup and btnUnGroup both use GroupDesigner. Because each binding lives on its
            // own button, the same command runs Group_Executed from one button and
            // UnGroup_Executed from the other. Both share one enable rule.
            btnGroup.CommandBindings.Add(new CommandBinding(DesignerCommands.GroupDesigner, (a, b) => Group_Executed(a, b), (a, b) => GroupButton_CanExecute(a, b)));
            btnGroup.Command = DesignerCommands.GroupDesigner;
            btnUnGroup.CommandBindings.Add(new CommandBinding(DesignerCommands.GroupDesigner, (a, b) => UnGroup_Executed(a, b), (a, b) => GroupButton_CanExecute(a, b)));
            btnUnGroup.Command = DesignerCommands.GroupDesigner;
            // The Data Validation item and the split button's face open the same dialog.
            setValidation.CommandBindings.Add(new CommandBinding(DesignerCommands.SetValidation, (a, b) => SetValidation_Executed(a, b), (a, b) => ValidationCircles_CanExecute(a, b)));
            setValidation.Command = DesignerCommands.SetValidation;
            // btnValidation gets a binding but no Command. Its Click handler executes
            // SetValidation with btnValidation as the target, so the binding above is reached
            // directly.
            btnValidation.CommandBindings.Add(new CommandBinding(DesignerCommands.SetValidation, (a, b) => SetValidation_Executed(a, b), (a, b) => ValidationCircles_CanExecute(a, b)));
            btnValidation.Click += (a, b) => DesignerCommands.SetValidation.Execute(null, btnValidation);
            // The circle commands call the active sheet straight away, not through the command
            // manager. They share the validation enable rule, so they are disabled while no sheet
            // is active.
            setCirclesInvalid.CommandBindings.Add(new CommandBinding(DesignerCommands.CircleInvalid, (a, b) => Spread.ActiveSheet.CircleInvalid(), (a, b) => ValidationCircles_CanExecute(a, b)));
            setCirclesInvalid.Command = DesignerCommands.CircleInvalid;
            clearCirclesInvalid.CommandBindings.Add(new CommandBinding(DesignerCommands.ClearCircles, (a, b) => Spread.ActiveSheet.ClearCircles(), (a, b) => ValidationCircles_CanExecute(a, b)));
            clearCirclesInvalid.Command = DesignerCommands.ClearCircles;
        }

        /// <summary>
        /// The Data Validation dialog for the selection; its OK runs through the command manager,
        /// which marks the document changed.
        /// </summary>
        private void SetValidation_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A fresh dialog is built for the current Spread on every execution, and its return
            // value is not examined here.
            BuiltInDialogs.DataValidation(Spread).ShowDialog(double.NaN, double.NaN);
        }

        /// <summary>
        /// All four validation commands use this handler, so they enable and disable together.
        /// </summary>
        private void ValidationCircles_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // MWindow is checked first, as for the group buttons: Spread needs the window.
            e.CanExecute = MWindow != null && Spread != null && Spread.ActiveSheet != null;
        }

        /// <summary>
        /// Hosts an OutlineSettingControl for the current spread inside a modal DialogWindow. The
        /// dialog's result is ignored, so any change it makes must be applied by the control
        /// itself.
        /// </summary>
        private void ShowOutLineSettingsDialog(object sender, RoutedEventArgs e)
        {
            OutlineSettingControl outline =
                new OutlineSettingControl(this.Spread);
            DialogWindow dw = new DialogWindow();
            dw.Title = ResourceHelper.GetString("Ribbon_Settings");
            ((IDialogHost)dw).DialogControl = outline;
            dw.ShowDialog();
        }

        #region Protect Workbook Structure
        /// <summary>
        /// If the structure is protected, it first calls Unprotect(null), and when that returns
        /// true nothing else happens. For example, a structure protected with a password makes that
        /// call return false, so isUnprotect stays true and the dialog opens with the unprotect
        /// title. An unprotected workbook skips the call and opens the dialog in protect mode.
        /// </summary>
        private void protectStructureSettingButton_Click(object sender, ExecutedRoutedEventArgs e)
        {
            bool isUnprotect = false;
            if (Spread.Workbook.ProtectStructure)
            {
                isUnprotect = true;
                if (Spread.Workbook.Unprotect(null))
                {
                    return;
                }
            }

            DialogWindow dw = new DialogWindow();
            ProtectStructureControl control = new ProtectStructureControl(Spread, isUnprotect);
            if (isUnprotect)
            {
                dw.Title = ResourceHelper.GetString("ProtectStructureControl.UnprotectTitle");
            }
            else
            {
                dw.Title = ResourceHelper.GetString("ProtectStructureControl.Title");
            }
            ((IDialogHost)dw).DialogControl = control;
            // Syncs the toggle with the workbook's Protection before the modal dialog opens, so a
            // cancelled dialog still leaves the toggle matching the workbook.
            btnProtectSheet.IsChecked = ((Workbook)Spread.Workbook).Protection != ProtectionMode.None;
            if (dw.ShowDialog() == true)
            {
                // Only an OK result marks the document changed and re-reads Protection, because
                // only then can the dialog have altered it.
                this.MWindow.IsDirtied = true;
                btnProtectSheet.IsChecked = ((Workbook)Spread.Workbook).Protection != ProtectionMode.None;
            }
        }

        /// <summary>
        /// Always enabled, regardless of whether a window or spread is present yet.
        /// </summary>
        private void protectStructureSettingButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion
        #region Group, UnGroup
        /// <summary>
        /// Runs a grouping or outline command; one the sheet refuses (its rows or columns are
        /// protected) shows its reason.
        /// </summary>
        internal static void ExecuteOutlineCommand(GrapeCity.Spreadsheet.Commands.CommandManager manager, GrapeCity.Spreadsheet.Commands.Command command)
        {
            // A failed command whose CustomData is null produces no message, so that refusal
            // passes silently.
            var result = manager.Execute(command);
            if (!result.Success && result.CustomData != null)
            {
                MessageBox.Show(result.CustomData.ToString(), ResourceHelper.GetString("SpreadMessageBox_Caption"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// If the selection has more than one area, it warns and groups nothing. Otherwise it picks
        /// the axis from the selection's shape. On a 500-row by 100-column sheet, selecting rows 3
        /// to 7 across all 100 columns gives RowCount 5 below 500 and ColumnCount 100, so rows 3 to
        /// 7 are grouped. Selecting all rows but fewer columns groups those columns. Any other
        /// shape asks the user through OutlineRowColumnChoice.
        /// </summary>
        private void Group_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IWorksheet sheet = Spread.Workbook.ActiveSheet;
            IRange sheetSelection = sheet.Selection;
            if (sheetSelection.Areas.Count > 1)
            {
                MessageBox.Show(ResourceHelper.GetString("Multiple_Select_Warning"), ResourceHelper.GetString("SpreadMessageBox_Caption"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // The first constructor flag is false for rows and true for columns, and the last
                // flag is true here for grouping. A sheet with zero columns also goes to row
                // grouping.
                if ((sheetSelection.ColumnCount == sheet.ColumnCount && sheetSelection.RowCount < sheet.RowCount) || (sheet.ColumnCount == 0))
                {
                    GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand command =
                            new GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand(false, (Worksheet)sheet,
                                                                                        sheetSelection.Rows.Row,
                                                                                        sheetSelection.Rows.Row2, true);
                        ExecuteOutlineCommand(sheet.Workbook.WorkbookSet.CommandManager, command);
                }
                else if ((sheetSelection.RowCount == sheet.RowCount && sheetSelection.ColumnCount < sheet.ColumnCount) || (sheet.RowCount == 0))
                {
                    GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand command =
                            new GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand(true, (Worksheet)sheet,
                                                                                        sheetSelection.Columns.Column,
                                                                                        sheetSelection.Columns.Column2,
                                                                                        true);
                        ExecuteOutlineCommand(sheet.Workbook.WorkbookSet.CommandManager, command);
                }
                else
                {
                    OutlineRowColumnChoice choice =
                                        new OutlineRowColumnChoice(Spread, false);
                    DialogWindow dw = new DialogWindow();
                    dw.Title = ResourceHelper.GetString("OutlineRowColumnChoice.Title");
                    ((IDialogHost)dw).DialogControl = choice;
                    dw.ShowDialog();
                }
            }
            // Runs after every branch, including the warning and the choice dialog. If either axis
            // still has an outline level other than 0, the ungroup, show-detail and hide-detail
            // buttons stay usable; otherwise they are disabled.
            bool allowDetail = (((Worksheet)sheet).LayoutManager.GetMaxOutlineLevel(true) != 0) ||
                            (((Worksheet)sheet).LayoutManager.GetMaxOutlineLevel(false) != 0);
            dataTabItem.btnUnGroup.IsEnabled = allowDetail;
            dataTabItem.btnShowDetail.IsEnabled = allowDetail;
            dataTabItem.btnHideDetail.IsEnabled = allowDetail;
        }

        /// <summary>
        /// Needs the window, spread, active sheet and selection all present. When the sheet has
        /// rows and columns, the first clause alone enables the button. The other clauses cover an
        /// empty axis: with 0 rows and 10 columns, a selection of 0 rows by 4 columns passes
        /// through the third clause.
        /// </summary>
        private void GroupButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (MWindow != null && Spread != null)
            {
                IWorksheet sheet = Spread.Workbook.ActiveSheet;
                if (sheet != null)
                {
                    IRange sheetSelection = sheet.Selection;
                    if (sheetSelection != null)
                    {
                        int rowCount = sheet.RowCount;
                        int colCount = sheet.ColumnCount;
                        if ((rowCount > 0 && colCount > 0) || (sheetSelection.RowCount <= rowCount && sheetSelection.ColumnCount == colCount) 
                            || (sheetSelection.RowCount == rowCount && sheetSelection.ColumnCount <= colCount))
                        {
                            e.CanExecute = true;
                            return ;
                        }
                    }
                }
            }

            // Any missing piece, or a shape no clause accepts, falls through to here and disables
            // the button.
            e.CanExecute = false;
        }

        /// <summary>
        /// Uses the same shape rules as Group_Executed, but without the zero-count fallbacks, and
        /// passes false as the last flag so the command ungroups.
        /// </summary>
        private void UnGroup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IRange sheetSelection = Spread.Workbook.ActiveSheet.Selection;
            Worksheet worksheet = (Worksheet)Spread.Workbook.ActiveSheet;
            if (sheetSelection.Areas.Count > 1)
            {
                MessageBox.Show(ResourceHelper.GetString("Multiple_Select_Warning"), ResourceHelper.GetString("SpreadMessageBox_Caption"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // Rows are chosen only when the selection spans every column but strictly fewer
                // rows than the sheet has. For example, rows 10 to 12 of a 500-row sheet, selected
                // across all columns, are ungrouped as rows.
                if (sheetSelection.RowCount < Spread.Workbook.ActiveSheet.RowCount && sheetSelection.ColumnCount == Spread.Workbook.ActiveSheet.ColumnCount)
                {

                    GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand command =
                            new GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand(false, worksheet,
                                                                                        sheetSelection.Rows.Row,
                                                                                        sheetSelection.Rows.Row2, false);
                    ExecuteOutlineCommand(worksheet.Workbook.WorkbookSet.CommandManager, command);
                }
                else if (sheetSelection.RowCount == Spread.Workbook.ActiveSheet.RowCount && sheetSelection.ColumnCount < Spread.Workbook.ActiveSheet.ColumnCount)
                {
                    GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand command =
                            new GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand(true, worksheet,
                                                                                        sheetSelection.Columns.Column,
                                                                                        sheetSelection.Columns.Column2,
                                                                                        false);
                    ExecuteOutlineCommand(worksheet.Workbook.WorkbookSet.CommandManager, command);
                }
                else
                {
                    // The second argument is true here and false in Group_Executed, which puts the
                    // choice control in ungroup mode.
                    OutlineRowColumnChoice choice =
                                        new OutlineRowColumnChoice(Spread, true);
                    DialogWindow dw = new DialogWindow();
                    dw.Title = ResourceHelper.GetString("OutlineRowColumnChoice.TitleUnGroup");
                    ((IDialogHost)dw).DialogControl = choice;
                    dw.ShowDialog();
                }
            }
            // The same recomputation as after grouping. Removing the last group sets both levels
            // to 0, which disables the three buttons.
            bool allowDetail = (((Worksheet)Spread.Workbook.ActiveSheet).LayoutManager.GetMaxOutlineLevel(true) != 0) ||
                            (((Worksheet)Spread.Workbook.ActiveSheet).LayoutManager.GetMaxOutlineLevel(false) != 0);
            dataTabItem.btnUnGroup.IsEnabled = allowDetail;
            dataTabItem.btnShowDetail.IsEnabled = allowDetail;
            dataTabItem.btnHideDetail.IsEnabled = allowDetail;
        }

        /// <summary>
        /// A selection that is null or has several areas does nothing and, unlike grouping, shows
        /// no warning. The row and column bounds picked here are passed to the show-detail command.
        /// </summary>
        private void showDetail_Click(object sender, RoutedEventArgs e)
        {
            IWorksheet sheet = Spread.Workbook.ActiveSheet;
            IRange sheetSelection = sheet.Selection;

            if ((sheetSelection != null) && (sheetSelection.Areas.Count == 1))
            {
                // Spanning every column means Column is 0 and Column2 is ColumnCount - 1. On a
                // 20-column sheet, columns 0 to 19 qualify.
                bool isEntireCol = sheetSelection.Column == 0 && sheetSelection.Column2 == sheet.ColumnCount - 1 ;
                bool isEntireRow = sheetSelection.Row == 0 && sheetSelection.Row2 == sheet.RowCount - 1;

                // For example, selecting rows 2 to 4 across all 20 columns passes rows 2 and 4
                // with -1 for both columns, so only those rows are acted on.
                if (isEntireCol && !isEntireRow)
                {
                    GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand command =
                           new GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand((Worksheet)sheet, sheetSelection.Rows.Row, -1, sheetSelection.Rows.Row2, -1, true);
                    ExecuteOutlineCommand(sheet.Workbook.WorkbookSet.CommandManager, command);
                }
                else if (isEntireRow && !isEntireCol)
                {
                    GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand command =
                           new GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand((Worksheet)sheet, -1, sheetSelection.Columns.Column, -1, sheetSelection.Columns.Column2, true);
                    ExecuteOutlineCommand(sheet.Workbook.WorkbookSet.CommandManager, command);
                }
                else
                {
                    // A selection that spans both axes or neither passes the full rectangle to the
                    // command. The final true marks this as showing detail.
                    GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand command =
                           new GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand((Worksheet)sheet, sheetSelection.Rows.Row, sheetSelection.Columns.Column, sheetSelection.Rows.Row2, sheetSelection.Columns.Column2, true);
                    ExecuteOutlineCommand(sheet.Workbook.WorkbookSet.CommandManager, command);

                }
            }
        }

        /// <summary>
        /// Mirrors showDetail_Click, picking bounds the same way but passing false as the final
        /// flag so the detail is hidden.
        /// </summary>
        private void hideDetail_Click(object sender, RoutedEventArgs e)
        {
            IWorksheet sheet = Spread.Workbook.ActiveSheet;
            IRange sheetSelection = sheet.Selection;
            if ((sheetSelection != null) && (sheetSelection.Areas.Count == 1))
            {
                bool isEntireCol = sheetSelection.Column == 0 && sheetSelection.Column2 == sheet.ColumnCount - 1 ;
                bool isEntireRow = sheetSelection.Row == 0 && sheetSelection.Row2 == sheet.RowCount - 1;

                if (isEntireCol && !isEntireRow)
                {
                    GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand command =
                           new GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand((Worksheet)sheet, sheetSelection.Rows.Row, -1, sheetSelection.Rows.Row2, -1, false);
                    ExecuteOutlineCommand(sheet.Workbook.WorkbookSet.CommandManager, command);

                }
                else if (!isEntireCol && isEntireRow)
                {
                    GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand command =
                           new GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand((Worksheet)sheet, -1, sheetSelection.Columns.Column, -1, sheetSelection.Columns.Column2, false);
                    ExecuteOutlineCommand(sheet.Workbook.WorkbookSet.CommandManager, command);
                }
                else
                {
                    // A selection spanning both axes or neither falls through here, just as in
                    // showDetail_Click.
                    GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand command =
                           new GrapeCity.Spreadsheet.Commands.RowColumnActionsCommand((Worksheet)sheet, sheetSelection.Rows.Row, sheetSelection.Columns.Column, sheetSelection.Rows.Row2, sheetSelection.Columns.Column2, false);
                    ExecuteOutlineCommand(sheet.Workbook.WorkbookSet.CommandManager, command);
                }

            }
        }
        #endregion
        #region Sort
        /// <summary>
        /// The spread is passed as the command target. When CanExecute refuses, for instance
        /// because the selection cannot be sorted, nothing happens and no message is shown.
        /// </summary>
        private void SortASC_Executed(object sender, RoutedEventArgs e)
        {
            if (BuiltInCommands.SortSelection.CanExecute(GrapeCity.Spreadsheet.SortOrder.Ascending, Spread))
            {
                BuiltInCommands.SortSelection.Execute(GrapeCity.Spreadsheet.SortOrder.Ascending, Spread);
            }
        }

        /// <summary>
        /// Same as SortASC_Executed except that it uses Descending.
        /// </summary>
        private void SortDES_Executed(object sender, RoutedEventArgs e)
        {
            if (BuiltInCommands.SortSelection.CanExecute(GrapeCity.Spreadsheet.SortOrder.Descending, Spread))
            {
                BuiltInCommands.SortSelection.Execute(GrapeCity.Spreadsheet.SortOrder.Descending, Spread);
            }
        }
        /// <summary>
        /// Opens the sort dialog for the active sheet by name. A null dialog means nothing is
        /// shown, and a cancel skips the follow-up call on the spread.
        /// </summary>
        private void Sort_Executed(object sender, RoutedEventArgs e)
        {
            IDialog dialog = BuiltInDialogs.Sort(Spread, Spread.Workbook.ActiveSheet.Name, true, false);
            // A sort made with OK changes the workbook.
            if (dialog != null && dialog.ShowDialog(double.NaN, double.NaN))
            {
                SelectionUtilities.ExecuteOnWindow(Spread);
            }
        }
        #endregion

    }
}
