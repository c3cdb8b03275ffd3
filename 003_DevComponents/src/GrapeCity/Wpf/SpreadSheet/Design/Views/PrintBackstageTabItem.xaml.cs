/*
 * Runs the print page of the designer's backstage view. It loads the active worksheet's page setup
 * into combo boxes for area, paper size, orientation, margins and scaling, plus a from/to page
 * range. Each combo change is written back into that page setup, and the PreviewViewer document is
 * rebuilt. CommitAndRefresh is the entry point: it ends any cell or sheet-tab editing, reloads the
 * page setup through UpdateInitialValue and then queues a preview. While code fills the controls,
 * the _isSettingPage flag is set so that the SelectionChanged handlers and SetMinMax ignore those
 * changes. Preview rebuilds go through one pending dispatcher operation, which is aborted when the
 * main window closes.
 */
using Fluent;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Views;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using GrapeCity.Wpf.SpreadSheet.Printing;
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Border = System.Windows.Controls.Border;
using ComboBox = System.Windows.Controls.ComboBox;
using Control = System.Windows.Controls.Control;
using PageOrientation = GrapeCity.Spreadsheet.Printing.PageOrientation;
using Point = System.Windows.Point;
using PrintSettings = GrapeCity.Wpf.SpreadSheet.Printing.PrintSettings;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// Interaction logic for PrintBackstageTabItem.xaml
    /// </summary>
    /// 
    internal partial class PrintBackstageTabItem : UserControl
    {
        /// <summary>
        /// Page setup of the active worksheet, captured by UpdateInitialValue. Every combo handler
        /// writes straight into this object, and each one returns early while it is still null.
        /// </summary>
        private IPageSetup _pageSetup;
        /// <summary>
        /// Index last chosen in PrintArea, kept here because the page setup does not store it.
        /// GetPrintSettings turns index 1 into sheet index -1 and index 2 into the sheet's first
        /// selection. ResetSettings sets it back to 0.
        /// </summary>
        int _printArea; 
        /// <summary>
        /// Filled on first use by SetCollections or UpdateUIByPageSetup and then reused, so the
        /// available sizes are queried once.
        /// </summary>
        List<PaperSizeOption> _pageSizes;
        /// <summary>
        /// Last queued preview rebuild. UpdatePrintPreview queues a new one only when this one is
        /// no longer pending, so a burst of changes yields a single rebuild.
        /// </summary>
        DispatcherOperation _printPreviewOperation;
        /// <summary>
        /// True only while UpdateInitialValue fills the controls. It stops the SelectedIndex
        /// assignments made there from being written back as user choices.
        /// </summary>
        bool _isSettingPage;

        private SpreadSheetDesignerViewModel BackstageViewModel => DataContext as SpreadSheetDesignerViewModel;
        private MainWindow MainWindow => Window.GetWindow(this) as MainWindow;
        internal BelnoRex MainSpread => this.MainWindow.MainSpread;
        /// <summary>
        /// Page range typed by the user, kept across refreshes; -1 means no number was entered, and
        /// the box is then cleared rather than set.
        /// </summary>
        int _startPageToPrint = -1;
        int _endPageToPrint = -1;
        /// <summary>
        /// Handlers are attached last, after the item sources and localized texts are in place.
        /// </summary>
        public PrintBackstageTabItem()
        {
            InitializeComponent();
            SetCollections();
            PageResources.Source = MainWindow.GetDesignResourceUri();

            lblSetting.Content = ResourceHelper.GetString("Ribbon_File_Print_Setting");
            btnPrint.Header = ResourceHelper.GetString("Ribbon_File_Print_Print");
            lblPagesFrom.Content = ResourceHelper.GetString("Ribbon_File_Print_Pages");
            lblPagesTo.Content = ResourceHelper.GetString("Ribbon_File_Print_PagesTo");
            PageSetup_Hyperlink.Inlines.Add(ResourceHelper.GetString("Ribbon_File_Print_PageSetup"));
            ReigstServiceEvent(true);
        }

        /// <summary>
        /// Right-button presses and releases are marked handled in the tunnelling phase, so
        /// handlers inside this page that skip handled events never react to them.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs a)
        {
            a.Handled = true;
            base.OnPreviewMouseRightButtonDown(a);
        }

        protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs a)
        {
            a.Handled = true;
            base.OnPreviewMouseRightButtonUp(a);
        }

        /// <summary>
        /// Forgets the page range and the area choice; the change shows at the next
        /// UpdateUIByPageSetup call.
        /// </summary>
        internal void ResetSettings()
        {
            _startPageToPrint = -1;
            _endPageToPrint = -1;
            _printArea = 0;
        }

        /// <summary>
        /// Attaches or detaches the five combo handlers and the preview's Loaded handler as one
        /// set. Window_Closed detaches them while it rebuilds the combos from the dialog's result.
        /// </summary>
        private void ReigstServiceEvent(bool reg = true)
        {
            if (reg)
            {
                PrintArea.SelectionChanged += PrintArea_SelectionChanged;
                PrintMargin.SelectionChanged += PrintMargin_SelectionChanged;
                PrintOrientation.SelectionChanged += PrintOrientation_SelectionChanged;
                PrintPaperSize.SelectionChanged += PrintPaperSize_SelectionChanged;
                PrintScaling.SelectionChanged += PrintScaling_SelectionChanged;
                PreviewViewer.Loaded += _printPreview_Loaded;
            }
            else
            {
                PrintArea.SelectionChanged -= PrintArea_SelectionChanged;
                PrintMargin.SelectionChanged -= PrintMargin_SelectionChanged;
                PrintOrientation.SelectionChanged -= PrintOrientation_SelectionChanged;
                PrintPaperSize.SelectionChanged -= PrintPaperSize_SelectionChanged;
                PrintScaling.SelectionChanged -= PrintScaling_SelectionChanged;
                PreviewViewer.Loaded -= _printPreview_Loaded;
            }
        }

        /// <summary>
        /// Removing before adding keeps exactly one Closed subscription, even though Loaded can
        /// fire more than once. The custom buttons sit inside the margin and scaling combos'
        /// templates, which exist only after loading, so their localized headers are set here.
        /// </summary>
        private void PrintBackstageTabItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.MainWindow.Closed -= MainWindow_Closed;
            this.MainWindow.Closed += MainWindow_Closed;

            var grid = VisualChildFinder.FindChild<Grid>(PrintMargin, "MainGrid");
            if (grid != null)
            {
                grid = (Grid)grid.FindName("SubGrid");
                Fluent.Button button = VisualChildFinder.FindChild<Fluent.Button>(grid, "btnCustomMargin");
                if (button != null)
                {
                    button.Header = ResourceHelper.GetString("Print_Margins_Custom");
                }
            }
            grid = VisualChildFinder.FindChild<Grid>(PrintScaling, "MainGrid");
            if (grid != null)
            {
                grid = (Grid)grid.FindName("SubGrid");
                Fluent.Button button = VisualChildFinder.FindChild<Fluent.Button>(grid, "btnCustomScale");
                if (button != null)
                {
                    button.Header = ResourceHelper.GetString("Print_Scaling_Custom");
                }
            }
        }

        /// <summary>
        /// Aborting the pending preview keeps SetPrintPreview from running against a window that
        /// has closed.
        /// </summary>
        void MainWindow_Closed(object sender, EventArgs e)
        {
            if (_printPreviewOperation != null)
            {
                _printPreviewOperation.Abort();
                _printPreviewOperation = null;
            }
        }

        /// <summary>
        /// The flag blocks reentry and silences the handlers during the fill. If MainSpread is
        /// null, the previously captured _pageSetup is reused.
        /// </summary>
        private void UpdateInitialValue()
        {
            if (_isSettingPage)
            {
                return;
            }
            _isSettingPage = true;
            if (MainSpread != null)
            {
                _pageSetup = ((Worksheet)MainSpread.Workbook.ActiveSheet).PageSetup;
            }
            UpdateUIByPageSetup();
            _isSettingPage = false;
        }

        /// <summary>
        /// Runs at construction and again after the page setup dialog closes. The paper list is
        /// reused, but the area, orientation and scaling lists are recreated, which also drops any
        /// custom scaling entry added earlier.
        /// </summary>
        private void SetCollections()
        {
            if (_pageSizes == null)
           {
                _pageSizes = PaperSizeOption.GetAvailablePaperSizes();
            }
            PrintPaperSize.ItemsSource = _pageSizes;
            PrintArea.ItemsSource = PrintAreaOption.CreatePrintAreaOptions();
            PrintOrientation.ItemsSource = PrintOrientationOption.CreateOrientationOptions();
            PrintScaling.ItemsSource = PrintScalingOption.CreateScalingOptions();
        }

        /// <summary>
        /// Maps the captured page setup onto the controls' selections. It does nothing until
        /// UpdateInitialValue has captured a page setup.
        /// </summary>
        private void UpdateUIByPageSetup()
        {
            if (_pageSetup == null)
            {
                return;
            }
            // A stored -1 clears the box; any other value, for example 3, is shown as is.
            if (_startPageToPrint == -1)
            {
                PagesFrom.ResetText();
            }
            else
            {
                PagesFrom.Value = _startPageToPrint;
            }


            if (_endPageToPrint == -1)
            {
                PagesTo.ResetText();
            }
            else
            {
                PagesTo.Value = _endPageToPrint;
            }


            if (_pageSizes == null)
            {
                _pageSizes = PaperSizeOption.GetAvailablePaperSizes();
            }

            // An unknown paper size falls back to the first entry in the list; with no printer
            // there is no list (null).
            int _paperSizeIndex = 0;
            //size
            for (int i = 0; _pageSizes != null && i < _pageSizes.Count; i++)
            {
                if (_pageSetup.PaperSize == _pageSizes[i].PaperSize)
                {
                    _paperSizeIndex = i;
                    break;
                }
            }

            this.PrintPaperSize.SelectedIndex = _paperSizeIndex;

            //area
            this.PrintArea.SelectedIndex = (_printArea < 0) ? 0 : _printArea;


            
            //orientation
            PrintDialog dialog = new PrintDialog();
            // The default print queue can be absent, in which case the ticket is null and the
            // comparisons below are false.
            PrintQueue pq = dialog.PrintQueue;
            PrintTicket pt = pq?.DefaultPrintTicket;
            // Portrait selects index 0. An orientation that is not Portrait but equals the enum's
            // default value follows the default ticket: Portrait or ReversePortrait there counts
            // as portrait. Every other case selects index 1 (landscape), including a default
            // orientation with no printer queue.
            bool isPortriat = _pageSetup.Orientation == PageOrientation.Portrait ?
                    true : (   
                     _pageSetup.Orientation == default(PageOrientation) ?
                        (pt?.PageOrientation == System.Printing.PageOrientation.Portrait ||
                        pt?.PageOrientation == System.Printing.PageOrientation.ReversePortrait) : false);

            this.PrintOrientation.SelectedIndex = isPortriat ? 0 : 1;

            //margin
            int _PrintMarginIndex = -1;
            PageMarginItem item = null;
            // Presets are compared from last to first, so if two presets match, the higher index
            // wins. Sheet inches are converted to pixels at 96 per inch, for example 0.75 in
            // becomes 72 px. Header and footer margins are checked first, then the four page
            // margins, each within MarginUtils' tolerance.
            var items = PageMarginItem.CreateMarginPresets();
            for (int i = items.Count - 1; i >= 0; i--)
            {
                item = items[i];
                if (MarginUtils.AreApproximatelyEqual(item.HeaderMargin, UnitConverter.InchesToPixels(_pageSetup.HeaderMargin, 96)) &&
                    MarginUtils.AreApproximatelyEqual(item.FooterMargin, UnitConverter.InchesToPixels(_pageSetup.FooterMargin, 96)))
                {
                    var v = item.Margins;
                    if (MarginUtils.AreApproximatelyEqual(v.Top , UnitConverter.InchesToPixels(_pageSetup.TopMargin, 96)) &&
                        MarginUtils.AreApproximatelyEqual(v.Left , UnitConverter.InchesToPixels(_pageSetup.LeftMargin, 96)) &&
                        MarginUtils.AreApproximatelyEqual(v.Right , UnitConverter.InchesToPixels(_pageSetup.RightMargin, 96)) &&
                        MarginUtils.AreApproximatelyEqual(v.Bottom , UnitConverter.InchesToPixels(_pageSetup.BottomMargin, 96)))
                    {
                        _PrintMarginIndex = i;
                        break;
                    }
                }
            }
            // Clearing before reassigning makes the combo rebind to the fresh preset list instead
            // of keeping its old items.
            this.PrintMargin.ClearValue(ItemsControl.ItemsSourceProperty);
            this.PrintMargin.ItemsSource = items;
            // When no preset matches, item 0 is passed by ref to MarginUtils.ApplyPageSetupMargins
            // together with the page setup and is then selected, so the combo shows that item.
            if (_PrintMarginIndex == -1)
            {
                _PrintMarginIndex = 0;
                item = PrintMargin.Items[_PrintMarginIndex] as PageMarginItem;
                MarginUtils.ApplyPageSetupMargins(ref item, _pageSetup);
            }
            this.PrintMargin.SelectedIndex = _PrintMarginIndex;
            this.PrintMargin.SelectedItem = item;
            UpdateMarginSelectedItemContent(item);

            //scaling
            if (!_pageSetup.FitToPages)
            {
                this.PrintScaling.SelectedIndex = 0;
            }
            else if (_pageSetup.FitToPagesTall == 1 && _pageSetup.FitToPagesWide == 1 && _pageSetup.FitToPages == true)
            {
                this.PrintScaling.SelectedIndex = 1;
            }
            else if (_pageSetup.FitToPagesTall == -4105 && _pageSetup.FitToPagesWide == 1 && _pageSetup.FitToPages == true)
            {
                this.PrintScaling.SelectedIndex = 2;
            }
            else if (_pageSetup.FitToPagesTall == 1 && _pageSetup.FitToPagesWide == -4105 && _pageSetup.FitToPages == true)
            {
                this.PrintScaling.SelectedIndex = 3;
            }
            else
            {
                // The list is trimmed to four presets, and one new custom entry is appended, so
                // index 4 holds exactly one custom item. The list is then rebound so the combo
                // shows it.
                List<PrintScalingOption> scalingItems = this.PrintScaling.ItemsSource as List<PrintScalingOption>;
                if (scalingItems.Count > 4)
                {
                    scalingItems.RemoveAt(4);
                }

                if (scalingItems.Count == 4)
                {
                    scalingItems.Add(new PrintScalingOption { Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Print32.png", Header = ResourceHelper.GetString("Print_Scaling_Custom_ITEM") });
                }
                this.PrintScaling.ClearValue(ItemsControl.ItemsSourceProperty);
                this.PrintScaling.ItemsSource = scalingItems;
                this.PrintScaling.SelectedIndex = 4;
            }
        }

        /// <summary>
        /// Searches depth first and collapses the first Button with the given name. It returns true
        /// once that button is found, which stops the search of every level above.
        /// </summary>
        private bool ButtonVisible(DependencyObject depObj, string buttonName)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(depObj);
            if (childCount > 0)
            {
                for (int i = 0; i < childCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    System.Windows.Controls.Button childButton = child as System.Windows.Controls.Button;
                    if (childButton != null && childButton.Name == buttonName)
                    {
                        childButton.Visibility = Visibility.Collapsed;
                        return true;
                    }
                    else if (ButtonVisible(child, buttonName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Searches depth first for the first ToolBar that has a parent. If that parent's own
        /// parent is a Grid, the Grid loses focusability and Tab navigation into it. The method
        /// returns true at that first toolbar whether or not a Grid was found.
        /// </summary>
        private bool IndexIGrid(DependencyObject depObj)
        {
            if (depObj == null)
            {
                return false;
            }
            int childCount = VisualTreeHelper.GetChildrenCount(depObj);
            if (childCount > 0)
            {
                for (int i = 0; i < childCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    ToolBar toolBar = child as ToolBar;
                    if (toolBar != null && toolBar.Parent != null)
                    {
                        if (((ContentControl)toolBar.Parent).Parent is Grid)
                        {
                            Grid grid = ((ContentControl)toolBar.Parent).Parent as Grid;
                            if (grid != null)
                            {
                                grid.Focusable = false;
                                KeyboardNavigation.SetTabNavigation(grid, KeyboardNavigationMode.None);
                            }
                            (((ContentControl)toolBar.Parent).Parent as Grid).Focusable = false;
                        }
                        return true;
                    }
                    else if (IndexIGrid(child))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first Border with the given name through the ref argument. If no match is
        /// found, border is left as it was and the result is false.
        /// </summary>
        private bool ShowBorder(DependencyObject depObj, string borderName, ref Border border)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(depObj);
            if (childCount > 0)
            {
                for (int i = 0; i < childCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    System.Windows.Controls.Border childBorder = child as System.Windows.Controls.Border;
                    if (childBorder != null && childBorder.Name == borderName)
                    {
                        border = childBorder;
                        return true;
                    }
                    else if (ShowBorder(child, borderName, ref border))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collapses only the first Separator met in a depth-first walk.
        /// </summary>
        private bool SeperatorButtonInvisible(DependencyObject depObj)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(depObj);
            if (childCount > 0)
            {
                for (int i = 0; i < childCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    System.Windows.Controls.Separator childSeperator = child as System.Windows.Controls.Separator;
                    if (childSeperator != null)
                    {
                        childSeperator.Visibility = Visibility.Collapsed;
                        return true;
                    }
                    else if (SeperatorButtonInvisible(child))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Moves focus to the viewer's PageWidthButton; SetPrintPreview calls it after each
        /// rebuild.
        /// </summary>
        private bool EscapeButtonFocus(DependencyObject depObj)
        {
            string name = "PageWidthButton";
            int childCount = VisualTreeHelper.GetChildrenCount(depObj);
            if (childCount > 0)
            {
                for (int i = 0; i < childCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    System.Windows.Controls.Button childButton = child as System.Windows.Controls.Button;
                    if (childButton != null && childButton.Name == name)
                    {
                        childButton.Focus();
                        return true;
                    }
                    else if (EscapeButtonFocus(child))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Nothing is queued during a fill, since CommitAndRefresh queues its own rebuild
        /// afterwards. ApplicationIdle priority runs the rebuild after pending input and rendering,
        /// so several quick changes share one pending operation.
        /// </summary>
        private void UpdatePrintPreview()
        {
            if (_isSettingPage)
            {
                return;
            }
            if (_printPreviewOperation == null ||
                _printPreviewOperation.Status != DispatcherOperationStatus.Pending)
            {
                _printPreviewOperation = Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetPrintPreview();
                }), DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// Open cell edits and sheet-tab renames are ended first, so they are committed before the
        /// page setup is read. Exceptions from those commands are swallowed so the refresh still
        /// runs.
        /// </summary>
        internal void CommitAndRefresh()
        {
            if (MainSpread != null && this.MainWindow != null)
            {
                if (this.MainWindow.MainSpread.IsEditing || BuiltInCommands.StopSheetTabEditing.CanExecute(false, this.MainWindow.MainSpread))
                {
                    if (this.MainWindow.MainSpread != null && this.MainWindow.MainSpread.Workbook.ActiveSheet != null)
                    {
                        try
                        {
                            if (this.MainWindow.MainSpread.IsEditing)
                            {
                                BuiltInCommands.StopEditing.Execute(null, this.MainWindow.MainSpread);
                            }
                            if (BuiltInCommands.StopSheetTabEditing.CanExecute(false, this.MainWindow.MainSpread))
                            {
                                BuiltInCommands.StopSheetTabEditing.Execute(false, this.MainWindow.MainSpread);
                            }
                        }
                        catch { }
                    }
                }
            }
            UpdateInitialValue();
            UpdatePrintPreview();
            // Focus moves to the Print button at Background priority, after the current layout
            // work has finished.
            Dispatcher.BeginInvoke(new Action(() => { SetFocusOnButtonPrint(); }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Only the remembered index changes; the area has no place in the page setup and matters
        /// only when GetPrintSettings builds print settings.
        /// </summary>
        private void PrintArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_pageSetup == null || _isSettingPage)
            {
                return;
            }

            _printArea = this.PrintArea.SelectedIndex;
            UpdatePrintPreview();
            SelectionUtilities.ExecuteOnWindow(MainSpread);
            e.Handled = true;
        }

        private void PagesFrom_ValueChanged(object sender, RoutedEventArgs e)
        {
            SetMinMax();
        }

        /// <summary>
        /// An emptied text box is reset with the same ResetText call that UpdateUIByPageSetup uses
        /// for an unset page number.
        /// </summary>
        private void PagesFrom_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox text = e.OldFocus as TextBox;
            if (text != null && string.IsNullOrEmpty(text.Text))
            {
                PagesFrom.ResetText();
            }
        }

        private void PagesTo_ValueChanged(object sender, RoutedEventArgs e)
        {
            SetMinMax();
        }

        private void PagesTo_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox text = e.OldFocus as TextBox;
            if (text != null && string.IsNullOrEmpty(text.Text))
            {
                PagesTo.ResetText();
            }
        }

        /// <summary>
        /// Limit range of page to be printed
        /// </summary>

        private void SetMinMax()
        {
            // Stores the typed range so a later refresh can restore it. The int cast truncates, so
            // 3.7 becomes 3, and an empty box becomes -1.
            if (_isSettingPage || _pageSetup == null)
            {
                return;
            }

            _startPageToPrint = PagesFrom.Value.HasValue ? (int)PagesFrom.Value.Value : -1;
            _endPageToPrint = PagesTo.Value.HasValue ? (int)PagesTo.Value.Value : -1;

            SelectionUtilities.ExecuteOnWindow(MainSpread);
        }


        private void PrintOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_pageSetup == null || _isSettingPage)
            {
                return;
            }

            var box = sender as ComboBox;
            // Index 0 means portrait and every other index means landscape, matching how
            // UpdateUIByPageSetup chooses the index.
            _pageSetup.Orientation = box.SelectedIndex == 0 ? PageOrientation.Portrait : PageOrientation.Landscape;
            UpdatePrintPreview();
            SelectionUtilities.ExecuteOnWindow(MainSpread);
            e.Handled = true;
        }

        private void PrintPaperSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_pageSetup == null || _isSettingPage)
            {
                return;
            }

            var box = sender as ComboBox;
            // Writes the option's PaperSize, the same property UpdateUIByPageSetup compares when
            // it picks the selected index.
            var size = box.SelectedItem as PaperSizeOption;
            _pageSetup.PaperSize = size.PaperSize;
            UpdatePrintPreview();
            SelectionUtilities.ExecuteOnWindow(MainSpread);
            e.Handled = true;
        }

        private void PrintScaling_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_pageSetup == null || _isSettingPage)
            {
                return;
            }
            var box = sender as ComboBox;
            // Each preset sets all four scaling values together, so no value from a previous
            // preset remains. Index 4, the custom entry, leaves the page setup unchanged.
            switch (box.SelectedIndex)
            {
                case 0:
                    _pageSetup.FitToPagesTall = 1;
                    _pageSetup.FitToPagesWide = 1;
                    _pageSetup.Zoom = 100;
                    _pageSetup.FitToPages = false;
                    break;
                case 1:
                    _pageSetup.FitToPagesTall = 1;
                    _pageSetup.FitToPagesWide = 1;
                    _pageSetup.FitToPages = true;
                    _pageSetup.Zoom = 100;
                    break;
                case 2:
                    _pageSetup.FitToPages = true;
                    _pageSetup.FitToPagesWide = 1;
                    _pageSetup.FitToPagesTall = -4105;
                    _pageSetup.Zoom = 100;
                    break;
                case 3:
                    _pageSetup.FitToPages = true;
                    _pageSetup.FitToPagesWide = -4105;
                    _pageSetup.FitToPagesTall = 1;
                    _pageSetup.Zoom = 100;
                    break;
            }
            // Choosing a preset removes the custom fifth entry. The selected item is saved and
            // restored because rebinding ItemsSource drops the selection.
            if (box.SelectedIndex < 4)
            {
                List<PrintScalingOption> items = box.ItemsSource as List<PrintScalingOption>;
                if (items != null && items.Count == 5)
                {
                    object selected = box.SelectedItem;
                    items.RemoveAt(4);
                    box.ClearValue(ItemsControl.ItemsSourceProperty);
                    box.ItemsSource = items;
                    box.SelectedItem = selected;
                }
            }
            UpdatePrintPreview();
            SelectionUtilities.ExecuteOnWindow(MainSpread);
            e.Handled = true;
        }

        /// <summary>
        /// Builds a one-line summary of the six margins, each as header text followed by content,
        /// joined by spaces. It does nothing until the combo's template provides the
        /// selectedItemContent TextBlock, or when no item is selected.
        /// </summary>
        private void UpdateMarginSelectedItemContent(PageMarginItem selectedItem)
        {
            TextBlock textBlock = VisualChildFinder.FindChild<TextBlock>(this.PrintMargin, "selectedItemContent");
            if (textBlock != null && selectedItem != null)
            {
                textBlock.Text = selectedItem.TopHeader + selectedItem.TopContent + " ";
                textBlock.Text += selectedItem.BottomHeader + selectedItem.BottomContent + " ";
                textBlock.Text += selectedItem.LeftHeader + selectedItem.LeftContent + " ";
                textBlock.Text += selectedItem.RightHeader + selectedItem.RightContent + " ";
                textBlock.Text += selectedItem.HeaderHeader + selectedItem.HeaderContent + " ";
                textBlock.Text += selectedItem.FooterHeader + selectedItem.FooterContent;
            }
        }

        private void PrintMargin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_pageSetup == null || _isSettingPage)
            {
                return;
            }

            PageMarginItem item = this.PrintMargin.SelectedItem as PageMarginItem;
            UpdateMarginSelectedItemContent(item);

            if (item != null)
            {
                // Each margin of the chosen item is converted from pixels back to inches with
                // PixelsToInches, the reverse direction of the reading side.
                _pageSetup.FooterMargin = UnitConverter.PixelsToInches(item.FooterMargin);
                _pageSetup.HeaderMargin = UnitConverter.PixelsToInches(item.HeaderMargin);
                _pageSetup.BottomMargin = UnitConverter.PixelsToInches(item.Margins.Bottom);
                _pageSetup.TopMargin = UnitConverter.PixelsToInches(item.Margins.Top);
                _pageSetup.LeftMargin = UnitConverter.PixelsToInches(item.Margins.Left);
                _pageSetup.RightMargin = UnitConverter.PixelsToInches(item.Margins.Right);
            }
            // When the list holds five entries and one of the first four is chosen, the fifth
            // entry is removed. The list is rebound and the chosen item reselected, since
            // rebinding clears the selection.
            if (PrintMargin.SelectedIndex < 4 && PrintMargin.Items.Count == 5)
            {
                List<PageMarginItem> items = PrintMargin.ItemsSource as List<PageMarginItem>;
                items.RemoveAt(4);
                PrintMargin.ClearValue(ItemsControl.ItemsSourceProperty);
                PrintMargin.ItemsSource = items;

                this.PrintMargin.SelectedItem = item;
            }
            UpdatePrintPreview();
            SelectionUtilities.ExecuteOnWindow(MainSpread);
            e.Handled = true;
        }

        private void _printpreview_Click(object sender, RoutedEventArgs e)
        {
            ShowSetupDialog(PageSetupTab.Page);
        }


        /// <summary>
        /// Trims the viewer's built-in chrome once it is loaded. It hides the copy and print
        /// buttons and the first separator inside MainPanelBorder, blocks Tab navigation into the
        /// toolbar's grid, and collapses the find toolbar host. It then refreshes the margin
        /// summary for the current selection.
        /// </summary>
        private void _printPreview_Loaded(object sender, RoutedEventArgs e)
        {

            ButtonVisible(PreviewViewer, "CopyButton");
            ButtonVisible(PreviewViewer, "PrintButton");
            Border border = null;
            ShowBorder(PreviewViewer, "MainPanelBorder", ref border);
            SeperatorButtonInvisible(border);
            IndexIGrid(PreviewViewer);
            ContentControl _findToolBarHost = PreviewViewer.Template.FindName("PART_FindToolBarHost", PreviewViewer) as ContentControl;
            _findToolBarHost.Visibility = Visibility.Collapsed;

            var pram = PrintMargin.SelectedItem as PageMarginItem;
            UpdateMarginSelectedItemContent(pram);
        }

        /// <summary>
        /// Runs when the page setup dialog closes, and unsubscribes first so a dialog window is
        /// handled once. A bool Value is taken as is; any other non-null Value counts as true and
        /// null as false. Only when the result is true are the controls rebuilt from the sheet.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Window win = Window.GetWindow(MainSpread);
            ((Window)sender).Closed -= Window_Closed;
            if (win != null)
            {
                bool dialogCancelled;
                var val = ((IDialog)sender).Value;
                dialogCancelled = val is bool ? (bool)val : (((IDialog)sender).Value != null);
                if (dialogCancelled)
                {
                    SelectionUtilities.ExecuteOnWindow(MainSpread);
                    // Reads the active sheet's page setup again and passes its margins, as pixels
                    // at 96 per inch, to PageMarginItem.ApplyMargins before the combos are
                    // rebuilt.
                    IPageSetup s = ((Worksheet)MainSpread.Workbook.ActiveSheet).PageSetup;
                    Thickness newMargin = new Thickness(UnitConverter.InchesToPixels(s.LeftMargin, 96) , UnitConverter.InchesToPixels(s.TopMargin, 96) ,
                        UnitConverter.InchesToPixels(s.RightMargin, 96) , UnitConverter.InchesToPixels(s.BottomMargin, 96));

                    PageMarginItem.ApplyMargins(newMargin, UnitConverter.InchesToPixels(s.HeaderMargin, 96), UnitConverter.InchesToPixels(s.FooterMargin, 96));
                    // Handlers are detached while the combos are refilled from the dialog's
                    // result, so the new selections are not written back into the page setup;
                    // the preview is then rebuilt, as a combo change does.
                    ReigstServiceEvent(false);
                    SetCollections();
                    UpdateUIByPageSetup();
                    ReigstServiceEvent(true);
                    UpdatePrintPreview();
                }
                // Brings the window that holds the spreadsheet back to the front whether or not
                // settings changed.
                win.Activate();
            }
        }

        /// <summary>
        /// The dialog is shown modeless with Show, so the refresh happens later in Window_Closed
        /// rather than when Show returns. Focus returns to the Print button at Background priority
        /// even when no dialog opens.
        /// </summary>
        private void ShowSetupDialog(PageSetupTab tab)
        {
            BelnoRex activeSheet = SelectionUtilities.GetActiveSpreadSheet();
            if (activeSheet != null)
            {
                IDialog dialog = BuiltInDialogs.PageSetup(activeSheet, tab);
                if (dialog != null)
                {
                    ((Window)dialog).Closed += Window_Closed;
                    dialog.Show();
                }
            }

            btnPrint.Dispatcher.BeginInvoke((Action)delegate ()
            {
                SetFocusOnButtonPrint();
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Builds print settings from the controls. For example, area index 2 with pages 2 to 5
        /// sets PrintArea to the first selection, FromPage to 2 and ToPage to 5. For a preview,
        /// both page numbers are -1. Area index 1 gives sheet index -1; every other index gives the
        /// active sheet's index.
        /// </summary>
        private PrintSettings GetPrintSettings(bool isPerview, out int activeSheet)
        {
            activeSheet = -1;
            Worksheet workSheet = (Worksheet)MainSpread.Workbook.ActiveSheet;
            PrintSettings settings = new PrintSettings();
            if (this.PrintArea.SelectedIndex == 2)
            {
                settings.PrintArea = workSheet.View.GetSelection(0);
            }
            activeSheet = this.PrintArea.SelectedIndex == 1 ? -1 : (MainSpread.Workbook.ActiveSheet).Index;
            settings.FromPage = isPerview || (PagesFrom.Value.HasValue == false) ? -1 : (int)PagesFrom.Value;

            settings.ToPage = isPerview || (PagesTo.Value.HasValue == false) ? -1 : (int)PagesTo.Value;
            return settings;
        }

        /// <summary>
        /// Passing false to GetPrintSettings applies the typed page range, which the preview
        /// ignores.
        /// </summary>
        private void _print_Click(object sender, RoutedEventArgs e)
        {
            int activeSheetIndex;
            PrintSettings settings = GetPrintSettings(false, out activeSheetIndex);
            // A print cancelled in the printer's own file dialog ends quietly; a failed one
            // shows why.
            try
            {
                MainSpread.Print(activeSheetIndex, settings, true);
            }
            catch (PrintingCanceledException)
            {
            }
            catch (PrintSystemException ex)
            {
                System.Windows.MessageBox.Show(ex.Message, ResourceHelper.GetString("SpreadMessageBox_Caption"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void btnPrint_DialogLauncherClick(object sender, RoutedEventArgs e)
        {
            ShowSetupDialog(PageSetupTab.Margins);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            ShowSetupDialog(PageSetupTab.Page);
        }

        /// <summary>
        /// Renders the current settings into the viewer and fits the page to its width. Any
        /// exception is swallowed, so a failed render leaves the previous document in place.
        /// </summary>
        private void SetPrintPreview()
        {
            try
            {
                int activeSheetIndex;
                PrintSettings settings = GetPrintSettings(true, out activeSheetIndex);
                PreviewViewer.Document = MainSpread.PrintToDocument(activeSheetIndex, settings);
                PreviewViewer.FitToWidth();
                EscapeButtonFocus(PreviewViewer);
            }
            catch { }
        }

        private void SetFocusOnButtonPrint()
        {
            btnPrint.Focus();
        }
    }
}
