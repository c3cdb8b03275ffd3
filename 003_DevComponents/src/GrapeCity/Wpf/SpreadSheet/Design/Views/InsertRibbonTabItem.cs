/*
 * Builds the Insert ribbon tab of the spreadsheet designer: a table-creation button and eight
 * chart drop-down buttons whose galleries are filled the first time each one opens. Each button's
 * Tag selects its chart groups and forms the resource keys for its texts and icons. Picking a
 * gallery item, by click or Enter, changes the active chart's type through the workbook's command
 * manager when a chart is active; otherwise it adds a new chart of that type, centred on the
 * active pane's visible cells. The "more charts" menu item instead opens the insert-chart or
 * change-chart-type dialog. All work reaches the sheet through the Spread property, so the tab
 * must sit inside the MainWindow.
 */
using Fluent;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.UI;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Models;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using GrapeCity.Wpf.SpreadSheet.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    using MessageBox = System.Windows.MessageBox;

    [DesignTimeVisible(false)]
    partial class InsertRibbonTabItem : RibbonTabItem, INotifyPropertyChanged
    {
        internal ITable tableTarget;
        /// <summary>
        /// Base pack URI for the tab's icons. Chart icons are loaded from this path plus
        /// \Charts\{button Tag}\{chart key}.ico, so every chart key in the gallery tables needs an
        /// icon file with the same name.
        /// </summary>
        private const string ImageResourcePath = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\Insert";
        /// <summary>
        /// Default chart size in device-independent units. The width is 11 × 45 = 495.
        /// Execute_InsertChart also uses both sizes to centre the new chart.
        /// </summary>
        private const int DefaultChartWidth = (int)(11.0 * 45.0);
        private const int DefaultChartHeight = 305;
        #region Initializer

        public InsertRibbonTabItem()
        {
            InitializeComponent();
            // Texts are set after InitializeComponent because the named controls and their
            // ScreenTip objects only exist once the XAML has loaded.
            UpdateResourceTexts();
        }

        #endregion

        /// <summary>
        /// Resolved again from the hosting window on each use. Window.GetWindow returns null before
        /// the tab is attached, and the cast fails outside a MainWindow, so the tab's handlers only
        /// work once the tab is shown there.
        /// </summary>
        private BelnoRex Spread => ((MainWindow)Window.GetWindow(this)).MainSpread;

        #region Update UI

        private void UpdateResourceTexts()
        {
            rgbTables.Header = ResourceHelper.GetString("Ribbon_Insert_Tables");
            rgbTables.ToolTip = ResourceHelper.GetString("Ribbon_Insert_Tables");
            btnCreateTable.Header = ResourceHelper.GetString("Ribbon_Insert_Tables_Table");
            SetScreenTip(btnCreateTable, "Ribbon_Insert_Tables_Table_Tooltip_Title", "Ribbon_Insert_Tables_Table_Tooltip_Text");

            rgbCharts.Header = ResourceHelper.GetString("Insert.Charts.InsertChart.Text");
            // Each button's Tag (for example "LineArea") is the middle part of its resource keys.
            // It is the same string that ChartButton_DropDownOpened switches on.
            var btns = new DropDownButton[] { btnColumnBar, btnLineArea, btnPieDoughnut, btnHierarchy, btnStatistic, btnScatterBubble, btnChartEx, btnCombo };
            foreach (var btn in btns)
            {
                SetScreenTip(btn, $"Insert.Charts.{btn.Tag}.ToolTip.Title", $"Insert.Charts.{btn.Tag}.ToolTip.Text");
            }
        }

        /// <summary>
        /// Fills in an existing ScreenTip only. If the element's ToolTip is absent or is some other
        /// object, the element is left unchanged.
        /// </summary>
        private void SetScreenTip(FrameworkElement element, string title, string text)
        {
            var tip = element.ToolTip as ScreenTip;
            if (tip != null)
            {
                tip.Title = ResourceHelper.GetString(title);
                tip.Text = ResourceHelper.GetString(text);
            }
        }

        #endregion

        #region Public Methods
        public event PropertyChangedEventHandler PropertyChanged;

        internal void SetCreateTableEnabled(bool enabled)
        {
            this.btnCreateTable.IsEnabled = enabled;
        }
        #endregion


        #region Insert.Tables

        /// <summary>
        /// Reports whether any table on the active sheet is matched by the selection's rectangle
        /// from (Row, Column) to (Row2, Column2). A null selection or an empty query result gives
        /// false.
        /// </summary>
        public bool HasTableInSelection(IRange selection)
        {
            var sheet = Spread.Workbook.ActiveSheet;
            if (selection != null)
            {
                var list = ((Tables)sheet.Tables).Query(selection.Row, selection.Column, selection.Row2, selection.Column2,true);
                if (list.Length > 0) { return true; }
            }
            return false;
        }

        private void CreateTable_Click(object sender, RoutedEventArgs e)
        {
            // The designer window is disabled while the dialog is open because Show below is not
            // modal. Every path must turn it back on: here when no dialog is produced, or in the
            // Closed handler.
            MainWindow main = SelectionUtilities.FindDesignerWindow(Spread);
            main.SetEnabledState(false);
            IDialog dialog = BuiltInDialogs.CreateTable(Spread);
            if (dialog == null)
            {
                main.SetEnabledState(true);
            }
            if (dialog != null)
            {
                ((Window)dialog).Closed += (_, __) =>
                {
                    // The window is looked up again at close time rather than captured, and it is
                    // activated so focus returns to it from the closed dialog.
                    MainWindow tmp = SelectionUtilities.FindDesignerWindow(Spread);
                    tmp.Activate();
                    tmp.SetEnabledState(true);
                    // The new table's tab shows at once, not at the next cell move.
                    tmp.ribbonView.UpdateContextualTabs(Spread);
                };
                dialog.Show();
            }
        }

        #endregion

        #region Insert.Charts

        /// <summary>
        /// Builds the drop-down contents on the first opening only. Later openings find the items
        /// already present and return at once.
        /// </summary>
        private void ChartButton_DropDownOpened(object sender, EventArgs e)
        {
            DropDownButton btn = (DropDownButton)sender;

            if (btn.Items.Count > 0) return;

            // The Tag picks three parallel tables: name holds the gallery group keys, group holds
            // the chart keys in each group, and type holds the ChartType for each chart key at the
            // same position, so each inner type array must be at least as long as its group array.
            // Any Tag not listed, including Column, falls to the default case.
            string flag = (string)btn.Tag;
            string[] name;
            string[][] group;
            ChartType[][] type;
            // Number of gallery items per row. The default of 4 stays for the Column button.
            int maxItemsInRow = 4;
            switch (flag)
            {
                default: //Column
                    name = new string[] { "Column2D", "Column3D", "Bar2D", "Bar3D" };
                    group = new string[][] {
                        new string[] { "ClusteredColumn", "StackedColumn", "StackedColumn100", },
                        new string[] { "ClusteredColumn3D", "StackedColumn3D", "StackedColumn1003D", "Column3D" },
                        new string[] { "ClusteredBar", "StackedBar", "StackedBar100" },
                        new string[] { "ClusteredBar3D", "StackedBar3D", "StackedBar1003D" },
                    };
                    type = new ChartType[][]
                    {
                        new ChartType[] { ChartType.xlColumnClustered, ChartType.xlColumnStacked, ChartType.xlColumnStacked100},
                        new ChartType[] { ChartType.xl3DColumnClustered, ChartType.xl3DColumnStacked, ChartType.xl3DColumnStacked100, ChartType.xl3DColumn},
                        new ChartType[] { ChartType.xlBarClustered, ChartType.xlBarStacked, ChartType.xlBarStacked100 },
                        new ChartType[] { ChartType.xl3DBarClustered, ChartType.xl3DBarStacked, ChartType.xl3DBarStacked100 },
                    };
                    break;
                case "LineArea":
                    name = new string[] { "Line2D", "Area2D" };
                    group = new string[][] {
                        new string[] { "Line", "StackedLine", "StackedLine100", "LineMarkers", "StackedLineMarkers", "StackedLine100Markers" },
                        new string[] { "Area", "StackedArea", "StackedArea100" },
                    };
                    type = new ChartType[][]
                    {
                        new ChartType[] { ChartType.xlLine, ChartType.xlLineStacked, ChartType.xlLineStacked100, ChartType.xlLineMarkers, ChartType.xlLineMarkersStacked, ChartType.xlLineMarkersStacked100},
                        new ChartType[] { ChartType.xlArea, ChartType.xlAreaStacked, ChartType.xlAreaStacked100 },
                    };
                    maxItemsInRow = 5;
                    break;
                case "PieDoughnut":
                    name = new string[] { "Pie2D", "Pie3D", "Doughnut" };
                    group = new string[][] {
                        new string[] { "Pie", "PieOfPie", "BarOfPie" },
                        new string[] { "Pie3D" },
                        new string[] { "Doughnut" },
                    };
                    type = new ChartType[][]
                    {
                        new ChartType[] { ChartType.xlPie, ChartType.xlPieOfPie, ChartType.xlBarOfPie },
                        new ChartType[] { ChartType.xl3DPie },
                        new ChartType[] { ChartType.xlDoughnut },
                    };
                    maxItemsInRow = 3;
                    break;
                case "Hierarchy":
                    name = new string[] { "Treemap", "Sunburst" };
                    group = new string[][] {
                        new string[] { "Treemap" },
                        new string[] { "Sunburst" },
                    };
                    type = new ChartType[][]
                    {
                        new ChartType[] { ChartType.xlTreemap },
                        new ChartType[] { ChartType.xlSunburst },
                    };
                    maxItemsInRow = 1;
                    break;
                case "Statistic":
                    name = new string[] { "Histogram", "BoxWhisker" };
                    group = new string[][] {
                        new string[] { "Histogram", "Pareto" },
                        new string[] { "BoxWhisker" },
                    };
                    type = new ChartType[][]
                    {
                        new ChartType[] { ChartType.xlHistogram, ChartType.xlParetoLine },
                        new ChartType[] { ChartType.xlBoxWhisker },
                    };
                    maxItemsInRow = 2;
                    break;
                case "ScatterBubble":
                    name = new string[] { "Scatter", "Bubble" };
                    group = new string[][] {
                        new string[] { "Scatter", "ScatterSmoothLinesMarkers", "ScatterSmoothLines", "ScatterStraightLinesMarkers", "ScatterStraightLines" },
                        new string[] { "Bubble", "Bubble3D" }
                    };
                    type = new ChartType[][]
                    {
                        new ChartType[] { ChartType.xlXYScatter, ChartType.xlXYScatterSmooth, ChartType.xlXYScatterSmoothNoMarkers, ChartType.xlXYScatterLines, ChartType.xlXYScatterLinesNoMarkers  },
                        new ChartType[] { ChartType.xlBubble, ChartType.xlBubble3DEffect  },
                    };
                    maxItemsInRow = 3;
                    break;
                case "ChartEx":
                    name = new string[] { "Waterfall", "Funnel", "Stock", "Radar" };
                    group = new string[][] {
                        new string[] { "Waterfall" },
                        new string[] { "Funnel" },
                        new string[] { "HighLowClose","OpenHighLowClose", "VolumeHighLowClose", "VolumeOpenHighLowClose" },
                        new string[] { "Radar", "RadarMarkers", "FilledRadar" }
                    };
                    type = new ChartType[][]
                    {
                        new ChartType[] { ChartType.xlWaterfall },
                        new ChartType[] { ChartType.xlFunnel },
                        new ChartType[] { ChartType.xlStockHLC,ChartType.xlStockOHLC, ChartType.xlStockVHLC, ChartType.xlStockVOHLC },
                        new ChartType[] { ChartType.xlRadar, ChartType.xlRadarMarkers, ChartType.xlRadarFilled }
                    };
                    maxItemsInRow = 4;
                    break;
                case "Combo":
                    name = new string[] { "Combo" };
                    group = new string[][] {
                        new string[] { "ClusteredColumnLine", "ClusteredColumnLine2ndAxis", "StackedAreaClusteredColumn" },
                    };
                    // All three combo items share xlAdvanceCombo and are told apart only by their
                    // index in the group, which is later cast to ComboChartType. The order of the
                    // group keys must therefore follow that enum.
                    type = new ChartType[][]
                    {
                        new ChartType[] { ChartType.xlAdvanceCombo, ChartType.xlAdvanceCombo, ChartType.xlAdvanceCombo },
                    };
                    maxItemsInRow = 3;
                    break;
            }

            // Argument order: flag becomes the gallery name and resource prefix, name becomes the
            // group keys, and group becomes the chart keys.
            btn.Items.Add(CreateChartGallery(flag, name, group, type, maxItemsInRow));

            // Below the gallery, each drop-down ends with a menu item whose Tag is the chart type
            // passed to the insert-chart dialog.
            var menuitem = new Fluent.MenuItem();
            switch (flag)
            {
                case "Combo":
                    menuitem.Tag = ChartType.xlAdvanceCombo;
                    break;
                case "ChartEx":
                    // ChartEx opens its dialog on the stock chart rather than on Waterfall, which
                    // type[0][0] would give.
                    menuitem.Tag = ChartType.xlStockHLC;
                    break;
                default:
                    menuitem.Tag = type[0][0];
                    break;
            }
            menuitem.Click += Execute_InsertChart;
            // The key tip is C for Combo and M for every other button.
            KeyTip.SetKeys(menuitem, flag == "Combo" ? "C" : "M");

            // The icon is the first chart key of the first group, for example ClusteredColumn for
            // the Column button.
            var img = new Image
            {
                Source = new BitmapImage(new Uri($"{ImageResourcePath}\\Charts\\{flag}\\{group[0][0]}.ico", UriKind.RelativeOrAbsolute)),

                Width = 16,
                Height = 16,
            };
            menuitem.Icon = img;
            menuitem.Header = ResourceHelper.GetString("Insert.Charts." + flag + ".MoreCharts.Text");
            var tip = new ScreenTip();
            tip.Text = ResourceHelper.GetString("Insert.Charts." + flag + ".MoreCharts.ToolTip.Text");
            tip.Title = ResourceHelper.GetString("Insert.Charts." + flag + ".MoreCharts.ToolTip.Title");
            menuitem.ToolTip = tip;
            btn.Items.Add(menuitem);
        }

        /// <summary>
        /// Creates one GalleryItem per chart key, grouped under the localized group title. Each
        /// item's resource keys are built as "Insert.Charts.{name}.{chart key}". The caller's
        /// tables must line up: types[x] needs at least as many entries as charts[x], or the
        /// indexing throws.
        /// </summary>
        Gallery CreateChartGallery(string name, string[] galleryGroups, string[][] charts, ChartType[][] types, int maxItemsInRow, bool multiGalleryGroup = true)
        {
            var gallery = new Gallery
            {
                Name = name,
                GroupBy = "Group",
                MaxItemsInRow = maxItemsInRow,
            };
            // Passing true registers the handlers for events already marked handled, so clicks and
            // key presses still arrive after the gallery's own item handling.
            gallery.AddHandler(GalleryItem.ClickEvent, (RoutedEventHandler)Execute_InsertChart2, true);
            gallery.AddHandler(Gallery.KeyDownEvent, (KeyEventHandler)Gallery_KeyDown, true);
            var keyPrefix = "Insert.Charts." + name;
            var items = new List<GalleryItem>();
            for (int x = 0; x < galleryGroups.Length; x++)
            {
                var galleryGroupKey = galleryGroups[x];
                // Items with the same localized group text end up in the same visual group,
                // because GroupBy is set to Group.
                var galleryGroup = ResourceHelper.GetString(keyPrefix + "." + galleryGroupKey);
                var chartKeys = charts[x];
                var chartTypes = types[x];
                for (int i = 0; i < chartKeys.Length; i++)
                {
                    var item = new GalleryItem();
                    item.ToolTip = new ScreenTip
                    {
                        Title = ResourceHelper.GetString(keyPrefix + "." + chartKeys[i] + ".ToolTip.Title"),
                        Text = ResourceHelper.GetString(keyPrefix + "." + chartKeys[i] + ".ToolTip.Text")
                    };

                    // Item1 is the item's index within its own group, not across the whole
                    // gallery. The Combo items get 0, 1 and 2, and Waterfall in ChartEx gets 0.
                    item.CommandParameter = new Tuple<int, ChartType>(i, chartTypes[i]);
                    item.Group = galleryGroup;

                    var img = new Image();
                    // A failing icon load leaves the item with an image that has no source,
                    // instead of aborting the whole gallery.
                    try
                    {
                        img.Source = new BitmapImage(new Uri($"{ImageResourcePath}\\Charts\\{name}\\{chartKeys[i]}.ico", UriKind.RelativeOrAbsolute));
                    }
                    catch (Exception)
                    {
                        //ignore
                    }

                    img.Width = 44;
                    img.Height = 44;
                    item.Content = img;
                    item.Margin = new Thickness(10);
                    items.Add(item);
                }
            }
            gallery.ItemsSource = items;
            return gallery;
        }

        /// <summary>
        /// Handler for the "more charts" menu item. With no active chart it opens the insert-chart
        /// dialog preset to the item's Tag, falling back to clustered column when the sender is not
        /// a MenuItem. With a chart active it opens the change-type dialog instead. Both dialogs
        /// are modal, and a null dialog is skipped.
        /// </summary>
        private void Execute_InsertChart(object sender, RoutedEventArgs e)
        {
            var workbook = Spread.Workbook;
            var activeChart = workbook.ActiveChart;
            if (activeChart == null)
            {
                var chartType = ChartType.xlColumnClustered;
                var menuItem = sender as Fluent.MenuItem;
                if (menuItem != null)
                {
                    chartType = (ChartType)menuItem.Tag;
                }
                var dialog = BuiltInDialogs.InsertChart(Spread, chartType);
                dialog?.ShowDialog();
            }
            else
            {
                var dialog = BuiltInDialogs.ChangeChartType(Spread);
                dialog?.ShowDialog();
            }
        }

        /// <summary>
        /// Enter applies the selected item the same way a click does, then closes the drop-down.
        /// The gallery's parent is cast to the DropDownButton it was added to in
        /// ChartButton_DropDownOpened.
        /// </summary>
        private void Gallery_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Gallery gallery = (Gallery)sender;
                if (gallery.SelectedItem != null)
                {
                    var activeChart = Spread.Workbook.ActiveChart;
                    if (activeChart == null)
                    {
                        Execute_InsertChart(((GalleryItem)gallery.SelectedItem).CommandParameter as Tuple<int, ChartType>);
                    }
                    else
                    {
                        Execute_ChangeChartType(((GalleryItem)gallery.SelectedItem).CommandParameter as Tuple<int, ChartType>);
                    }
                }
                var btn = (DropDownButton)gallery.Parent;
                btn.IsDropDownOpen = false;
                // Clearing the selection means the next opening starts with no item chosen.
                // Pressing Enter without a selection only closes the drop-down.
                gallery.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Click counterpart of Gallery_KeyDown: the active chart decides between changing its type
        /// and inserting a new chart. Unlike Enter, a click leaves the drop-down's open state
        /// alone.
        /// </summary>
        private void Execute_InsertChart2(object sender, RoutedEventArgs e)
        {
            Gallery gallery = (Gallery)sender;
            if (gallery.SelectedItem != null)
            {
                var activeChart = Spread.Workbook.ActiveChart;
                if (activeChart == null)
                {
                    Execute_InsertChart(((GalleryItem)gallery.SelectedItem).CommandParameter as Tuple<int, ChartType>);
                }
                else
                {
                    Execute_ChangeChartType(((GalleryItem)gallery.SelectedItem).CommandParameter as Tuple<int, ChartType>);
                }
            }
            gallery.SelectedIndex = -1;
        }

        /// <summary>
        /// Builds a change-type command for the active chart and checks stock types against the
        /// series count first. It then executes the command and shows one informational message if
        /// a check or the execution fails.
        /// </summary>
        private void Execute_ChangeChartType(Tuple<int, ChartType> parameter)
        {
            var worksheet = (Worksheet)Spread.Workbook.ActiveSheet;
            GrapeCity.Spreadsheet.Charts.IChart chart = Spread.Workbook.ActiveChart;
            var newType = parameter.Item2;
            var rm = GrapeCity.Wpf.SpreadSheet.UI.ResourceManagers.InsertChart;
            string message = null;
            ChartCommand command;
            if (newType == ChartType.xlAdvanceCombo)
            {
                // Item1 carries the gallery index, 0 to 2 for the three combo presets, and it is
                // read here as the combination kind.
                GrapeCity.Spreadsheet.Charts.ChartCommand.ComboChartType type = (GrapeCity.Spreadsheet.Charts.ChartCommand.ComboChartType)parameter.Item1;
                // As the Insert Chart dialog's presets: the first half of the series (rounded up, or
                // down for StackedAreaClusteredColumn) get the first type of the combination and the
                // rest the second. For ClusteredColumnLine2ndAxis, the lines are on the secondary axis.
                ChartType primaryType = ChartType.xlColumnClustered;
                ChartType secondaryAxisType = ChartType.xlLine;
                bool isSecondaryAxis = false;
                if (type == GrapeCity.Spreadsheet.Charts.ChartCommand.ComboChartType.ClusteredColumnLine2ndAxis)
                {
                    isSecondaryAxis = true;
                }
                else if (type == GrapeCity.Spreadsheet.Charts.ChartCommand.ComboChartType.StackedAreaClusteredColumn)
                {
                    primaryType = ChartType.xlAreaStacked;
                    secondaryAxisType = ChartType.xlColumnClustered;
                }
                var typeDatas = new List<GrapeCity.Spreadsheet.Charts.ChartCommand.SeriesChartTypeData>();
                // A chart with no series gets an empty array.
                int c = chart.Series.Count;
                // With 5 series, ClusteredColumnLine gives (5+1)/2 = 3 columns and 2 lines.
                // StackedAreaClusteredColumn gives 5/2 = 2 stacked areas and 3 columns.
                int primaryCount = primaryType == ChartType.xlAreaStacked ? c / 2 : (c + 1) / 2;
                for (int i = 0; i < c; i++)
                {
                    var obj = new GrapeCity.Spreadsheet.Charts.ChartCommand.SeriesChartTypeData();
                    obj.SeriesIndex = i;
                    obj.Type = i < primaryCount ? primaryType : secondaryAxisType;
                    // Only series after the primary block can go on the secondary axis, and only
                    // for the 2nd-axis preset.
                    obj.IsSecondaryAxis = i >= primaryCount && isSecondaryAxis;
                    typeDatas.Add(obj);
                }
                command = GrapeCity.Spreadsheet.Charts.ChartCommand.ChangeChartType(chart, typeDatas.ToArray());
            }
            else
            {
                var count = chart.Series.Count;
                // Only the four stock types have a series-count check. For them, an incompatible
                // count sets a type-specific note, and the method returns before any command is
                // built.
                switch (newType)
                {
                    case ChartType.xlStockHLC:
                        if (!UIHelper.IsCompatibleSeriesCount(newType, count))
                        {
                            message = rm.GetString("Charts.HighLowClose.Note");
                        }
                        break;
                    case ChartType.xlStockOHLC:
                        if (!UIHelper.IsCompatibleSeriesCount(newType, count))
                        {
                            message = rm.GetString("Charts.OpenHighLowClose.Note");
                        }
                        break;
                    case ChartType.xlStockVHLC:
                        if (!UIHelper.IsCompatibleSeriesCount(newType, count))
                        {
                            message = rm.GetString("Charts.VolumeHighLowClose.Note");
                        }
                        break;
                    case ChartType.xlStockVOHLC:
                        if (!UIHelper.IsCompatibleSeriesCount(newType, count))
                        {
                            message = rm.GetString("Charts.VolumeOpenHighLowClose.Note");
                        }
                        break;
                }
                if (!string.IsNullOrEmpty(message))
                {
                    MessageBox.Show(message, GrapeCity.Wpf.SpreadSheet.UI.ResourceManagers.ResourceStrings.GetString("About_VersionPrompt"), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                command = GrapeCity.Spreadsheet.Charts.ChartCommand.ChangeChartType(chart, newType);
            }
            // The change goes through the workbook's command manager rather than onto the chart
            // directly. A failed result picks the combo-specific note or the general note.
            var result = Spread.Workbook.WorkbookSet.CommandManager.Execute(command, Spread.Workbook, true);
            if (!result.Success)
            {
                if (newType == ChartType.xlAdvanceCombo)
                {
                    message = rm.GetString("Charts.CustomCombination.Note");
                }
                else
                {
                    message = rm.GetString("Charts.CannotCombineType.Note");
                }
            }
            // message is null here unless the command failed, since a stock-type note has already
            // returned above.
            if (!string.IsNullOrEmpty(message))
            {
                MessageBox.Show(message, GrapeCity.Wpf.SpreadSheet.UI.ResourceManagers.ResourceStrings.GetString("About_VersionPrompt"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Adds a new chart at the default size, centred on the visible cell area of the active
        /// pane.
        /// </summary>
        private void Execute_InsertChart(Tuple<int, ChartType> parameter)
        {
            var spread = Spread;
            var worksheet = (Worksheet)spread.Workbook.ActiveSheet;
            worksheet.LayoutManager.GetActivePane(out var row, out var column);
            var viewEngine = (GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.SpreadsheetViewEngine)spread.ViewEngine;
            var rect = viewEngine.GetBound(spread, GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet._SpreadsheetAreas.BackgroundCells, -1, row, column);
            // Example: a cell area at X 0 with width 1000 gives 0 + 500 − 247 = 253, since 495 / 2
            // is integer division. Math.Max keeps the chart from starting left of or above 0 when
            // the area is smaller than the chart.
            double defaultChartX = Math.Max(0.0, rect.X + rect.Width / 2.0 - DefaultChartWidth / 2),
                   defaultChartY = Math.Max(0.0, rect.Y + rect.Height / 2.0 - DefaultChartHeight / 2);
            var type = parameter.Item2;
            // Combo presets go through AddCombo, with the index read as the combination kind.
            // Other types pass the index and the type to AddChart. Both rectangles are given as
            // two corner points, with the far corner at start plus size.
            if (type == ChartType.xlAdvanceCombo)
            {
                var command = GrapeCity.Spreadsheet.Charts.ChartCommand.AddCombo((GrapeCity.Spreadsheet.Charts.ChartCommand.ComboChartType)parameter.Item1, new GrapeCity.Drawing.Rectangle(defaultChartX, defaultChartY, defaultChartX + DefaultChartWidth, defaultChartY + DefaultChartHeight));
                Spread.Workbook.WorkbookSet.CommandManager.Execute(command, Spread.Workbook, true);
            }
            else
            {
                var command = GrapeCity.Spreadsheet.Charts.ChartCommand.AddChart(parameter.Item1, parameter.Item2, new GrapeCity.Drawing.Rectangle(defaultChartX, defaultChartY, defaultChartX + DefaultChartWidth, defaultChartY + DefaultChartHeight));
                Spread.Workbook.WorkbookSet.CommandManager.Execute(command, Spread.Workbook, true);
            }
        }
        #endregion
    }
}
