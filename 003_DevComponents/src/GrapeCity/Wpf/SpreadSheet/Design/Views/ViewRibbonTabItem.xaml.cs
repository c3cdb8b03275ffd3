using System.Windows;
using Fluent;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Design.Common;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// The View tab: what the sheet shows (formula bar, headings, gridlines and their colour, sheet
    /// tabs, scroll bars) and how its window is divided (frozen or split panes). RibbonView reads
    /// the sheet back into these controls whenever the tab is refreshed.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    internal partial class ViewRibbonTabItem : RibbonTabItem
    {
        public ViewRibbonTabItem()
        {
            InitializeComponent();
            InitLanguage();
        }

        private MainWindow MainWindow => Window.GetWindow(this) as MainWindow;

        private BelnoRex Spread => MainWindow?.MainSpread;

        private Worksheet ActiveWorksheet => Spread?.Workbook.ActiveSheet as Worksheet;

        private void InitLanguage()
        {
            grpShow.Header = ResourceHelper.GetString("Ribbon_View_Show");
            chkFormulaBar.Header = ResourceHelper.GetString("Ribbon_View_FormulaBar");
            chkHeadings.Header = ResourceHelper.GetString("Ribbon_View_Headings");
            chkGridLines.Header = ResourceHelper.GetString("Ribbon_View_Gridlines");
            chkSheetTabs.Header = ResourceHelper.GetString("Ribbon_View_SheetTabs");
            chkHorScrollbars.Header = ResourceHelper.GetString("Ribbon_View_HorizontalScrollBar");
            chkVerScrollbars.Header = ResourceHelper.GetString("Ribbon_View_VerticalScrollBar");
            btnGridlinesColor.Header = ResourceHelper.GetString("Ribbon_View_GridlinesColor");
            mniGridlinesAutomatic.Header = ResourceHelper.GetString("Ribbon_Home_Font_ColorSelector_Automatic");
            grpWindow.Header = ResourceHelper.GetString("Ribbon_View_Window");
            btnFreeze.Header = ResourceHelper.GetString("Ribbon_View_FreezePanes");
            btnSplit.Header = ResourceHelper.GetString("Ribbon_View_Split");
            UpdateFreezeUI();
        }

        /// <summary>
        /// The Freeze Panes entry freezes at the active cell, or unfreezes while panes are frozen.
        /// </summary>
        internal void UpdateFreezeUI()
        {
            Worksheet sheet = ActiveWorksheet;
            bool frozen = sheet != null && sheet.View.FreezePanes;
            mniFreezePanes.Header = ResourceHelper.GetString(frozen ? "Ribbon_View_UnfreezePanes" : "Ribbon_View_FreezePanes");
        }

        private void Changed()
        {
            MainWindow window = MainWindow;
            if (window != null)
            {
                // The sheet's view settings are read when the panes are laid out and drawn.
                Spread.InvalidateLayout();
                Spread.Invalidate(true, false);
                window.IsDirtied = true;
                Spread.Focus();
            }
        }

        private void chkFormulaBar_Click(object sender, RoutedEventArgs e)
        {
            // The formula bar belongs to the window, not the workbook, so this is not a change.
            if (MainWindow != null)
            {
                MainWindow.formulaBar.Visibility = chkFormulaBar.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void chkHeadings_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveWorksheet != null)
            {
                ActiveWorksheet.View.DisplayHeadings = chkHeadings.IsChecked == true;
                Changed();
            }
        }

        private void chkGridLines_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveWorksheet != null)
            {
                ActiveWorksheet.View.DisplayGridlines = chkGridLines.IsChecked == true;
                Changed();
            }
        }

        private void chkSheetTabs_Click(object sender, RoutedEventArgs e)
        {
            if (Spread != null)
            {
                Spread.Workbook.ShowSheetTabs = chkSheetTabs.IsChecked == true;
                Changed();
            }
        }

        private void chkHorScrollbars_Click(object sender, RoutedEventArgs e)
        {
            if (Spread != null)
            {
                Spread.Workbook.ShowHorizontalScroll = chkHorScrollbars.IsChecked == true;
                Changed();
            }
        }

        private void chkVerScrollbars_Click(object sender, RoutedEventArgs e)
        {
            if (Spread != null)
            {
                Spread.Workbook.ShowVerticalScroll = chkVerScrollbars.IsChecked == true;
                Changed();
            }
        }

        private void mniGridlinesAutomatic_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveWorksheet != null)
            {
                ActiveWorksheet.View.DefaultGridlineColor = true;
                Changed();
            }
        }

        /// <summary>
        /// Runs the view model's FreezePanes from the spread, so the spread view's binding freezes at
        /// the active cell or unfreezes.
        /// </summary>
        private void mniFreezePanes_Click(object sender, RoutedEventArgs e)
        {
            if (Spread != null)
            {
                DesignerCommands.FreezePanes.Execute(null, Spread);
                btnSplit.IsChecked = false;
                UpdateFreezeUI();
                // The command only lays the panes out again; frozen or thawed panes are other
                // panes, which the redraw in Changed builds.
                Changed();
            }
        }

        /// <summary>
        /// Splits the window at the active cell, or removes the split.
        /// </summary>
        private void btnSplit_Click(object sender, RoutedEventArgs e)
        {
            Worksheet sheet = ActiveWorksheet;
            if (sheet == null)
            {
                return;
            }
            bool split = btnSplit.IsChecked == true;
            IRange cell = sheet.ActiveCell;
            sheet.View.FreezePanes = false;
            sheet.View.SplitRow = split && cell != null ? cell.Row : 0;
            sheet.View.SplitColumn = split && cell != null ? cell.Column : 0;
            sheet.View.Split = split;
            UpdateFreezeUI();
            Changed();
        }
    }
}
