/*
 * Drives the spreadsheet designer's Fluent ribbon. It localizes headers and refreshes each tab's
 * buttons from the main spread control's active sheet, active-cell style, selection, tables,
 * charts and clipboard. Refreshes come in three ways: RefreshRibbon, UpdateRibbonState (only the
 * selected tab) and UpdateContextualTabs (every tab, plus showing or hiding the Table and Chart
 * Design tabs); changing the selected tab also re-enters UpdateRibbonState. When tab groups are
 * disabled, the _errorPanel flag makes the preview mouse handler swallow clicks on ribbon groups.
 * File buttons hand off to DocumentManager.Instance, mostly after ending a pending cell edit, and
 * then refresh styles and contextual tabs; the control registers itself as the IToggleable service
 * when it is constructed.
 */
using DevComponents.WPF.Controls;
using Fluent;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Spreadsheet.Options;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Behaviors;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.MessageBox;
using GrapeCity.Wpf.SpreadSheet.Design.Resource;
using GrapeCity.Wpf.SpreadSheet.Design.Views;
using GrapeCity.Wpf.SpreadSheet.UI;
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RibbonTabItem = Fluent.RibbonTabItem;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;


namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// Interaction logic for RibbonView.xaml
    /// </summary>
    internal partial class RibbonView : UserControl, IToggleable
    {
        #region Class members

        /// <summary>
        /// Backs IsActive; in the Loaded handler it decides, together with _showApplyCancelButtons,
        /// whether the Save buttons start enabled.
        /// </summary>
        private bool _isDesignMode;
        private bool _showApplyCancelButtons;
        /// <summary>
        /// True while the tab named "runtimeTabItem" is selected, so ShowRuntime and HideRuntime
        /// each run once per entry to or exit from that tab.
        /// </summary>
        private bool _runtime;
        /// <summary>
        /// The tab last recorded by a tab change or SetActiveTab; compared with the Table and Chart
        /// Design tabs to move selection to Home when one of them is hidden.
        /// </summary>
        private RibbonTabItem tabItemCurrent;
        /// <summary>
        /// Cleared when a hidden Table tab hands the selection back to Home.
        /// </summary>
        private bool _showingBackstage;
        /// <summary>
        /// Holds the inverse of the last SetTabsEnabled call; read by the preview mouse handler and
        /// by the null-sheet test in UpdateRibbonState.
        /// </summary>
        private bool _errorPanel;
        /// <summary>
        /// Name of the table that held the active cell at the last ContainTable call; the Table tab
        /// is reselected only when this name changes, so moving within one table leaves the user's
        /// tab choice alone.
        /// </summary>
        private string _activeTableName;
        private IShapeRange _previousSelection;

        internal bool IsRuntimeActive
        {
            get { return _runtime; }
        }

        /// <summary>
        /// The setter always forwards the value to ApplyButtonsVisible, even when IsActive is
        /// unchanged; that setter itself ignores repeated values.
        /// </summary>
        public bool IsActive
        {
            get { return _isDesignMode; }
            set
            {
                if (_isDesignMode != value)
                {
                    _isDesignMode = value;
                }
                ApplyButtonsVisible = value;
            }
        }

        /// <summary>
        /// Both buttons are collapsed rather than hidden when false, so they take no room;
        /// visibility is written only when the value actually changes.
        /// </summary>
        public bool ApplyButtonsVisible
        {
            get { return _showApplyCancelButtons; }
            set
            {
                if (_showApplyCancelButtons != value)
                {
                    _showApplyCancelButtons = value;
                    this.ApplyButton.Visibility = _showApplyCancelButtons ? Visibility.Visible : Visibility.Collapsed;
                    this.ApplyandExitButton.Visibility = _showApplyCancelButtons ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Null whenever the DataContext is not a SpreadSheetDesignerViewModel.
        /// </summary>
        private SpreadSheetDesignerViewModel ViewModel
        {
            get { return this.DataContext as SpreadSheetDesignerViewModel; }
        }
        #endregion //Class members

        #region Constructors
        public RibbonView()
        {
            // Must run first: the named ribbon elements used by InitStrings and by the handler
            // subscriptions below exist only after the XAML is loaded.
            InitializeComponent();

            this.InitStrings();

            resourceDictionary.Source = Views.MainWindow.UriRibbonResource();

            // Lets other code resolve this ribbon as IToggleable; its Reset selects the Home tab.
            AppServices.Services.ServiceContainer.Register<IToggleable>(this);

            this.ribbon.SelectedTabChanged += this.tabs_SelectedTabChanged;
            this.mainMenuBackstage.IsOpenChanged += RecentsItemMainWindowHandler;
            this.mainMenuTabControl.SelectionChanged += BackstageTabControl_SelectionChanged;
            Loaded += RibbonView_Loaded;
            PreviewMouseLeftButtonDown += RibbonView_PreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// While tab groups are disabled, clicks whose source is a text Run, anything inside a
        /// RibbonGroupBox, the groups container or a ScrollViewer are marked handled before they
        /// reach the ribbon; clicks on any other source pass through.
        /// </summary>
        private void RibbonView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_errorPanel)
            {
                if (e.OriginalSource is Run || TreeHelper.FindVisualParrent<RibbonGroupBox>(e.OriginalSource as DependencyObject) != null || e.OriginalSource is RibbonGroupsContainer || e.OriginalSource is ScrollViewer)
                {
                    e.Handled = true;
                }
            }
        }

        #endregion //Constructors

        #region Base Class Overrides
        /// <summary>
        /// Sets headers and tooltips of the quick-access buttons, every tab and the File backstage
        /// items from resource strings; each lookup passes false as its second argument.
        /// </summary>
        private void InitStrings()
        {
            this.newQuickAccessButton.Header = ResourceHelper.GetResourceString("Ribbon_QuickAccess_New", false);
            this.newQuickAccessButton.ToolTip = ResourceHelper.GetResourceString("Ribbon_QuickAccess_New_ToolTip_Title", false);

            this.openQuickAccessMenuItem.Header = ResourceHelper.GetResourceString("Ribbon_QuickAccess_Open", false);
            this.openQuickAccessButton.ToolTip = ResourceHelper.GetResourceString("Ribbon_QuickAccess_Open_ToolTip", false);

            this.saveQuickAccessButton.Header = ResourceHelper.GetResourceString("Ribbon_QuickAccess_Save", false);
            this.saveQuickAccessButton.ToolTip = ResourceHelper.GetResourceString("Ribbon_QuickAccess_Save_ToolTip", false);

            this.homeTabItem.Header = ResourceHelper.GetResourceString("Ribbon_Home", false);
            this.pageLayoutTabItem.Header = ResourceHelper.GetResourceString("Ribbon_PageLayout", false);
            this.insertTabItem.Header = ResourceHelper.GetResourceString("Ribbon_Insert_Title", false);
            this.dataTabItem.Header = ResourceHelper.GetResourceString("Ribbon_Data", false);
            this.formulasTabItem.Header = ResourceHelper.GetResourceString("Ribbon_Formulas", false);
            this.viewTabItem.Header = ResourceHelper.GetResourceString("Ribbon_View", false);
            this.tableTabItem.Header = ResourceHelper.GetResourceString("Ribbon_Table", false);
            this.chartDesignTabItem.Header = ResourceHelper.GetResourceString("Ribbon_ChartDesign", false);

            this.mainMenuBackstage.Header = ResourceHelper.GetResourceString("Ribbon_File_Main", false);
            this.ApplyButton.Header = ResourceHelper.GetResourceString("Ribbon_File_Apply", false);
            this.ApplyandExitButton.Header = ResourceHelper.GetResourceString("Ribbon_File_ApplyExit", false);
            this.NewButton.Header = ResourceHelper.GetResourceString("Ribbon_File_New", false);
            this.OpenButton.Header = ResourceHelper.GetResourceString("Ribbon_File_Open", false);
            this.SaveButton.Header = ResourceHelper.GetResourceString("Ribbon_File_Save", false);
            this.SaveAsButton.Header = ResourceHelper.GetResourceString("Ribbon_File_SaveAs", false);
            this.recentItem.Header = ResourceHelper.GetResourceString("Ribbon_File_Recent", false);
            this.printItem.Header = ResourceHelper.GetResourceString("Ribbon_File_Print", false);
            this.ExitButton.Header = ResourceHelper.GetResourceString("Ribbon_File_Exit", false);
        }

        void RibbonView_Loaded(object sender, RoutedEventArgs e)
        {
            // Evaluated once, when the control loads: for example, IsActive set to true beforehand
            // leaves both Save buttons disabled until something else enables them.
            this.SaveButton.IsEnabled = this.saveQuickAccessButton.IsEnabled = !_isDesignMode && !_showApplyCancelButtons;
        }


        /// <summary>
        /// Null until the control is hosted in a window whose type is MainWindow.
        /// </summary>
        MainWindow MainWindow
        {
            get { return Window.GetWindow(this) as MainWindow; }
        }

        /// <summary>
        /// Processes ribbon when current tab index changed
        /// </summary>
        private void tabs_SelectedTabChanged(object sender, SelectionChangedEventArgs e)
        {
            // Lets pending dispatcher work down to Loaded priority run before the newly selected
            // tab is read.
            DispatcherHelper.WaitForPriority(System.Windows.Threading.DispatcherPriority.Loaded);

            if (this.ribbon.SelectedTabItem == null)
                return;

            tabItemCurrent = this.ribbon.SelectedTabItem;
            
            // Example: Home to runtime calls ShowRuntime and sets the flag; runtime to Data calls
            // HideRuntime and clears it; Data to View calls neither.
            if (!_runtime && ribbon.SelectedTabItem.Name == "runtimeTabItem")
            {
                this.MainWindow?.ShowRuntime();
                _runtime = true;
            }
            else if (_runtime && ribbon.SelectedTabItem.Name != "runtimeTabItem")
            {
                if(this.MainWindow != null)
                    this.MainWindow.HideRuntime();
                _runtime = false;
            }

            // Passes false while a cell is being edited, which makes UpdateRibbonState disable the
            // tab groups.
            UpdateRibbonState(!this.MainSpread.IsEditing, this.MainSpread);

            // Returns keyboard focus to the spread after a tab click, unless the spread or the
            // formula bar already holds it.
            if (!this.MainSpread.IsKeyboardFocusWithin && !this.MainWindow.formulaBar.IsKeyboardFocusWithin)
                this.MainSpread.Focus();
        }
        /// <summary>
        /// Covers seven tabs' groups plus the Print backstage item; the Chart Design and runtime
        /// tabs are not touched here.
        /// </summary>
        void SetTabsEnabled(bool v)
        {
            SetTabGroupsEnabled(this.homeTabItem, v);
            SetTabGroupsEnabled(this.insertTabItem, v);
            SetTabGroupsEnabled(this.pageLayoutTabItem, v);
            SetTabGroupsEnabled(this.formulasTabItem, v);
            SetTabGroupsEnabled(this.dataTabItem, v);
            SetTabGroupsEnabled(this.viewTabItem, v);
            SetTabGroupsEnabled(this.tableTabItem, v);
            
            this.printItem.IsEnabled = v;
            _errorPanel = !v;
        }
        /// <summary>
        /// By C# precedence the test reads (no active sheet and _errorPanel clear) or !bUpdate.
        /// Example: while editing, bUpdate is false, so all tabs are disabled and _errorPanel
        /// becomes true; a later call with no sheet and _errorPanel already true falls through to
        /// the switch. Re-enabling happens only through SetTabsEnabled(true), for instance via
        /// RefreshRibbon.
        /// </summary>
        internal void UpdateRibbonState(bool bUpdate, BelnoRex spread)
        {
            if (spread.Workbook.ActiveSheet == null && !_errorPanel || !bUpdate)
            {
                SetTabsEnabled(false);
                return;
            }

            // Only the selected tab is refreshed. The shape format tab gets nothing, and any name
            // not listed (Home, Chart Design, runtime and others) takes the default Home refresh.
            if (bUpdate && this.ribbon.SelectedTabItem != null)
            {
                switch (ribbon.SelectedTabItem.Name)
                {
                    case "shapeFormatTabItem":
                        break;
                    case "insertTabItem":
                        UpdateInsertTabContent(spread);
                        break;
                    case "pageLayoutTabItem": 
                        UpdatePageLayoutTabContent(spread);
                        break;
                    case "formulasTabItem":
                        UpdateFormulasTabContent(spread);
                        break;
                    case "dataTabItem":
                        UpdateDataTabContent(spread);
                        break;
                    case "viewTabItem":
                        UpdateViewTabContent(spread);
                        break;
                    case "tableTabItem":
                        UpdateTableTabContent(spread);
                        break;
                    default:
                        {
                            UpdateHomeTabContent(spread);
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Returns whether the active cell lies in a table, showing or hiding the Table tab to
        /// match. Example: entering Table1 shows and selects the tab; moving inside Table1 keeps
        /// the name and does not reselect it; leaving hides the tab, returns to Home if Table was
        /// current, and clears the name, so re-entering Table1 selects the tab again. With no
        /// active sheet it returns false and changes nothing.
        /// </summary>
        bool ContainTable(BelnoRex spread)
        {
            IWorksheet sheet = spread.Workbook.ActiveSheet;
            if (sheet == null)
                return false;

            GrapeCity.Spreadsheet.ITable tb = sheet.ActiveCell?.Table;
            bool isVisible = tb != null;

            if (isVisible)
            {
                if (tableTabItem.Visibility != System.Windows.Visibility.Visible)
                    tableTabItem.Visibility = System.Windows.Visibility.Visible;

                if (_activeTableName == tb.Name)
                    return isVisible;

                _activeTableName = tb.Name;

                SetActiveTab(this.tableTabItem);
            }
            else
            {
                _activeTableName = null;
                if (tableTabItem.Visibility != System.Windows.Visibility.Collapsed)
                    tableTabItem.Visibility = System.Windows.Visibility.Collapsed;
                if (tabItemCurrent == tableTabItem)
                {
                    SetActiveTab(this.homeTabItem);
                    _showingBackstage = false;
                }
            }

            return isVisible;
        }
        /// <summary>
        /// With drawing objects selected, the Table tab is hidden, and the Chart Design tab is
        /// shown and selected only if a chart is active. Otherwise the chart tab is hidden (Home
        /// selected in its place when it was current) and every tab's content is refreshed, table
        /// visibility first.
        /// </summary>
        internal void UpdateContextualTabs(BelnoRex spread)
        {
            // The drawing-object test reads the active sheet's drawing layer on each call, so this
            // branch follows the current shape selection.
            if (this._containsSelectedDrawingObjects)
            {
                if (this.tableTabItem.Visibility != Visibility.Collapsed)
                    this.tableTabItem.Visibility = Visibility.Collapsed;

                if (spread.Workbook.ActiveChart != null)
                {
                    if (chartDesignTabItem.Visibility != Visibility.Visible)
                        this.chartDesignTabItem.Visibility = Visibility.Visible;
                    this.SetActiveTab(this.chartDesignTabItem);
                    this.UpdateChartDesignTabContent(spread);
                }
            }
            else
            {

                if (chartDesignTabItem.Visibility != Visibility.Collapsed)
                    chartDesignTabItem.Visibility = Visibility.Collapsed;
                if (tabItemCurrent == chartDesignTabItem)
                    SetActiveTab(this.homeTabItem);

                // Table visibility is settled before the tab refreshes; Home is refreshed last,
                // after the Data tab, because its update also sets the Data tab's sort buttons.
                ContainTable(spread);
                UpdateInsertTabContent(spread);
                UpdatePageLayoutTabContent(spread);
                UpdateFormulasTabContent(spread);
                UpdateDataTabContent(spread);
                UpdateViewTabContent(spread);
                UpdateTableTabContent(spread);
                UpdateHomeTabContent(spread);
            }
        }
        /// <summary>
        /// Enabling first clears _errorPanel when bUpdate is true, so UpdateRibbonState's no-sheet
        /// test can still disable everything; with bUpdate false both steps disable.
        /// </summary>
        internal void RefreshRibbon(bool bUpdate, BelnoRex spread)
        {
            EnableRibbonContent(bUpdate);

            this.UpdateRibbonState(bUpdate, spread);
        }
        /// <summary>
        /// Paste state for other tabs is picked up the next time Home is refreshed.
        /// </summary>
        internal void RefreshHomePasteState(BelnoRex spread)
        {
            if (this.ribbon.SelectedTabItem == homeTabItem)
                UpdatePasteImpl(spread);
        }

        /// <summary>
        /// As written it returns false, so the Insert and Data refreshes take their regular paths.
        /// </summary>
        private bool IsDirtyError()
        {
            bool enabled = false;


            return enabled;
        }

        #endregion //Base Class Overrides

        #region Methods
        internal void ResetHomeTab()
        {
            this.homeTabItem.ResetNamedStyleRefresh();
        }
        /// <summary>
        /// Covers the New, Open and Save quick-access buttons along with every tab group
        /// SetTabsEnabled handles.
        /// </summary>
        private void EnableRibbonContent(bool enable)
        {
            this.newQuickAccessButton.IsEnabled = this.openQuickAccessButton.IsEnabled = this.saveQuickAccessButton.IsEnabled = enable;
            SetTabsEnabled(enable);
        }
        /// <summary>
        /// The count is read once; null groups are skipped, and a group already in the wanted state
        /// is not written again.
        /// </summary>
        private void SetTabGroupsEnabled(RibbonTabItem tab, bool isEnabled)
        {
            for (int s = tab.Groups.Count, i = 0; i < s; i++ )
            {
                if (tab.Groups[i] != null && tab.Groups[i].IsEnabled != isEnabled)
                {
                    tab.Groups[i].IsEnabled = isEnabled;
                }
            }
        }
        /// <summary>
        /// Paste is enabled when the workbook set holds a copy source or the clipboard offers any
        /// of the three listed formats; with no active sheet the button keeps its state.
        /// </summary>
        private void UpdatePasteImpl(BelnoRex spread)
        {
            IWorksheet sheet = spread.Workbook.ActiveSheet;
            if (sheet != null)
            {
                if (((Worksheet) sheet).WorkbookSet.CopyingWorkbook != null ||
                    GrapeCity.Spreadsheet.UI.Clipboard.IsAvailable(13) || 
                    GrapeCity.Spreadsheet.UI.Clipboard.IsAvailable("Biff12") ||
                    GrapeCity.Spreadsheet.UI.Clipboard.IsAvailable("Excel 2007 Internal Shape"))
                {
                    this.homeTabItem.pasteButton.IsEnabled = true;
                }
                else
                {
                    this.homeTabItem.pasteButton.IsEnabled = false;
                }
            }
        }
        /// <summary>
        /// Reads the style format of the cell at range.Row and range.Column, then passes it through
        /// the workbook's Styles.Normalize, which may change it by ref before it is returned.
        /// </summary>
        private StyleFormat GetRangeStyle(IRange range)
        {
            Worksheet sheet = (Worksheet)range.Worksheet;
            Styles styles = sheet.Workbook.Styles;
            StyleFormat style = sheet.GetStyleFormat(range.Row, range.Column, false);
            styles.Normalize(ref style);
            return style;
        }

        /// <summary>
        /// Home Tab Processing.
        /// </summary>
        private void UpdateHomeTabContent(BelnoRex spread)
        {
            IWorksheet sheet = spread.Workbook.ActiveSheet;
            if (sheet == null)
                return;

            // A sheet with zero rows or zero columns disables every Home group and stops before
            // any cell is read.
            bool bUpdate = sheet.RowCount > 0 && sheet.ColumnCount > 0;
            this.homeTabItem.Clipboard.IsEnabled = bUpdate;
            this.homeTabItem.grpFont.IsEnabled = bUpdate;
            this.homeTabItem.grpAlignment.IsEnabled = bUpdate;
            this.homeTabItem.grpNumber.IsEnabled = bUpdate;
            this.homeTabItem.grpCellType.IsEnabled = bUpdate;
            this.homeTabItem.grpStyles.IsEnabled = bUpdate;
            this.homeTabItem.tabEditing.IsEnabled = bUpdate;

            if (!bUpdate)
                return;
            this.UpdatePasteImpl(spread);

            // Command states are invalidated only when no fill, copy or cut action is in progress.
            if (spread.ProcessingAction != ProcessingAction.Fill && spread.ProcessingAction != ProcessingAction.Copy && spread.ProcessingAction != ProcessingAction.Cut)
            {
                ((IInvokableCanExecuteChanged)this.homeTabItem.copyButton.Command).InvalidateState();
                ((IInvokableCanExecuteChanged)this.homeTabItem.cutButton.Command).InvalidateState();
                ((IInvokableCanExecuteChanged)this.homeTabItem.btnEditingClearContents.Command).InvalidateState();

                ((IInvokableCanExecuteChanged)this.homeTabItem.btnPasteAll.Command).InvalidateState();
                ((IInvokableCanExecuteChanged)this.homeTabItem.btnPasteValues.Command).InvalidateState();
                ((IInvokableCanExecuteChanged)this.homeTabItem.btnPasteValuesAndNumberFormatting.Command).InvalidateState();
                ((IInvokableCanExecuteChanged)this.homeTabItem.btnPasteFormating.Command).InvalidateState();
                ((IInvokableCanExecuteChanged)this.homeTabItem.btnPasteFormulas.Command).InvalidateState();
            }

            IRange activeCell = sheet.ActiveCell;

            // Formatting shown comes from the active cell alone, so a selection with mixed formats
            // shows the active cell's values.
            StyleFormat style = GetRangeStyle(activeCell);

            double fontSize = style.Font.Size;
            string numFormat = homeTabItem.ResolveFontName(spread.Workbook);

            FontSizeCombobox fontSizeCombobox = this.homeTabItem.cmbFontSize;
            // IsProcessingProps is held true only while values are written, and must be reset
            // afterwards, as is done for both comboboxes.
            fontSizeCombobox.IsProcessingProps = true;
            fontSizeCombobox.SelectedValue = fontSize;
            fontSizeCombobox.Text = fontSize.ToString();
            fontSizeCombobox.IsProcessingProps = false;

            FontNameCombobox fontNameCombobox = this.homeTabItem.cmbFontName;
            fontNameCombobox.IsProcessingProps = true;
            fontNameCombobox.Text = style.Font.Name;
            //还原状态
            fontNameCombobox.IsProcessingProps = false;

            this.homeTabItem.buttonBold.IsChecked = style.Font.Bold;
            this.homeTabItem.buttonItalic.IsChecked = style.Font.Italic;


            homeTabItem.InitComboBoxNumberFormat();
            homeTabItem.InitAccountingNFSplitButton();


            // Only single and single-accounting underline check the button; every other style
            // unchecks it.
            if (style.Font.Underline == UnderlineStyle.Single ||
                style.Font.Underline == UnderlineStyle.SingleAccounting )
            {
                this.homeTabItem.buttonUnderline.IsChecked = true;
            }
            else
                this.homeTabItem.buttonUnderline.IsChecked = false;

            // A recognised alignment sets only its own button to true; alignments outside the
            // three cases set all three buttons to null.
            switch (style.Alignment.VAlignment)
            {
                case GrapeCity.Spreadsheet.VerticalAlignment.Top:
                    this.homeTabItem.buttonTop.IsChecked = true;
                    break;
                case GrapeCity.Spreadsheet.VerticalAlignment.Center:
                    this.homeTabItem.buttonMiddle.IsChecked = true;
                    break;
                case GrapeCity.Spreadsheet.VerticalAlignment.Bottom:
                    this.homeTabItem.buttonBottom.IsChecked = true;
                    break;
                default:
                    this.homeTabItem.buttonTop.IsChecked = null;
                    this.homeTabItem.buttonMiddle.IsChecked = null;
                    this.homeTabItem.buttonBottom.IsChecked = null;
                    break;
            }

            switch (style.Alignment.HAlignment)
            {
                case GrapeCity.Spreadsheet.HorizontalAlignment.Left:
                    this.homeTabItem.buttonLeft.IsChecked = true;
                    break;
                case GrapeCity.Spreadsheet.HorizontalAlignment.Center:
                    this.homeTabItem.buttonCenter.IsChecked = true;
                    break;
                case GrapeCity.Spreadsheet.HorizontalAlignment.Right:
                    this.homeTabItem.buttonRight.IsChecked = true;
                    break;
                default:
                    this.homeTabItem.buttonLeft.IsChecked = null;
                    this.homeTabItem.buttonCenter.IsChecked = null;
                    this.homeTabItem.buttonRight.IsChecked = null;
                    break;
            }

            // Merge is disabled when the active cell is in a table, or when any selected range
            // holds an array formula or overlaps a table.
            this.homeTabItem.buttonMergeCenter.IsEnabled = !GetRowCoulmnCellTypeTabel(ref spread);

            // Set false here and reassigned from GetAllEditingSortAndFilterEnabled near the end of
            // this method.
            this.homeTabItem.btnEditingSortFilter.IsEnabled = false;

            this.homeTabItem.buttonWrapText.IsChecked = style.Alignment.WrapText;

            IRange range = spread.Workbook.ActiveSheet.Selection;
            if (range != null)
            {
                // Reflects whether the current selection is merged.
                this.homeTabItem.buttonMergeCenter.IsChecked = range.MergeCells;
            }

            #region Set Cell Type Button State

            ICellType cellType = style.NumberFormat.CellType;
            // Every toggle is reset to null first, so only the active cell's type shows checked (the toggles are no group).
            // No branch sets General or RadioGroup to true.
            this.homeTabItem.CellType_Button.IsChecked =
                this.homeTabItem.CellType_CheckBox.IsChecked =
                this.homeTabItem.CellType_ComboBox.IsChecked =
                this.homeTabItem.CellType_DateTime.IsChecked =
                this.homeTabItem.CellType_General.IsChecked =
                this.homeTabItem.CellType_Image.IsChecked =
                this.homeTabItem.CellType_Mask.IsChecked =
                this.homeTabItem.CellType_Number.IsChecked =
                this.homeTabItem.CellType_RadioGroup.IsChecked =
                this.homeTabItem.CellType_TextBox.IsChecked = null;

            #region Use If [ else if ] for Type comparing.
            // Tested in this order, and the first match wins; a cell type outside these eight
            // leaves every toggle null.
            if (cellType is CellType.ButtonCellType)
            {
                this.homeTabItem.CellType_Button.IsChecked = true;
            }
            else if (cellType is CellType.CheckBoxCellType)
            {
                this.homeTabItem.CellType_CheckBox.IsChecked = true;
            }
            else if (cellType is CellType.TextCellType)
            {
                this.homeTabItem.CellType_TextBox.IsChecked = true;
            }
            else if (cellType is CellType.DateTimeCellType)
            {
                this.homeTabItem.CellType_DateTime.IsChecked = true;
            }
            else if (cellType is CellType.ComboBoxCellType)
            {
                this.homeTabItem.CellType_ComboBox.IsChecked = true;
            }
            else if (cellType is CellType.MaskCellType)
            {
                this.homeTabItem.CellType_Mask.IsChecked = true;
            }
            else if (cellType is CellType.NumberCellType)
            {
                this.homeTabItem.CellType_Number.IsChecked = true;
            }

            else if (cellType is CellType.ImageCellType)
            {
                this.homeTabItem.CellType_Image.IsChecked = true;
            }
            #endregion //Use If [ else if ] for Type comparing.

            #endregion //Set Cell Type Button State

            // Null when the active cell has no named style.
            this.homeTabItem.btnNamedStyle.Tag = activeCell.Style?.Name;

            bool hasAutoFilter = this.GetAllEditingSortAndFilterEnabled(spread, out bool checkedShow);
            this.homeTabItem.btnEditingSortFilter.IsEnabled = hasAutoFilter;
            this.homeTabItem.btnEditingApplyFilter.IsChecked = checkedShow;
            
            // The Data tab's sort buttons follow the same result as the Home sort and filter
            // button.
            this.dataTabItem.btnSort.IsEnabled = hasAutoFilter;
            this.dataTabItem.btnSortASC.IsEnabled = hasAutoFilter;
            this.dataTabItem.btnSortDES.IsEnabled = hasAutoFilter;
        }


        /// <summary>
        /// Uses the view's first selection. No table in it: enabled, checked when the sheet has an
        /// AutoFilter. One table that the selection does not meet, equals or lies inside: enabled,
        /// checked when the table shows headers and its AutoFilter. Otherwise, for example with
        /// B2:D10 partly overlapping a table at C5:F20, it is enabled only if the table at the
        /// active cell, or the sheet when there is none, has an AutoFilter sort with at least one
        /// field.
        /// </summary>
        private bool GetAllEditingSortAndFilterEnabled(BelnoRex spread, out bool checkedShow)
        {
            var selSheet = spread.Workbook.ActiveSheet;
            checkedShow = false;
            if (selSheet == null)
                return false;

            checkedShow = false;

            var sheetImpl = (Worksheet)selSheet;
            if (sheetImpl.RowCount == 0 || sheetImpl.ColumnCount == 0)
            {
                return false;
            }

            var selection = sheetImpl.View.GetSelection(0);
            var tableRanges = sheetImpl.Tables.Query(selection.Row, selection.Column, selection.Row2, selection.Column2, true);

            if (tableRanges.Length == 0)
            {
                checkedShow = sheetImpl.AutoFilter != null;
                return true;
            }
            if (tableRanges.Length == 1)
            {
                Reference tableRange = tableRanges[0].Range;
                if (tableRange.IntersectWith(ref selection).IsEmpty() ||
                    tableRange.Equals(selection) ||
                    tableRange.Contains(selection.Row, selection.Column) &&
                    tableRange.Contains(selection.Row2, selection.Column2))
                {
                    checkedShow = tableRanges[0].ShowHeaders && ((GrapeCity.Spreadsheet.ITable)tableRanges[0]).ShowAutoFilter;
                    return true;
                }
            }

            // Past this point the selection overlaps more than one table, or only part of one, so
            // the decision moves to the table under the active cell.
            sheetImpl.View.GetActiveCell(out int activeRow, out int activeCol);

            tableRanges = sheetImpl.Tables.Query(activeRow, activeCol, activeRow, activeCol, true);

            if (tableRanges.Length > 0 && tableRanges[0].AutoFilter != null
                && tableRanges[0].AutoFilter.Sort is Sort sort && ((ISort)sort).SortFields.Count > 0 )
            {
                return true;
            }

            if (tableRanges.Length == 0 && selSheet.AutoFilter != null
                && sheetImpl.AutoFilter.Sort is Sort sort1 && ((ISort)sort1).SortFields.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Base handling runs, and focus moves to the spread, only for Enter raised inside the
        /// backstage tab control or inside a UserControl hosted directly in a BackstageTabItem.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter &&
                (TreeHelper.FindVisualParrent<BackstageTabControl>(e.OriginalSource as DependencyObject) != null ||
                (TreeHelper.FindVisualParrent<UserControl>(e.OriginalSource as DependencyObject) is UserControl tab && tab.Parent is BackstageTabItem))
                )
            {
                base.OnPreviewKeyDown(e);
                this.MainSpread.Focus();
            }
        }

        /// <summary>
        /// True when the Tables query finds any table in the reference's rectangle; the collection
        /// must be a Tables instance for the cast.
        /// </summary>
        bool IsTablesContainRange(Reference reference, GrapeCity.Spreadsheet.ITables tables)
        {
            GrapeCity.Spreadsheet.ITable[] range = (tables as Tables).Query(
                reference.Row, reference.Column,
                reference.Row2, reference.Column2,
                true
            );
            return range.Length != 0;
        }

        /// <summary>
        /// Returns true as soon as the active cell is in a table; otherwise each selected range is
        /// tested for an array formula first, then for table overlap, stopping at the first hit. No
        /// selections gives false.
        /// </summary>
        bool GetRowCoulmnCellTypeTabel( ref BelnoRex spread)
        {
            if (spread.Workbook.ActiveSheet.ActiveCell.Table != null)
            {
                return true;
            }

            var ranges = ((WorksheetView)spread.Workbook.ActiveSheet.View).GetSelections(false);
            bool hastables = false;
            if (ranges != null && ranges.Length > 0)
            {
                Tables tables = spread.Workbook.ActiveSheet.Tables as Tables;

                for (int i = 0, length = ranges.Length; i < length; i++)
                {
                    bool isInArrayFormula = ((Worksheet)spread.Workbook.ActiveSheet).ContainsArrayFormula(ranges[i]);
                    if (isInArrayFormula)
                        return true;

                    if (tables.Query(
                        ranges[i].Row, ranges[i].Column,
                        ranges[i].Row2, ranges[i].Column2,
                        true
                    ).Length != 0)
                    {
                        hastables = true;
                        break;
                    }
                }
            }
            return hastables;
        }

        private void UpdateChartDesignTabContent(BelnoRex spread)
        {
            IWorksheet sheet = spread.Workbook.ActiveSheet;
            if (sheet == null)
                return;

            GrapeCity.Spreadsheet.Charts.IChart chart = spread.Workbook.ActiveChart;
            if (chart != null)
            {
                var type = chart.ChartType;
                // Chart types whose ChartType values lie from Pie through Doughnut3D in the enum's
                // numeric order disable switching rows and columns; every other type enables it.
                if (type >= GrapeCity.Spreadsheet.Charts.ChartType.Pie &&
                    type <= GrapeCity.Spreadsheet.Charts.ChartType.Doughnut3D)
                {
                    this.chartDesignTabItem.btnSwitchRowColumn.IsEnabled = false;
                }
                else
                {
                    this.chartDesignTabItem.btnSwitchRowColumn.IsEnabled = true;
                }

                var series = chart.Series;
                bool addSerieEnabled = false;
                // Add Chart Element needs at least one visible series; a chart with no series or
                // only hidden ones disables it.
                for (int i = 0, count = series.Count; i < count; i++)
                {
                    if (series[i].Visible)
                    {
                        addSerieEnabled = true;
                        break;
                    }
                }
                this.chartDesignTabItem.btnAddChartElement.IsEnabled = addSerieEnabled;
            }
        }

        /// <summary>
        /// Insert Tab Processing.
        /// </summary>
        private void UpdateInsertTabContent(BelnoRex spread)
        {
            var selSheet = spread.Workbook.ActiveSheet;
            if (selSheet == null)
                return;

            // Both operands of the following & are evaluated; the Tables group needs a non-empty
            // sheet and no selected drawing objects.
            bool bSheet = selSheet.RowCount > 0 && selSheet.ColumnCount > 0;

            this.insertTabItem.rgbTables.IsEnabled = !_containsSelectedDrawingObjects & bSheet;
            if (!bSheet)
                return;

            IRange range = selSheet.Selection;
            bool isInTable = insertTabItem.HasTableInSelection(range);

            bool createEnabled = !IsDirtyError();
            if (createEnabled)
            {
                // Creating a table needs a selection outside any table, a non-empty sheet, and a
                // single selection range; two ranges picked together give SelectionCount 2 and
                // disable it.
                createEnabled = !isInTable && spread.Workbook.ActiveSheet.ColumnCount != 0 && spread.Workbook.ActiveSheet.RowCount != 0 &&
                    !((spread.Workbook.ActiveSheet as Worksheet).View.SelectionCount > 1);
            }
            this.insertTabItem.SetCreateTableEnabled(createEnabled);
        }

        /// <summary>
        /// Update FormulasTab Content.
        /// </summary>
        private void UpdateFormulasTabContent(BelnoRex spread)
        {
            // Each button is checked only for its own calculation mode; a mode that is neither
            // leaves both unchecked.
            this.formulasTabItem.btnbtnCalculationAuto.IsChecked = spread.Workbook.WorkbookSet.CalculationEngine.Calculation == Calculation.Automatic;
            this.formulasTabItem.btnCalculationManual.IsChecked = spread.Workbook.WorkbookSet.CalculationEngine.Calculation == Calculation.Manual;

            // Checked when the DynamicArray bit is set in the engine's calculation features.
            this.formulasTabItem.btnDynamicArray.IsChecked = (spread.Workbook.WorkbookSet.CalculationEngine.CalcFeatures & GrapeCity.Spreadsheet.CalcFeatures.DynamicArray) != 0;
        }
        /// <summary>
        /// PageLayout Tab Processing.
        /// </summary>
        private void UpdatePageLayoutTabContent(BelnoRex spread)
        {
            this.pageLayoutTabItem.RefreshFromWorksheet(spread);
        }
        /// <summary>
        /// Data Tab Processing.
        /// </summary>
        private void UpdateDataTabContent(BelnoRex spread)
        {
            // A null active sheet casts to null, so the check below still stops the refresh.
            Worksheet sheet = (Worksheet)spread.Workbook.ActiveSheet;
            if (sheet == null)
                return;
            if (IsDirtyError())
            {
                this.SetTabGroupsEnabled(this.dataTabItem, false);
                this.dataTabItem.grpProtect.IsEnabled = true;
                return;
            }
            else
            {
                // Sort
                this.SetTabGroupsEnabled(this.dataTabItem, !this.MainWindow.MainSpread.IsEditing);

                this.dataTabItem.grpSort.IsEnabled = sheet.RowCount != 0 && sheet.ColumnCount != 0;


                this.dataTabItem.btnProtectSheet.IsChecked = ((Workbook)spread.Workbook).Protection != ProtectionMode.None ? true : false;
            }

            // Group
            this.dataTabItem.btnGroup.IsEnabled = sheet.RowCount > 0 || sheet.ColumnCount > 0;

            // Ungroup, Show Detail and Hide Detail need an outline level above zero on rows or on
            // columns.
            var bEnableUnGroup = sheet.LayoutManager.GetMaxOutlineLevel(true) != 0 || sheet.LayoutManager.GetMaxOutlineLevel(false) != 0;
            this.dataTabItem.btnUnGroup.IsEnabled = bEnableUnGroup;

            this.dataTabItem.btnShowDetail.IsEnabled = bEnableUnGroup;
            this.dataTabItem.btnHideDetail.IsEnabled = bEnableUnGroup;
        }

        /// <summary>
        /// View Tab Processing.
        /// </summary>
        private void UpdateViewTabContent(BelnoRex spread)
        {
            Worksheet sheet = (Worksheet)spread.Workbook.ActiveSheet;
            if (sheet == null)
                return;

            // Split and Freeze need a sheet with both rows and columns.
            this.viewTabItem.btnSplit.IsEnabled = this.viewTabItem.btnFreeze.IsEnabled = sheet.RowCount > 0 && sheet.ColumnCount > 0;
            this.viewTabItem.chkSheetTabs.IsChecked = spread.Workbook.ShowSheetTabs;
            this.viewTabItem.chkHorScrollbars.IsChecked = spread.Workbook.ShowHorizontalScroll;
            this.viewTabItem.chkVerScrollbars.IsChecked = spread.Workbook.ShowVerticalScroll;
            this.viewTabItem.chkGridLines.IsChecked = sheet.View.DisplayGridlines;


            // The fixed index applies while the sheet uses the default gridline color; otherwise
            // the sheet's own index is used. Both are shifted by ColorIndexOffset before being
            // turned into a color.
            int index = 22;
            Color c = Color.FromIndexedColor(index - ColorPickerHelper.ColorIndexOffset, 0.0);
            if (!sheet.View.DefaultGridlineColor)
                c = Color.FromIndexedColor(sheet.View.GridlineColorIndex - ColorPickerHelper.ColorIndexOffset, 0.0);

            // The color is resolved through the spread's shared objects before it is painted onto
            // the split button, along with the button's Tag text.
            ColorPickerHelper.UpdateSplitButtonColor(viewTabItem.btnGridlinesColor, viewTabItem.btnGridlinesColor.Tag.ToString(), spread.SharedObjects.GetColor(ref c));
            this.viewTabItem.chkHeadings.IsChecked = sheet.View.DisplayHeadings;
            // Mirrors the main window's formula bar visibility, not a workbook setting.
            this.viewTabItem.chkFormulaBar.IsChecked = this.MainWindow.formulaBar.Visibility == Visibility.Visible ? true : false;

            this.viewTabItem.btnSplit.IsChecked = sheet.View.Split;
            this.viewTabItem.UpdateFreezeUI();
        }
        /// <summary>
        /// Table Tab Processing.
        /// </summary>
        private void UpdateTableTabContent(BelnoRex spread)
        {
            var selSheet = spread.Workbook.ActiveSheet;
            if (selSheet == null)
                return;

            var table = selSheet.ActiveCell?.Table;
            if (table != null)
            {
                // TableName is written only when the active cell is in a table;
                // UpdateControlStates then receives whether TableName is non-null.
                this.tableTabItem.TableName = table.Name;
            }
            tableTabItem.UpdateControlStates(this.tableTabItem.TableName != null);
            tableTabItem.UpdateTableNameFromSelection();
        }
        #endregion //Methods

        #region Properties

        /// <summary>
        /// Goes through the hosting MainWindow, so it works only once the control sits inside a
        /// MainWindow.
        /// </summary>
        internal BelnoRex MainSpread
        {
            get { return this.MainWindow.MainSpread; }
        }

        /// <summary>
        /// Wraps the drawing objects the active sheet is currently processing in a shape range;
        /// null when there is no sheet or no such object.
        /// </summary>
        private IShapeRange CurSelectedShape
        {
            get
            {
                BelnoRex spread = this.MainSpread;
                IShapeRange shape = null;
                if (spread.Workbook.ActiveSheet != null)
                {
                    var ws = spread.Workbook.ActiveSheet;

                    DrawingObject[] objs = ((WorksheetDrawing)ws.Shapes).GetProcessingDrawingObjects();

                    if (objs != null && objs.Length > 0)
                    {
                        shape = ws.Shapes.Range(objs);
                    }
                }
                return shape;
            }
        }

        /// <summary>
        /// False when there is no active sheet; otherwise it asks the sheet's drawing layer whether
        /// any drawing object is selected.
        /// </summary>
        bool _containsSelectedDrawingObjects
        {
            get
            {
                return MainSpread.Workbook.ActiveSheet != null &&
                    ((WorksheetDrawing)MainSpread.Workbook.ActiveSheet.Shapes).ContainsSelectedDrawingObjects;
            }
        }

        #endregion //Properties
        #region Events
        /// <summary>
        /// Ignores events from sheets other than the active one, marks the document dirty for shape
        /// changes, and then refreshes the ribbon through the main window, passing whether a cell
        /// is being edited.
        /// </summary>
        internal void HandleShapeChanged(object sender, GrapeCity.Spreadsheet.Drawing.ShapeEventArgs e)
        {
            var spread = MainSpread;

            if (sender != spread.Workbook.ActiveSheet)
                return;

            // The |= keeps an existing dirty flag, so a change type of zero never clears it.
            this.MainWindow.IsDirtied |= e.Type != 0;

            if (e.Type == ShapeChangeType.KeepRatio ||
                e.Type == ShapeChangeType.Resize ||
                e.Type == ShapeChangeType.Insert)
            {
                this.MainWindow.IsDirtied = true;
            }
            this.MainWindow.UpdateRibbonContent(!this.MainWindow.MainSpread.IsEditing);
        }

        /// <summary>
        /// A null item selects Home. Index, item and tabItemCurrent are all set here, so later
        /// visibility checks see the new tab at once; IndexOf gives -1 for a tab not in the
        /// ribbon's Tabs.
        /// </summary>
        void SetActiveTab(RibbonTabItem item)
        {
            if (item == null)
            {
                this.ribbon.SelectedTabIndex = ribbon.Tabs.IndexOf(this.homeTabItem);
                this.ribbon.SelectedTabItem = this.homeTabItem;
                this.tabItemCurrent = this.homeTabItem;
            }
            else
            {
                this.ribbon.SelectedTabIndex = ribbon.Tabs.IndexOf(item);
                this.ribbon.SelectedTabItem = item;
                this.tabItemCurrent = item;
            }
        }
        /// <summary>
        /// ReUse RibbonGroups
        /// </summary>
        void ReUserRibbonGroups(RibbonTabItem src, RibbonTabItem dest)
        {
            for (; src.Groups.Count > 0; )
            {
                var grp = src.Groups[0];
                src.Groups.RemoveAt(0);
                dest.Groups.Add(grp);
            }
        }

        /// <summary>
        /// Runs on every open or close of the backstage. Recent is selected each time, and while
        /// the backstage is open the selection handler is called directly, because reselecting an
        /// already selected item raises no SelectionChanged.
        /// </summary>
        private void RecentsItemMainWindowHandler(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            recentItem.IsSelected = true;
            if (mainMenuBackstage.IsOpen)
            {
                BackstageTabControl_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// The Recent and Print pages are created on first selection and refreshed on each later
        /// selection; sender and e are not read, so the direct call with nulls works.
        /// </summary>
        private void BackstageTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (recentItem.IsSelected)
            {
                if (recentItem.Content == null)
                    recentItem.Content = new RecentBackstageTabItem();
                (recentItem.Content as RecentBackstageTabItem).UpdateNavigateButtonVisibility();
            }
            else if (printItem.IsSelected)
            {
                if (printItem.Content == null)
                    printItem.Content = new PrintBackstageTabItem();
                (printItem.Content as PrintBackstageTabItem).CommitAndRefresh();
            }
        }

        private void ApplyandExitButton_Click(object sender, RoutedEventArgs e)
        {
            // Saves the document and closes it in one DocumentManager call.
            DocumentManager.Instance.SaveAndClose();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
        }
        private void ApplyButton_Click1(object sender, RoutedEventArgs e)
        {
            // Saves through DocumentManager without closing.
            DocumentManager.Instance.SaveDocument();
        }
        internal void NewButton_Click(object sender, RoutedEventArgs e)
        {
            // The keys and the Quick Access button come here with a cell edit pending: it ends first,
            // as the File page ends it, and a refused entry leaves the document as it is.
            if (!this.MainWindow.EndEditing())
                return;

            // Afterwards print settings reset only if the Print page has been created, named and
            // table styles refresh, and every tab group is enabled again.
            DocumentManager.Instance.NewDocument();

            ((PrintBackstageTabItem)printItem.Content)?.ResetSettings();
            homeTabItem.ResetNamedStyleRefresh();
            tableTabItem.RefreshTableStyles();
            SetTabsEnabled(true);
            // As after Open: the contextual tabs follow the new workbook, so no Table tab stays.
            UpdateContextualTabs(MainSpread);
        }

        internal void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            // The keys and the Quick Access button come here with a cell edit pending: it ends first,
            // as the File page ends it, and a refused entry leaves the document as it is.
            if (!this.MainWindow.EndEditing())
                return;

            // The same style refreshes follow as after New, and the main window reloads its
            // workbook views before the contextual tabs update.
            DocumentManager.Instance.OpenPath(null, false);

            homeTabItem.ResetNamedStyleRefresh();
            tableTabItem.RefreshTableStyles();
            this.MainWindow.UpdateWorkbookToWindow();
            UpdateContextualTabs(MainSpread);
        }

        internal void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The keys and the Quick Access button come here with a cell edit pending: it ends first,
            // as the File page ends it, and a refused entry leaves the document as it is.
            if (!this.MainWindow.EndEditing())
                return;

            // Passing false saves to the current document; Save As below passes true.
            DocumentManager.Instance.Save(false);
        }

        internal void SaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            DocumentManager.Instance.Save(true);
        }

        internal void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the hosting window; handling of unsaved work is left to that window's close.
            this.MainWindow.Close();
        }

        #endregion //Events

        void IToggleable.Reset()
        {
            // Toggling back always lands on the Home tab.
            SetActiveTab(this.homeTabItem);
        }

        /// <summary>
        /// Before the backstage takes a click, any cell or sheet-tab edit is stopped. Exceptions
        /// from those commands are dropped, and the finally block checks again: if an edit is still
        /// active, the click is handled and Home is selected instead.
        /// </summary>
        private void backstageTabControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.MainWindow != null)
            {
                if (this.MainWindow.MainSpread.IsEditing || BuiltInCommands.StopSheetTabEditing.CanExecute(false, this.MainWindow.MainSpread))
                {
                    if (this.MainWindow.MainSpread != null && this.MainWindow.MainSpread.Workbook.ActiveSheet != null)
                    {
                        try
                        {
                            if (this.MainWindow.MainSpread.IsEditing)
                                BuiltInCommands.StopEditing.Execute(null, this.MainWindow.MainSpread);

                            if (BuiltInCommands.StopSheetTabEditing.CanExecute(false, this.MainWindow.MainSpread))
                                BuiltInCommands.StopSheetTabEditing.Execute(false, this.MainWindow.MainSpread);
                        }
                        catch
                        {
                            ;
                        }
                        finally
                        {
                            if (this.MainWindow.MainSpread.IsEditing || BuiltInCommands.StopSheetTabEditing.CanExecute(false, this.MainWindow.MainSpread))
                            {
                                e.Handled = true;

                                this.homeTabItem.IsSelected = true;
                            }
                        }
                    }
                }
            }
        }
    }
}
