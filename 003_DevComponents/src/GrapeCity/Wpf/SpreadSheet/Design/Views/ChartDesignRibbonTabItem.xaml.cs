/*
 * Builds the chart design ribbon tab. It sets the tab's localized captions, fills the Quick Layout
 * and Change Colors galleries for the active chart, and turns the user's picks into chart
 * commands. Every action reaches the workbook through the Spread property, which looks up the
 * hosting MainWindow, and chart edits run as ChartCommand objects through the workbook set's
 * CommandManager. Quick Layout entries are rebuilt from the active chart's type each time the
 * drop-down opens, and each entry carries its 1-based layout number, which a click sends to
 * ChartCommand.ApplyLayout. The color gallery is built once per theme, with two disabled headers
 * around the colorful and monochromatic palettes, and a gallery position is later mapped back to a
 * color style number. The constructor loads the localized text fragments through SetDefaultValue,
 * and every layout tooltip is composed from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Fluent;
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Spreadsheet.UI;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Controls;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

#nullable enable

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// ChartDesignRibbonTabItem.xaml の相互作用ロジック
    /// </summary>
    [DesignTimeVisible(false)]
    partial class ChartDesignRibbonTabItem : RibbonTabItem
    {
        /// <summary>
        /// Number of colorful palettes placed after the first header. With that header at gallery
        /// position 0, they take positions 1 to 4. ChangeColors relies on this when it subtracts 1
        /// for positions up to 4, so changing the count shifts that mapping.
        /// </summary>
        private const int ColorfulPaletteCount = 4;
        /// <summary>
        /// Number of monochromatic palettes placed after the second header, which sits at position
        /// 5. They take positions 6 to 18, where ChangeColors subtracts 2; the whole gallery then
        /// holds 19 items.
        /// </summary>
        private const int MonochromaticPaletteCount = 13;
        /// <summary>
        /// Width and height (see the next constant) of the two disabled header items that caption
        /// the palette groups in the color gallery, in WPF device-independent units.
        /// </summary>
        private const int PaletteHeaderWidth = 185;
        private const int PaletteHeaderHeight = 25;

        public ChartDesignRibbonTabItem()
        {
            // InitializeComponent must run first. It creates the named elements that
            // SetDefaultValue writes captions into, such as grpChartLayouts and btnQuickLayout.
            // SetDefaultValue also fills the Layout_ strings that every Quick Layout builder
            // reads, so no gallery is built before both calls finish.
            this.InitializeComponent();
            SetDefaultValue();
        }

        /// <summary>
        /// Opens the data source dialog for the spreadsheet with Show, so it is modeless and this
        /// handler returns at once. If BuiltInDialogs returns null, the null-conditional call shows
        /// nothing.
        /// </summary>
        private void btnSelectData_Click(object a, RoutedEventArgs b)
        {
            BuiltInDialogs.ChartSelectDataSource(this.Spread)?.Show();
        }

        /// <summary>
        /// Opens the chart type dialog with ShowDialog, so it is modal and the handler returns only
        /// after the dialog closes. A null result from the factory is skipped by the
        /// null-conditional call.
        /// </summary>
        private void ChangeChartType_Click(object a, RoutedEventArgs b)
        {
            BuiltInDialogs.ChangeChartType(this.Spread, neededRepoly: false)?.ShowDialog();
        }

        private void SwitchRowColumn_Click(object a, RoutedEventArgs b)
        {
            var workbook = this.Spread.Workbook;
            // Builds a switch command for the workbook's active chart and runs it through the
            // workbook set's CommandManager instead of editing the chart directly. The layout and
            // color handlers below use the same route.
            var cmd = ChartCommand.SwitchRowColumn(this.Spread.Workbook.ActiveChart);
            workbook.WorkbookSet.CommandManager.Execute(cmd);
        }

        /// <summary>
        /// Resolves the spreadsheet control on every access by walking up to the window that hosts
        /// this tab. Because of the cast and the two null-forgiving operators, it works only once
        /// the tab sits inside a MainWindow whose MainSpread is set; otherwise the access throws a
        /// NullReferenceException.
        /// </summary>
        private BelnoRex Spread => (Window.GetWindow(this) as MainWindow)!.MainSpread!;

        #region テーマリソース

        // チャート配置
        private string TooltipTitleTemplate = null!;
        /// <summary>
        /// Localized text fragments for Quick Layout tooltips, all filled by SetDefaultValue. The
        /// null! initializers only silence nullable warnings, so these fields hold null until that
        /// method has run. Several of them, such as ChartLegend and DataLabels, are format strings
        /// whose {0} slot the builders fill with a position fragment.
        /// </summary>
        private string Layout_FirstRow = null!;
        private string Layout_ChartTitle = null!;
        private string Layout_ChartLegend = null!;
        private string Layout_HorizontalAxis = null!;
        private string Layout_HorizontalAxisTitle = null!;
        private string Layout_VerticalAxis = null!;
        private string Layout_VerticalAxisTitle = null!;
        /// <summary>
        /// The gridline fragments differ in which axes they name; the scatter list uses the
        /// per-axis ones, while column, line and area lists use the generic MajorGridlines and
        /// MinorGridlines.
        /// </summary>
        private string Layout_VerticalAxisMajorGridlines = null!;
        private string Layout_MajorGridlines = null!;
        private string Layout_MinorGridlines = null!;
        private string Layout_DataLabelsOnLastSeries = null!;
        private string Layout_DataLabelsOnLastCategory = null!;
        /// <summary>
        /// Position fragments passed as the {0} argument of the legend format string; some lists
        /// also pass Layout_ChartLegend_Right into data label formats.
        /// </summary>
        private string Layout_ChartLegend_Top = null!;
        private string Layout_ChartLegend_Left = null!;
        private string Layout_ChartLegend_Right = null!;
        private string Layout_ChartLegend_Bottom = null!;
        /// <summary>
        /// Layout_DataLabels serves two ways. It is a format string in most lists, and in the Area,
        /// Radar and Treemap lists it is cut at its first '(' to give a bare label. The resource
        /// must therefore contain '(' or Substring throws ArgumentOutOfRangeException.
        /// </summary>
        private string Layout_DataLabels = null!;
        /// <summary>
        /// Placement fragments formatted into Layout_DataLabels, Layout_DataLabelsOnLastSeries and
        /// Layout_DataLabelsOnLastCategory, for example Center for stacked shapes and OutsideEnd
        /// for clustered ones.
        /// </summary>
        private string Layout_DataLabels_Center = null!;
        private string Layout_DataLabels_Right = null!;
        private string Layout_DataLabels_OutsideEnd = null!;
        private string Layout_DataLabels_InsideEnd = null!;
        private string Layout_DataLabels_InsideBase = null!;
        private string Layout_DataTable = null!;
        private string Layout_SeriesLines = null!;
        private string Layout_DropLines = null!;
        private string Layout_HighLowLines = null!;
        private string Layout_Line11 = null!;
        /// <summary>
        /// Placement fragment formatted into the label strings of the pie, pie-of-pie, bar-of-pie
        /// and doughnut lists.
        /// </summary>
        private string Layout_BestFit = null!;
        private string Layout_CategoryDataLabel = null!;
        private string Layout_PercentageDataLabel = null!;
        private string Layout_CategoryDataLabels = null!;
        private string Layout_CategoryLabels = null!;
        private string Layout_ValueAndPercentageDataLabel = null!;
        private string Layout_CategoryAndPercentageDataLabel = null!;
        /// <summary>
        /// Layout_CategoryAndValueDataLabel is also cut at its first '(' in the Sunburst list, so
        /// this resource needs a '(' as well.
        /// </summary>
        private string Layout_CategoryAndValueDataLabel = null!;
        /// <summary>
        /// Size fragments used only in entries 7 and 8 of the pie-of-pie and bar-of-pie lists,
        /// after a category-and-percentage label.
        /// </summary>
        private string Layout_LagerSizedPie = null!;
        private string Layout_EqualSizedPie = null!;
        private string Layout_LargeSizedBar = null!;
        private string Layout_EqualSizedBar = null!;
        private string Layout_XandYDataLabels = null!;
        private string Layout_SeriesTrendline = null!;
        private string Layout_HorizontalAxisMajorAndMinorGridlines = null!;
        private string Layout_VerticalAxisMajorAndMinorGridlines = null!;
        private string Layout_HorizontalAxisMajorGridlines = null!;
        private string Layout_XDataLabels = null!;
        private string Layout_SeriesTrendlineWithEquation = null!;
        private string Layout_MajorAndMinorGridlines = null!;
        private string Layout_RadarAxis = null!;
        private string Layout_BranchDataLabels = null!;
        private string Layout_BranchDataLabels_Overlapping = null!;
        private string Layout_BranchDataLabels_Banner = null!;
        private string Layout_ConnectorLines = null!;

        /// <summary>
        /// Theme the color gallery was last built for, or null before the first build.
        /// btnChangeColors_DropDownOpened rebuilds the gallery when the workbook's Theme compares
        /// unequal to it, because palette tooltips name colors resolved against that theme.
        /// </summary>
        private GrapeCity.Core.Theme? themeColorsCache;

        /// <summary>
        /// Base pack URI of the Quick Layout thumbnails. CreateThumbnail appends a series folder
        /// and a file name, so the fourth line layout resolves to ...\QuickLayout\Line\Line4.ico.
        /// </summary>
        private const string TooltipTextTemplate = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\QuickLayout";

        /// <summary>
        /// Fills every group header, button caption, ScreenTip and Quick Layout fragment from
        /// ResourceHelper. Each ToolTip is cast with as, so a button whose XAML tooltip is not a
        /// ScreenTip keeps its caption but gets no tooltip text.
        /// </summary>
        private void SetDefaultValue()
        {
            this.grpChartLayouts.Header = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts");

            this.btnAddChartElement.Header = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_AddChartElement");
            var tooltip = this.btnAddChartElement.ToolTip as ScreenTip;
            if (tooltip != null)
            {
                tooltip.Text = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_AddChartElement");
            }

            this.btnQuickLayout.Header = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout");
            tooltip = this.btnQuickLayout.ToolTip as ScreenTip;
            if (tooltip != null)
            {
                // The title reuses the header assigned just above; the cast to string holds
                // because that Header was set from a string.
                tooltip.Title = (string)this.btnQuickLayout.Header;
                tooltip.Text = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Tooltip.Text");
            }

            this.grpChartStyles.Header = ResourceHelper.GetString("Ribbon_ChartDesign_ChartStyles");

            this.btnChangeColors.Header = ResourceHelper.GetString("Ribbon_ChartDesign_ChartStyles_ChangeColors");
            tooltip = this.btnChangeColors.ToolTip as ScreenTip;
            if (tooltip != null)
            {
                tooltip.Title = ResourceHelper.GetString("Ribbon_ChartDesign_ChartStyles_ChangeColors.Tooltip.Title");
                tooltip.Text = ResourceHelper.GetString("Ribbon_ChartDesign_ChartStyles_ChangeColors.Tooltip.Text");
            }

            this.grpData.Header = ResourceHelper.GetString("Ribbon_ChartDesign_Data");

            this.btnSwitchRowColumn.Header = ResourceHelper.GetString("Ribbon_ChartDesign_Data_SwitchRowColumn");
            this.btnSelectData.Header = ResourceHelper.GetString("Ribbon_ChartDesign_Data_SelectData");
            // Both Data buttons get their headers first and then their tooltips. The Select Data
            // title copies its header, while the switch title is loaded again from the same key as
            // its header.
            tooltip = this.btnSwitchRowColumn.ToolTip as ScreenTip;
            if (tooltip != null)
            {
                tooltip.Title = ResourceHelper.GetString("Ribbon_ChartDesign_Data_SwitchRowColumn");
                tooltip.Text = ResourceHelper.GetString("Ribbon_ChartDesign_Data_SwitchRowColumn.Tooltip.Text");
            }
            tooltip = this.btnSelectData.ToolTip as ScreenTip;
            if (tooltip != null)
            {
                tooltip.Title = (string)this.btnSelectData.Header;
                tooltip.Text = ResourceHelper.GetString("Ribbon_ChartDesign_Data_SelectData.Tooltip.Text");
            }

            this.grpType.Header = ResourceHelper.GetString("Ribbon_ChartDesign_Type");

            this.btnChangeChartType.Header = ResourceHelper.GetString("Ribbon_ChartDesign_Type_ChangeChartType");
            tooltip = this.btnChangeChartType.ToolTip as ScreenTip;
            if (tooltip != null)
            {
                tooltip.Title = (string)this.btnChangeChartType.Header;
                tooltip.Text = ResourceHelper.GetString("Ribbon_ChartDesign_Type_ChangeChartType.Tooltip.Text");
            }

            // Format string for the titles of Quick Layout entries; CreateLayoutMenuItem fills its
            // {0} with the layout number.
            TooltipTitleTemplate = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.Tooltip.Title");
            // Text that opens every layout tooltip; the other fragments follow it, each on its own
            // line starting with "- ".
            Layout_FirstRow = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.FirstRow");
            Layout_ChartTitle = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.ChartTitle");
            Layout_ChartLegend = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.ChartLegend");
            Layout_HorizontalAxis = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.HorizontalAxis");
            Layout_HorizontalAxisTitle = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.HorizontalAxisTitle");
            Layout_VerticalAxis = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.VerticalAxis");
            Layout_VerticalAxisTitle = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.VerticalAxisTitle");
            Layout_VerticalAxisMajorGridlines = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.VerticalAxisMajorGridlines");
            Layout_MajorGridlines = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.MajorGridlines");
            Layout_MinorGridlines = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.MinorGridlines");
            Layout_DataLabelsOnLastSeries = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.DataLabelsOnLastSeries");
            Layout_DataLabelsOnLastCategory = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.DataLabelsOnLastCategory");
            Layout_ChartLegend_Top = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.ChartLegend.Top");
            Layout_ChartLegend_Left = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.ChartLegend.Left");
            Layout_ChartLegend_Right = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.ChartLegend.Right");
            Layout_ChartLegend_Bottom = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.ChartLegend.Bottom");
            Layout_DataLabels = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.DataLabels");
            Layout_DataLabels_Center = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.DataLabels.Center");
            Layout_DataLabels_Right = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.DataLabels.Right");
            Layout_DataLabels_OutsideEnd = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.DataLabels.OutsideEnd");
            Layout_DataLabels_InsideEnd = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.DataLabels.InsideEnd");
            Layout_DataLabels_InsideBase = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.DataLabels.InsideBase");
            Layout_DataTable = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.DataTable");
            Layout_SeriesLines = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.SeriesLines");
            Layout_DropLines = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.DropLines");
            Layout_HighLowLines = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.HighLowLines");
            // A whole fragment used by itself as the only line after the first row in line layout
            // 11.
            Layout_Line11 = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.Line11");
            Layout_BestFit = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.BestFit");
            Layout_CategoryDataLabel = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.CategoryDataLabel");
            Layout_PercentageDataLabel = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.PercentageDataLabel");
            Layout_CategoryDataLabels = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.CategoryDataLabels");
            Layout_CategoryLabels = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.CategoryLabels");
            Layout_ValueAndPercentageDataLabel = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.ValueAndPercentageDataLabel");
            Layout_CategoryAndPercentageDataLabel = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.CategoryAndPercentageDataLabel");
            Layout_CategoryAndValueDataLabel = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.CategoryAndValueDataLabel");
            Layout_LagerSizedPie = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.LagerSizedPie");
            Layout_EqualSizedPie = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.EqualSizedPie");
            Layout_LargeSizedBar = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.LargeSizedBar");
            Layout_EqualSizedBar = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.EqualSizedBar");
            Layout_XandYDataLabels = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.XandYDataLabels");
            Layout_SeriesTrendline = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.SeriesTrendline");
            Layout_HorizontalAxisMajorAndMinorGridlines = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.HorizontalAxisMajorAndMinorGridlines");
            Layout_VerticalAxisMajorAndMinorGridlines = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.VerticalAxisMajorAndMinorGridlines");
            Layout_HorizontalAxisMajorGridlines = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.HorizontalAxisMajorGridlines");
            Layout_XDataLabels = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.XDataLabels");
            Layout_SeriesTrendlineWithEquation = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.SeriesTrendlineWithEquation");
            Layout_MajorAndMinorGridlines = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.MajorAndMinorGridlines");
            Layout_RadarAxis = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.RadarAxis");
            // Branch label format string and its two placement fragments, used only by the Treemap
            // list.
            Layout_BranchDataLabels = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.BranchDataLabels");
            Layout_BranchDataLabels_Overlapping = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.BranchDataLabels.Overlapping");
            Layout_BranchDataLabels_Banner = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.BranchDataLabels.Banner");
            Layout_ConnectorLines = ResourceHelper.GetString("Ribbon_ChartDesign_ChartLayouts_QuickLayout.Layout.ConnectorLines");
        }

        #endregion テーマリソース

        #region チャートレイアウト

        /// <summary>
        /// Builds the Add Chart Element menu on its first opening, then updates it for the active
        /// chart each time it opens.
        /// </summary>
        private void btnAddChartElement_DropDownOpened(object sender, EventArgs e)
        {
            // An empty Items collection marks the first opening. After that the same items are
            // reused and only updated.
            if (this.btnAddChartElement.Items.Count == 0)
            {
                // メニューに項目を追加する
                var chartElementMenuItems = new ChartElementMenuItems(this.btnAddChartElement);
                // The helper is stored in Tag so later openings can reach it and update the
                // existing items without rebuilding them.
                this.btnAddChartElement.Tag = chartElementMenuItems;

                // Items move one at a time. Each item is removed from the helper's menuItems
                // before it is added to the button, so no item object is in two Items collections
                // at once. The loop ends when the helper's list is empty.
                while (chartElementMenuItems.menuItems.Items.Count > 0)
                {
                    object obj = chartElementMenuItems.menuItems.Items[0];
                    chartElementMenuItems.menuItems.Items.RemoveAt(0);
                    this.btnAddChartElement.Items.Add(obj);
                }
            }

            // With no active chart the menu keeps its previous state. Otherwise the helper updates
            // the items for this chart, and Items.Refresh makes the button regenerate their
            // display.
            IChart? chart = this.Spread.Workbook.ActiveChart;
            if (chart != null)
            {
                var chartElementMenuItems = (ChartElementMenuItems)this.btnAddChartElement.Tag!;
                chartElementMenuItems.UpdateChartMenuItems(chart);

                // メニュー項目をリフレッシュする
                this.btnAddChartElement.Items.Refresh();
            }
            // Runs a synchronous layout pass so the drop-down is measured with the items that were
            // just added or updated.
            this.btnAddChartElement.UpdateLayout();
        }

        /// <summary>
        /// Rebuilds the Quick Layout gallery on each opening, because the active chart or its type
        /// can change between openings. With no active chart nothing happens, and the gallery keeps
        /// the list it had.
        /// </summary>
        private void btnQuickLayout_DropDownOpened(object sender, EventArgs e)
        {
            IChart? chart = this.Spread.Workbook.ActiveChart;
            if (chart != null)
            {
                var type = chart.ChartType;
                // A combo chart has no list of its own, so the first series' type chooses the
                // list. A combo chart with no series keeps ChartType.Combo and reaches the default
                // clustered-column list.
                if (type == ChartType.Combo && chart.Series.Count > 0)
                {
                    type = chart.Series[0].ChartType;
                }

                // Assigning ItemsSource replaces the previous entries with a freshly built list.
                // Its order is the Add order inside the chosen builder.
                this.galQuickLayout.ItemsSource = this.CreateQuickLayoutMenu(type);

                // handledEventsToo is true, so the gallery still receives GalleryItem clicks after
                // an item has marked them handled.
                this.galQuickLayout.AddHandler(GalleryItem.ClickEvent, new RoutedEventHandler(this.galQuickLayout_Clicked), true);
            }
        }

        /// <summary>
        /// Applies the layout of the clicked entry. The sender is the gallery, and its SelectedItem
        /// is a GalleryItem made by CreateLayoutMenuItem whose CommandParameter is a boxed int; the
        /// (int) cast depends on that.
        /// </summary>
        private void galQuickLayout_Clicked(object a, RoutedEventArgs b)
        {
            var gallery = (Gallery)a;
            if (gallery.SelectedItem != null)
            {
                int num = (int)((GalleryItem)gallery.SelectedItem).CommandParameter;
                this.ApplyLayoutType(num);
            }
            // The selection is cleared after every click, whether or not a layout was applied, so
            // no entry stays marked as selected.
            gallery.SelectedIndex = -1;
        }

        /// <summary>
        /// Sends the layout number to ChartCommand.ApplyLayout, for example 3 for the third
        /// thumbnail of the chart type's list. The command runs through the CommandManager with the
        /// workbook and a true flag. Nothing is done when no chart is active.
        /// </summary>
        private void ApplyLayoutType(int layout)
        {
            var chart = this.Spread.Workbook.ActiveChart;
            if (chart != null)
            {
                var command = ChartCommand.ApplyLayout(chart, layout);
                this.Spread.Workbook.WorkbookSet.CommandManager.Execute(command, this.Spread.Workbook, true);
            }
        }

        /// <summary>
        /// Loads a 48 by 48 thumbnail from a pack URI built from TooltipTextTemplate, a series
        /// folder and a file name. For seriesId "Pie" and layoutId "Pie2", the path ends in
        /// \Pie\Pie2.ico. Any exception thrown while the Uri or BitmapImage is constructed is
        /// swallowed and null is returned, which leaves the entry without content.
        /// </summary>
        private Image? CreateThumbnail(string seriesId, string layoutId)
        {
            try
            {
                var image = new Image();
                image.Source = new BitmapImage(new Uri(string.Format("{0}\\{1}\\{2}.ico", TooltipTextTemplate, seriesId, layoutId), UriKind.RelativeOrAbsolute));
                image.Width = image.Height = 48;
                return image;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Creates one Quick Layout entry. Its ScreenTip title is TooltipTitleTemplate filled with
        /// the number, its CommandParameter is that same int, and its content is the thumbnail.
        /// Callers then set the tooltip Text through the returned item's ToolTip.
        /// </summary>
        private GalleryItem CreateLayoutMenuItem(string seriesId, int layoutId)
        {
            var item = new GalleryItem();

            var tooltip = new ScreenTip();
            item.ToolTip = tooltip;

            // The file name joins the series id and the number without a separator, so "Column"
            // and 11 give "Column11", and the folder is the bare series id.
            string layoutIdStr = $"{seriesId}{layoutId}";
            tooltip.Title = string.Format(TooltipTitleTemplate, layoutId);
            // Stored as a boxed int that galQuickLayout_Clicked unboxes with (int), so it must
            // stay an int.
            item.CommandParameter = layoutId;
            item.Content = CreateThumbnail(seriesId, layoutIdStr);
            item.Margin = new Thickness(3);

            return item;
        }

        /// <summary>
        /// Builds the list for clustered columns (isColumn true, 11 entries, thumbnails under
        /// Column) or clustered bars (false, 10 entries, under Bar). Entries 1 to 7 have the same
        /// numbers in both. The column-only entry takes number 8, so the last three entries are
        /// numbered 9 to 11 for columns and 8 to 10 for bars.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Bar(bool isColumn = true)
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // The same word names both the thumbnail folder and the file prefix, for example
            // Bar\Bar4.ico for entry 4 in bar orientation.
            string layoutId = isColumn ? "Column" : "Bar";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Join puts "\n- " only between elements, so the first fragment has no dash and each
            // later fragment starts a new line with "- ". Three fragments A, B and C become "A\n-
            // B\n- C".
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            // Entries appear in the gallery in Add order, which is also their number order.
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 2 puts the legend on top with outside-end labels and lists the horizontal axis
            // for columns or the vertical axis for bars.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_DataLabels, Layout_DataLabels_OutsideEnd),
                isColumn ? Layout_HorizontalAxis : Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 4 has no chart title and combines a bottom legend with outside-end labels.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                string.Format(Layout_DataLabels, Layout_DataLabels_OutsideEnd),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // In entry 5 the fourth fragment depends on orientation: the vertical axis title for
            // columns, the horizontal axis for bars.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_DataTable,
                isColumn ? Layout_VerticalAxisTitle : Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 6 lists the vertical axis title for columns or the horizontal axis title for
            // bars, and puts labels on the last category at the outside end.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                isColumn ? Layout_VerticalAxisTitle : Layout_HorizontalAxisTitle,
                string.Format(Layout_DataLabelsOnLastCategory, Layout_DataLabels_OutsideEnd),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 7 is the only one here that lists minor gridlines, together with both axis
            // titles.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
                Layout_MinorGridlines,
            ]);
            list.Add(item);

            // Only the column list has this entry, and index moves from 7 to 8 here. For bars the
            // block is skipped and the next entry becomes number 8, so bar numbers stay continuous
            // with no gap.
            if (isColumn)
            {
                index++;

                item = CreateLayoutMenuItem(layoutId, index);
                tooltip = (ScreenTip)item.ToolTip;
                tooltip.Text = string.Join("\n- ", [
                    Layout_FirstRow,
                    Layout_ChartTitle,
                    Layout_HorizontalAxisTitle,
                    Layout_VerticalAxisTitle,
                    Layout_HorizontalAxis,
                    Layout_VerticalAxis,
                ]);
                list.Add(item);
            }

            // From here the numbers depend on the branch above: column entries continue at 9, bar
            // entries at 8.
            index++;

            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            // This entry puts labels on the last series at the inside end: number 10 for columns,
            // 9 for bars.
            index++;

            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                string.Format(Layout_DataLabelsOnLastSeries, Layout_DataLabels_InsideEnd),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            // Last entry: number 11 for columns and 10 for bars, with a right legend and no chart
            // title.
            index++;

            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds the ten-entry list for stacked and 100% stacked columns or bars, with thumbnails
        /// under ColumnStacked or BarStacked. Unlike the clustered list, every number from 1 to 10
        /// is fixed, so both orientations have the same count. Where the clustered list uses
        /// outside-end labels, this one centres them.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_BarStacked(bool isColumn = true)
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            string layoutId = isColumn ? "ColumnStacked" : "BarStacked";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 2 centres its data labels and, as in the clustered list, names the horizontal
            // axis for columns or the vertical axis for bars.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_DataLabels, Layout_DataLabels_Center),
                isColumn ? Layout_HorizontalAxis : Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                string.Format(Layout_DataLabels, Layout_DataLabels_Center),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // In entry 5 the fourth fragment depends on orientation, as in the clustered list.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_DataTable,
                isColumn ? Layout_VerticalAxisTitle : Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                string.Format(Layout_DataLabelsOnLastCategory, Layout_DataLabels_Center),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
                Layout_MinorGridlines,
            ]);
            list.Add(item);

            index = 8;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 8 is the only one in this list that adds series lines.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_SeriesLines,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 9;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 9 keeps the inside-end placement for labels on the last series, as in the
            // clustered list.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                string.Format(Layout_DataLabelsOnLastSeries, Layout_DataLabels_InsideEnd),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 10;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds the eight-entry list for 3-D stacked columns or bars, which CreateQuickLayoutMenu
        /// also uses for stacked cone, cylinder and pyramid shapes. Numbers 1 to 7 are fixed and
        /// the final entry becomes 8 through index++, in both orientations. Thumbnails come from
        /// Column3DStacked or Bar3DStacked.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Column3DStacked(bool isColumn = true)
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            string layoutId = isColumn ? "Column3DStacked" : "Bar3DStacked";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entries 2, 4 and 6 centre their labels, as the 2-D stacked list does.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_DataLabels, Layout_DataLabels_Center),
                isColumn ? Layout_HorizontalAxis : Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                string.Format(Layout_DataLabels, Layout_DataLabels_Center),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_DataTable,
                isColumn ? Layout_VerticalAxisTitle : Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                string.Format(Layout_DataLabelsOnLastCategory, Layout_DataLabels_Center),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
                Layout_MinorGridlines,
            ]);
            list.Add(item);

            // index goes from 7 to 8 for the final entry, which has a right legend and no chart
            // title.
            index++;

            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Follows the pattern of CreateQuickLayout_Bar for 3-D clustered shapes. Columns get 11
        /// entries and bars 10, because the column-only entry at 8 pushes the last three entries to
        /// 9 to 11. Thumbnails come from Column3D or Bar3D.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Bar3D(bool isColumn = true)
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            string layoutId = isColumn ? "Column3D" : "Bar3D";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_DataLabels, Layout_DataLabels_OutsideEnd),
                isColumn ? Layout_HorizontalAxis : Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                string.Format(Layout_DataLabels, Layout_DataLabels_OutsideEnd),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_DataTable,
                isColumn ? Layout_VerticalAxisTitle : Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 6 switches its axis title by orientation and labels the last category at the
            // outside end.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                isColumn ? Layout_VerticalAxisTitle : Layout_HorizontalAxisTitle,
                string.Format(Layout_DataLabelsOnLastCategory, Layout_DataLabels_OutsideEnd),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
                Layout_MinorGridlines,
            ]);
            list.Add(item);

            // Column-only entry 8. For bars it is skipped, and the remaining numbers start at 8.
            if (isColumn)
            {
                index++;

                item = CreateLayoutMenuItem(layoutId, index);
                tooltip = (ScreenTip)item.ToolTip;
                tooltip.Text = string.Join("\n- ", [
                    Layout_FirstRow,
                    Layout_ChartTitle,
                    Layout_HorizontalAxisTitle,
                    Layout_VerticalAxisTitle,
                    Layout_HorizontalAxis,
                    Layout_VerticalAxis,
                ]);
                list.Add(item);
            }

            // The next two entries are 9 and 10 for columns and 8 and 9 for bars.
            index++;

            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            // Last entry: 11 for columns, 10 for bars.
            index++;

            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds the twelve fixed entries used for every line type, including 3-D, stacked and
        /// marker variants. Thumbnails come from the Line folder.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Line()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            string layoutId = "Line";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 1 lists only the vertical axis title, where the column list lists no axis
            // title at that number.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_DataLabels, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
            ]);
            item.Margin = new Thickness(3);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 4 lists only a bottom legend and both axes after the first row.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 5 adds a data table and lists the vertical axis but no horizontal axis.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_DataTable,
                Layout_VerticalAxisTitle,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_VerticalAxisTitle,
                string.Format(Layout_DataLabelsOnLastCategory, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 7 is the only line layout with drop lines.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
                Layout_DropLines,
            ]);
            list.Add(item);

            index = 8;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 8 pairs a bottom legend with centred data labels.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                string.Format(Layout_DataLabels, Layout_DataLabels_Center),
                Layout_HorizontalAxis,
            ]);
            list.Add(item);

            index = 9;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                string.Format(Layout_DataLabels, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 10;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 10 is the only line layout with high-low lines.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
                Layout_HighLowLines,
            ]);
            list.Add(item);

            index = 11;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 11's tooltip has a single fragment, Layout_Line11, after the first row.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_Line11,
            ]);
            list.Add(item);

            index = 12;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds the seven entries shared by pie, exploded pie and their 3-D forms, with
        /// thumbnails from the Pie folder. The label fragments are format strings filled with
        /// Layout_BestFit, and no entry lists axes or gridlines.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Pie()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Pie
            string layoutId = "Pie";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ValueAndPercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_PercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entries 3 and 7 list only a legend position, bottom and right.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_CategoryAndValueDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_CategoryDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                string.Format(Layout_PercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds nine entries for pie-of-pie charts. The first six tooltips match the plain pie
        /// list. Entries 7 and 8 add category-and-percentage labels with the larger or the
        /// equal-sized second pie, and entry 9 holds only a right legend. Thumbnails come from the
        /// PieOfPie folder.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_PieOfPie()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // PieOfPie
            string layoutId = "PieOfPie";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ValueAndPercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_PercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_CategoryAndValueDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_CategoryDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                string.Format(Layout_PercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entries 7 and 8 differ only in the size fragment, Layout_LagerSizedPie or
            // Layout_EqualSizedPie.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_CategoryAndPercentageDataLabel, Layout_BestFit),
                Layout_LagerSizedPie,
            ]);
            list.Add(item);

            index = 8;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_CategoryAndPercentageDataLabel, Layout_BestFit),
                Layout_EqualSizedPie,
            ]);
            list.Add(item);

            index = 9;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds nine entries in the same shape as the pie-of-pie list. Entries 7 and 8 use
        /// Layout_LargeSizedBar and Layout_EqualSizedBar, and the thumbnails come from BarOfPie.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_BarOfPie()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // BarOfPie
            string layoutId = "BarOfPie";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ValueAndPercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_PercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_CategoryAndValueDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_CategoryDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                string.Format(Layout_PercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entries 7 and 8 differ only in the bar size fragment.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_CategoryAndPercentageDataLabel, Layout_BestFit),
                Layout_LargeSizedBar,
            ]);
            list.Add(item);

            index = 8;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_CategoryAndPercentageDataLabel, Layout_BestFit),
                Layout_EqualSizedBar,
            ]);
            list.Add(item);

            index = 9;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds seven entries for doughnut and exploded doughnut charts. Their tooltips match the
        /// pie list number for number; only the thumbnails differ, since they come from the
        /// Doughnut folder.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Doughnut()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Doughnut
            string layoutId = "Doughnut";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ValueAndPercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_PercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_CategoryAndValueDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_CategoryDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                string.Format(Layout_PercentageDataLabel, Layout_BestFit),
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds eight entries for the area types routed here, with thumbnails from the Area
        /// folder.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Area()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Area
            string layoutId = "Area";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 4 uses the data label text only up to its first '(' instead of filling a
            // format. If that resource had no '(', IndexOf would return -1 and Substring would
            // throw ArgumentOutOfRangeException, stopping the whole list from being built.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom), Layout_DataLabels.Substring(0, Layout_DataLabels.IndexOf('(')),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 5 adds a data table and lists the vertical axis without the horizontal one.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_DataTable,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
                Layout_MinorGridlines,
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 7 adds drop lines to a titled chart with a right legend.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
                Layout_DropLines,
            ]);
            list.Add(item);

            index = 8;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds eleven entries shared by the bubble and XY scatter types, with thumbnails from
        /// the Scatter folder. Gridline fragments here name the axis, such as vertical major or
        /// major and minor on each axis, rather than the generic major gridlines of the column
        /// lists.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Scatter()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Scatter
            string layoutId = "Scatter";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_VerticalAxisMajorGridlines,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entries 2 and 5 label both X and Y values at the right.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_XandYDataLabels, Layout_DataLabels_Right),
                Layout_HorizontalAxis,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 3 adds a series trendline and major and minor gridlines on both axes.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_SeriesTrendline,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_HorizontalAxisMajorAndMinorGridlines,
                Layout_VerticalAxisMajorAndMinorGridlines,
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                string.Format(Layout_XandYDataLabels, Layout_DataLabels_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_VerticalAxisMajorGridlines,
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 6 labels only X values, placed at the right.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                string.Format(Layout_XDataLabels, Layout_DataLabels_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_VerticalAxisMajorGridlines,
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                string.Format(Layout_XandYDataLabels, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_HorizontalAxisMajorGridlines,
                Layout_VerticalAxisMajorGridlines,
            ]);
            list.Add(item);

            index = 8;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_HorizontalAxisMajorGridlines,
                Layout_VerticalAxisMajorGridlines,
            ]);
            list.Add(item);

            index = 9;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 9 adds a trendline with its equation and minor gridlines on the vertical axis
            // only.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_SeriesTrendlineWithEquation,
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_VerticalAxisMajorAndMinorGridlines,
            ]);
            list.Add(item);

            index = 10;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_HorizontalAxisMajorAndMinorGridlines,
                Layout_VerticalAxisMajorAndMinorGridlines,
            ]);
            list.Add(item);

            index = 11;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_VerticalAxisMajorGridlines,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds seven entries for the four stock types, with thumbnails from the Stock folder.
        /// Entries 1 and 3 have identical tooltip text but different numbers and thumbnails, so
        /// ApplyLayout receives 1 or 3 depending on which one is clicked.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Stock()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Stock
            string layoutId = "Stock";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_DataLabels, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 4 adds a data table and, as in the area list, lists the vertical axis only.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_DataTable,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            // Entry 5 has no title but both axis titles, with major and minor gridlines.
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorAndMinorGridlines,
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                string.Format(Layout_DataLabelsOnLastSeries, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds four entries for radar, filled radar and radar with markers. Every entry lists
        /// Layout_CategoryLabels and Layout_RadarAxis. Entries 2 and 3 use the data label text cut
        /// at '(' and differ only in major versus major-and-minor gridlines.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Radar()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Radar
            string layoutId = "Radar";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_CategoryLabels,
                Layout_RadarAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                Layout_DataLabels.Substring(0, Layout_DataLabels.IndexOf('(')),
                Layout_CategoryLabels,
                Layout_RadarAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                Layout_DataLabels.Substring(0, Layout_DataLabels.IndexOf('(')),
                Layout_CategoryLabels,
                Layout_RadarAxis,
                Layout_MajorAndMinorGridlines,
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_CategoryLabels,
                Layout_RadarAxis,
                Layout_MajorAndMinorGridlines,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds seven treemap entries. Branch labels are overlapping in entries 1, 4 and 5 and
        /// banner in entries 2 and 6, each followed by the data label text cut at its first '('.
        /// Entries 3 and 7 hold only a legend position, bottom and right.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Treemap()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Treemap
            string layoutId = "Treemap";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_BranchDataLabels, Layout_BranchDataLabels_Overlapping),
                Layout_DataLabels.Substring(0, Layout_DataLabels.IndexOf('(')),
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_BranchDataLabels, Layout_BranchDataLabels_Banner),
                Layout_DataLabels.Substring(0, Layout_DataLabels.IndexOf('(')),
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_BranchDataLabels, Layout_BranchDataLabels_Overlapping),
                Layout_DataLabels.Substring(0, Layout_DataLabels.IndexOf('(')),
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_BranchDataLabels, Layout_BranchDataLabels_Overlapping),
                Layout_DataLabels.Substring(0, Layout_DataLabels.IndexOf('(')),
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                string.Format(Layout_BranchDataLabels, Layout_BranchDataLabels_Banner),
                Layout_DataLabels.Substring(0, Layout_DataLabels.IndexOf('(')),
            ]);
            list.Add(item);

            index = 7;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds six sunburst entries. Entries 2, 3 and 5 cut Layout_CategoryAndValueDataLabel at
        /// its first '(' instead of formatting it, so that resource needs a '('. Entries 1 and 6
        /// use Layout_CategoryDataLabels as it stands, and entry 4 holds only a bottom legend.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Sunburst()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Sunburst
            string layoutId = "Sunburst";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_CategoryDataLabels,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_CategoryAndValueDataLabel.Substring(0, Layout_CategoryAndValueDataLabel.IndexOf('(')),
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                Layout_CategoryAndValueDataLabel.Substring(0, Layout_CategoryAndValueDataLabel.IndexOf('(')),
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_CategoryAndValueDataLabel.Substring(0, Layout_CategoryAndValueDataLabel.IndexOf('(')),
            ]);
            list.Add(item);

            index = 6;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_CategoryDataLabels,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds three histogram entries: no labels in entry 1, outside-end labels in entry 2, and
        /// inside-end labels with both axes in entry 3.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Histogram()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Histogram
            string layoutId = "Histogram";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_DataLabels, Layout_DataLabels_OutsideEnd),
                Layout_HorizontalAxis,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_DataLabels, Layout_DataLabels_InsideEnd),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds three Pareto entries. Entry 2 puts labels at the inside base and is the only one
        /// with a horizontal axis title.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Pareto()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Pareto
            string layoutId = "Pareto";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_DataLabels, Layout_DataLabels_InsideBase),
                Layout_HorizontalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_DataLabels, Layout_DataLabels_OutsideEnd),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds five box and whisker entries, with thumbnails from BoxWhisker. Entry 3 lists the
        /// horizontal axis without the vertical one.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_BoxWhisker()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // BoxWhisker
            string layoutId = "BoxWhisker";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_DataLabels, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_HorizontalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorAndMinorGridlines,
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Right),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds five waterfall entries, with thumbnails from Waterfall. Connector lines appear in
        /// entries 1, 2 and 4, and outside-end labels in entries 1, 3 and 5.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Waterfall()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Waterfall
            string layoutId = "Waterfall";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                string.Format(Layout_DataLabels, Layout_DataLabels_OutsideEnd),
                Layout_ConnectorLines,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                Layout_ConnectorLines,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
                Layout_MajorGridlines,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_DataLabels, Layout_DataLabels_OutsideEnd),
                Layout_HorizontalAxis,
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Bottom),
                Layout_ConnectorLines,
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 5;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                string.Format(Layout_ChartLegend, Layout_ChartLegend_Top),
                Layout_HorizontalAxisTitle,
                Layout_VerticalAxisTitle,
                string.Format(Layout_DataLabels, Layout_DataLabels_OutsideEnd),
                Layout_HorizontalAxis,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Builds four funnel entries. No funnel tooltip lists the horizontal axis; entries 1 and 3
        /// centre their labels.
        /// </summary>
        private List<GalleryItem> CreateQuickLayout_Funnel()
        {
            var list = new List<GalleryItem>();
            GalleryItem item;
            ScreenTip tooltip;

            // Funnel
            string layoutId = "Funnel";
            int index = 1;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_DataLabels, Layout_DataLabels_Center),
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 2;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_VerticalAxisTitle,
                Layout_VerticalAxis,
            ]);
            list.Add(item);

            index = 3;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                string.Format(Layout_DataLabels, Layout_DataLabels_Center),
            ]);
            list.Add(item);

            index = 4;
            item = CreateLayoutMenuItem(layoutId, index);
            tooltip = (ScreenTip)item.ToolTip;
            tooltip.Text = string.Join("\n- ", [
                Layout_FirstRow,
                Layout_ChartTitle,
                Layout_VerticalAxisTitle,
            ]);
            list.Add(item);

            return list;
        }

        /// <summary>
        /// Maps a chart type to its list of Quick Layout entries. Several types share one builder,
        /// and the bool argument picks the orientation of the column and bar builders. Each list's
        /// numbering is what ApplyLayout receives, so moving a type to another builder changes
        /// which layout numbers its clicks send.
        /// </summary>
        private List<GalleryItem> CreateQuickLayoutMenu(ChartType chartType)
        {
            switch (chartType)
            {
                // ColumnClustered
                case ChartType.ColumnClustered:
                    // Clustered columns get 11 entries, numbered 1 to 11.
                    return CreateQuickLayout_Bar(true);

                // ColumnStacked, ColumnStacked100
                case ChartType.ColumnStacked:
                case ChartType.ColumnStacked100:
                    return CreateQuickLayout_BarStacked(true);

                // Column3D
                case ChartType.Column3D:
                case ChartType.Column3DClustered:
                // Plain 3-D columns and the cone, cylinder and pyramid column shapes, clustered or
                // not, share the 3-D column list.
                case ChartType.ConeCol:
                case ChartType.ConeColClustered:
                case ChartType.CylinderCol:
                case ChartType.CylinderColClustered:
                case ChartType.PyramidCol:
                case ChartType.PyramidColClustered:
                    return CreateQuickLayout_Bar3D(true);

                // Column3DStacked, Column3DStacked100
                case ChartType.Column3DStacked:
                case ChartType.Column3DStacked100:
                // Stacked and 100% stacked cone, cylinder and pyramid columns share the 3-D
                // stacked list in column orientation.
                case ChartType.ConeColStacked:
                case ChartType.ConeColStacked100:
                case ChartType.CylinderColStacked:
                case ChartType.CylinderColStacked100:
                case ChartType.PyramidColStacked:
                case ChartType.PyramidColStacked100:
                    return CreateQuickLayout_Column3DStacked(true);

                // BarClustered
                case ChartType.BarClustered:
                    // Clustered bars get 10 entries, numbered 1 to 10, because the column-only
                    // entry is skipped.
                    return CreateQuickLayout_Bar(false);

                // BarStacked, BarStacked100
                case ChartType.BarStacked:
                case ChartType.BarStacked100:
                    return CreateQuickLayout_BarStacked(false);

                // Bar3D
                case ChartType.Bar3DClustered:
                // 3-D clustered bar shapes use the 3-D list in bar orientation, so 10 entries.
                case ChartType.ConeBarClustered:
                case ChartType.CylinderBarClustered:
                case ChartType.PyramidBarClustered:
                    return CreateQuickLayout_Bar3D(false);

                // Bar3DStacked, Bar3DStacked100
                case ChartType.Bar3DStacked:
                case ChartType.Bar3DStacked100:
                // The 3-D stacked bar shapes reuse the 3-D stacked builder with isColumn false,
                // giving 8 entries with Bar3DStacked thumbnails.
                case ChartType.ConeBarStacked:
                case ChartType.ConeBarStacked100:
                case ChartType.CylinderBarStacked:
                case ChartType.CylinderBarStacked100:
                case ChartType.PyramidBarStacked:
                case ChartType.PyramidBarStacked100:
                    return CreateQuickLayout_Column3DStacked(false);

                // Line
                case ChartType.Line3D:
                // Every line variant, including 3-D, stacked and marker forms, shares the single
                // line list.
                case ChartType.Line:
                case ChartType.LineMarkers:
                case ChartType.LineMarkersStacked:
                case ChartType.LineMarkersStacked100:
                case ChartType.LineStacked:
                case ChartType.LineStacked100:
                    return CreateQuickLayout_Line();

                // Pie
                case ChartType.Pie3D:
                case ChartType.Pie3DExploded:
                case ChartType.Pie:
                case ChartType.PieExploded:
                    return CreateQuickLayout_Pie();

                // PieOfPie
                case ChartType.PieOfPie:
                    return CreateQuickLayout_PieOfPie();

                // BarOfPie
                case ChartType.BarOfPie:
                    return CreateQuickLayout_BarOfPie();

                // Doughnut, DoughnutExploded
                case ChartType.Doughnut:
                case ChartType.DoughnutExploded:
                    return CreateQuickLayout_Doughnut();

                // Area
                case ChartType.Area3D:
                case ChartType.Area3DStacked100:
                case ChartType.Area:
                case ChartType.AreaStacked:
                case ChartType.AreaStacked100:
                    return CreateQuickLayout_Area();

                // Bubble, XYScatter
                case ChartType.Bubble:
                // Bubble types reuse the scatter list and its thumbnails.
                case ChartType.Bubble3DEffect:
                case ChartType.XYScatter:
                case ChartType.XYScatterLines:
                case ChartType.XYScatterLinesNoMarkers:
                case ChartType.XYScatterSmooth:
                case ChartType.XYScatterSmoothNoMarkers:
                    return CreateQuickLayout_Scatter();

                // The four stock variants share one seven-entry list.
                case ChartType.StockHLC:
                case ChartType.StockOHLC:
                case ChartType.StockVHLC:
                case ChartType.StockVOHLC:
                    return CreateQuickLayout_Stock();

                case ChartType.Radar:
                case ChartType.RadarFilled:
                case ChartType.RadarMarkers:
                    return CreateQuickLayout_Radar();

                case ChartType.Treemap:
                    return CreateQuickLayout_Treemap();

                case ChartType.Sunburst:
                    return CreateQuickLayout_Sunburst();

                case ChartType.Histogram:
                    return CreateQuickLayout_Histogram();

                case ChartType.Pareto:
                    return CreateQuickLayout_Pareto();

                case ChartType.BoxWhisker:
                    return CreateQuickLayout_BoxWhisker();

                case ChartType.Waterfall:
                    return CreateQuickLayout_Waterfall();

                case ChartType.Funnel:
                    return CreateQuickLayout_Funnel();

                // Any type not listed above, including ChartType.Combo when the combo chart has no
                // series, gets the clustered-column list.
                default:
                    return this.CreateQuickLayout_Bar(true);
            }
        }

        #endregion チャートレイアウト

        #region テーマカラー

        /// <summary>
        /// Builds the color gallery when it is empty or the workbook's theme has changed, then
        /// selects the palette that matches the active chart. After a build the layout is: position
        /// 0 the colorful header, 1 to 4 the colorful palettes, 5 the monochromatic header, 6 to 18
        /// the monochromatic palettes. ChangeColors and the keyboard handler depend on these
        /// positions.
        /// </summary>
        private void btnChangeColors_DropDownOpened(object sender, EventArgs e)
        {
            // A rebuild happens when the gallery is still empty or when the workbook's Theme
            // compares unequal to the cached one, for example after the theme is replaced.
            if (this.galChangeColors.Items.Count == 0 || this.themeColorsCache != this.Spread.Workbook.Theme)
            {
                this.themeColorsCache = this.Spread.Workbook.Theme;

                // Old items are cleared first so palettes are not appended a second time after a
                // theme change.
                if (this.galChangeColors.Items.Count > 0)
                {
                    this.galChangeColors.Items.Clear();
                }

                // Headers are GalleryItems with IsEnabled false, shown as bold captions that
                // cannot be picked; they still take gallery positions 0 and 5.
                var header1 = new GalleryItem()
                {
                    Content = ResourceHelper.GetString("Ribbon_ChartDesign_ChartStyles_ChangeColors_Colorful"),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Height = PaletteHeaderHeight,
                    Width = PaletteHeaderWidth,
                };
                header1.IsEnabled = false;
                header1.FontSize = 12;
                header1.FontWeight = FontWeights.Bold;
                this.galChangeColors.Items.Add(header1);

                var tooltipTitleTemplate = ResourceHelper.GetString("Ribbon_ChartDesign_ChartStyles_ChangeColors_Colorful_Palette");
                // Colorful palettes are requested with numbers 0 to 3 and titled 1 to 4 through i
                // + 1. Their tooltip names every color in the palette.
                for (int i = 0; i < ColorfulPaletteCount; i++)
                {
                    var colors = this.GetChartPalette(i, out var index, true);
                    var item1 = this.CreatePaletteItem(string.Format(tooltipTitleTemplate, i + 1), this.GetTooltipText(this.Spread.Workbook, colors));
                    // SetColors gets the palette colors and the index that GetChartPalette
                    // returned; GetMatchingPaletteIndex later compares the control's Colors with
                    // the chart's ChartColor.
                    item1.SetColors(this.Spread, colors, index);
                    this.galChangeColors.Items.Add(item1);
                }

                var header2 = new GalleryItem()
                {
                    Content = ResourceHelper.GetString("Ribbon_ChartDesign_ChartStyles_ChangeColors_Monochromatic"),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Height = PaletteHeaderHeight,
                    Width = PaletteHeaderWidth,
                };
                header2.IsEnabled = false;
                header2.FontSize = 12;
                header2.FontWeight = FontWeights.Bold;
                this.galChangeColors.Items.Add(header2);

                tooltipTitleTemplate = ResourceHelper.GetString("Ribbon_ChartDesign_ChartStyles_ChangeColors_Monochromatic_Palette");
                // Monochromatic palettes are requested with numbers 0 to 12 and titled 1 to 13.
                for (int i = 0; i < MonochromaticPaletteCount; i++)
                {
                    var colors = this.GetChartPalette(i, out var index, false);

                    // The seventh palette (i == 6) takes a fixed tooltip from resources. The
                    // others go through GetTooltipText with useClosestColorName false, which may
                    // describe them as a gradient.
                    var tooltipText = i == 6
                        ? ResourceHelper.GetString("Ribbon_ChartDesign_ChartStyles_ChangeColors_Monochromatic7Tooltip")
                        : this.GetTooltipText(this.Spread.Workbook, colors, false);
                    var item1 = this.CreatePaletteItem(string.Format(tooltipTitleTemplate, i + 1), tooltipText);
                    item1.SetColors(this.Spread, colors, index);
                    this.galChangeColors.Items.Add(item1);
                }

                // handledEventsToo is true so palette clicks still arrive after the item has
                // handled them. A rebuild (another workbook's theme) takes the earlier subscription
                // off first, so one pick applies its palette once.
                this.galChangeColors.RemoveHandler(GalleryItem.ClickEvent, new RoutedEventHandler(this.galChangeColors_Clicked));
                // Subscribes after the old subscription is removed; the handler runs
                // galChangeColors_Clicked, which turns the selected position into a color style.
                this.galChangeColors.AddHandler(GalleryItem.ClickEvent, new RoutedEventHandler(this.galChangeColors_Clicked), true);
            }

            // Runs on every opening, rebuilt or not, so the selection follows the active chart's
            // current color setting.
            int selectedIndex = this.GetMatchingPaletteIndex();
            // Gets the panel that hosts the gallery's containers from the parent of item 0, the
            // first header. The code below indexes panel.Children with gallery positions, so it
            // relies on the panel holding one child per item in the same order.
            var panel = (GalleryPanel)VisualTreeHelper.GetParent(this.galChangeColors.Items[0] as DependencyObject)!;
            // When nothing matches, the value is -1 and the selection is cleared.
            this.galChangeColors.SelectedIndex = selectedIndex;
            if (selectedIndex >= 0)
            {
                if (panel != null)
                {
                    // Moves keyboard focus to the container of the matching palette.
                    panel.Children[selectedIndex].Focus();
                }
            }
            else
            {
                if (panel != null)
                {
                    // With no match, any leftover highlight is cleared on every child, headers
                    // included; each child is cast to GalleryItem.
                    for (int i = 0; i < panel.Children.Count; i++)
                    {
                        ((GalleryItem)panel.Children[i]).IsHighlight = false;
                    }
                }
            }
        }

        private void galChangeColors_Clicked(object a, RoutedEventArgs b)
        {
            // Hands the gallery position from SelectedIndex to ChangeColors, which converts it to
            // a color style number.
            this.ChangeColors(this.galChangeColors.SelectedIndex);
        }

        /// <summary>
        /// Turns a gallery position into a color style number and runs ChartCommand.ColorStyle on
        /// the active chart through the CommandManager. With no active chart nothing happens.
        /// </summary>
        private void ChangeColors(int index)
        {
            var chart = this.Spread.Workbook.ActiveChart;
            if (chart != null)
            {
                // Positions up to 4 lie after one header, so 1 is subtracted; later positions lie
                // after both headers, so 2 is subtracted. Position 1 gives 0 and style 10,
                // position 4 gives 3 and style 13, position 6 gives 4 and style 14, and position
                // 18 gives 16 and style 26.
                if (index <= 4)
                {
                    index = index - 1;
                }
                else
                {
                    index = index - 2;
                }

                // Color styles start at 10, so the 17 palettes map to styles 10 through 26 in
                // gallery order.
                var command = ChartCommand.ColorStyle(chart, 10 + index);
                this.Spread.Workbook.WorkbookSet.CommandManager.Execute(command);
            }
        }

        /// <summary>
        /// Creates a palette control with a ScreenTip holding the given title and text and a margin
        /// of 2 above and below. The caller then fills in its colors with SetColors.
        /// </summary>
        private ChartColorPaletteControl CreatePaletteItem(string tooltipTitle, string tooltipText)
        {
            var margin = new Thickness(0, 2, 0, 2);

            var item = new ChartColorPaletteControl();
            var tooltip = new ScreenTip();
            item.ToolTip = tooltip;
            tooltip.Title = tooltipTitle;
            tooltip.Text = tooltipText;
            item.Margin = margin;

            return item;
        }

        /// <summary>
        /// Returns the name UIHelper reports as closest to the color, or an empty string for an
        /// empty color. Tint is set to 0 before conversion, so the name is based on the color
        /// without its tint. The workbook's ColorManager resolves the color, and its ARGB value is
        /// rebuilt as a System.Drawing.Color for the lookup.
        /// </summary>
        private static string GetColorName(GrapeCity.Spreadsheet.IWorkbook book, GrapeCity.Spreadsheet.Color color)
        {
            if (!color.IsEmpty())
            {
                color.Tint = 0.0;
                var color2 = System.Drawing.Color.FromArgb(book.WorkbookSet.ColorManager.ToArgbColor(book, color).ToArgb());
                var closestKnownColorName = UIHelper.GetClosestColorName(color2);
                return closestKnownColorName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Describes a palette for its tooltip. Colorful palettes, and monochromatic ones whose
        /// first color has a non-zero Shade, get every color's name joined with ", ", so three
        /// colors give "name1, name2, name3". A monochromatic palette whose first color has Shade 0
        /// gets a gradient sentence that names only the first color.
        /// </summary>
        private string GetTooltipText(GrapeCity.Spreadsheet.IWorkbook book, GrapeCity.Core.SchemeColor[] colors, bool useClosestColorName = true)
        {
            string name = string.Empty;
            if (!useClosestColorName)
            {
                // The Shade and LumMod transforms are read with the null-forgiving operator, so
                // these palettes must carry them. The gradient branch also reads colors[1], so it
                // needs at least two colors.
                if (colors[0].GetColorTransform(GrapeCity.Core.ColorTransformType.Shade)!.Value == 0)
                {
                    var color = book.WorkbookSet.ColorManager.ToArgbColor(book, colors[0]);
                    double lum1 = colors[0].GetColorTransform(GrapeCity.Core.ColorTransformType.LumMod)!.Value;
                    double lum2 = colors[1].GetColorTransform(GrapeCity.Core.ColorTransformType.LumMod)!.Value;
                    // The direction comes from the LumMod of the first two colors. A smaller first
                    // value picks the dark-to-light text, otherwise light-to-dark is used. With
                    // LumMod 0.5 followed by 0.75, the tooltip reads dark to light; equal values
                    // give light to dark.
                    string tip = lum1 < lum2 ? ResourceHelper.GetString("Ribbon_ChartDesign_ChartStyles_ChangeColors_Monochromatic_Palette_GradientDarkToLight") : ResourceHelper.GetString("Ribbon_ChartDesign_ChartStyles_ChangeColors_Monochromatic_Palette_GradientLightToDark");
                    return string.Format(tip, GetColorName(book, color));
                }
            }
            // Each color is resolved through the ColorManager and named, and the separator goes
            // before every name except the first. An empty array yields an empty string.
            for (int i = 0; i < colors.Length; i++)
            {
                var color = book.WorkbookSet.ColorManager.ToArgbColor(book, colors[i]);
                name += (i == 0 ? "" : ", ") + GetColorName(book, color);
            }
            return name;
        }

        #endregion テーマカラー

        #region キーボード操作

        /// <summary>
        /// Closes the Quick Layout drop-down on Enter. Handled is not set, so the key continues
        /// along its normal route.
        /// </summary>
        private void galQuickLayout_PreviewKeyDown(object a, KeyEventArgs b)
        {
            switch (b.Key)
            {
                case Key.Enter:
                    this.btnQuickLayout.IsDropDownOpen = false;
                    break;
            }
        }

        /// <summary>
        /// Handles keys in the color gallery. Enter or Space applies the focused palette and closes
        /// the drop-down, Escape only closes it, and Up or Down move the selection back to the
        /// palette that matches the active chart.
        /// </summary>
        private void galChangeColors_PreviewKeyDown(object a, KeyEventArgs b)
        {
            switch (b.Key)
            {
                case Key.Enter:
                case Key.Space:
                    {
                        // origin is the gallery position of the palette the chart uses now, or -1
                        // if none matches.
                        int origin = this.GetMatchingPaletteIndex();
                        var thumbnail = b.OriginalSource as GalleryItem;
                        if (thumbnail != null)
                        {
                            if (origin >= 0)
                            {
                                // Clears the highlight on the palette currently in use before the
                                // new one is applied; the panel is taken from the focused item's
                                // parent.
                                var panel = VisualTreeHelper.GetParent(thumbnail) as GalleryPanel;
                                ((GalleryItem)panel!.Children[origin]).IsHighlight = false;
                            }

                            // The gallery position is found by looking up the focused container's
                            // DataContext in Items. A result of -1 means it is not one of the
                            // items, and then no colors change.
                            var index = this.galChangeColors.Items.IndexOf(thumbnail.DataContext);
                            if (index != -1)
                            {
                                this.ChangeColors(index);
                                // The selection is set after the command, so the gallery marks the
                                // palette just applied.
                                this.galChangeColors.SelectedIndex = index;
                            }
                        }
                        // The drop-down closes on Enter and Space even when no palette was
                        // applied.
                        this.btnChangeColors.IsDropDownOpen = false;
                    }
                    break;

                case Key.Escape:
                    // Escape only closes the drop-down; the chart keeps its colors.
                    this.btnChangeColors.IsDropDownOpen = false;
                    break;

                case Key.Up:
                case Key.Down:
                    {
                        // Up and Down reset SelectedIndex to the matching palette. With no match
                        // the key's source item takes focus; otherwise the matching container is
                        // highlighted. b.OriginalSource is cast to GalleryItem, so these keys must
                        // come from a gallery container.
                        var origin = this.GetMatchingPaletteIndex();
                        this.galChangeColors.SelectedIndex = origin;
                        var panel = (GalleryPanel)VisualTreeHelper.GetParent((GalleryItem)b.OriginalSource)!;
                        if (this.galChangeColors.SelectedIndex == -1)
                        {
                            ((GalleryItem)b.OriginalSource).Focus();
                        }
                        else
                        {
                            GalleryItem item1 = (GalleryItem)panel.Children[this.galChangeColors.SelectedIndex];
                            item1.IsHighlight = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the first gallery position whose palette control's Colors equals the active
        /// chart's ChartColor, or -1 if none does. Headers are not ChartColorPaletteControl, so the
        /// as cast gives null and the comparison is false for them. The active chart is read
        /// without a null check, so an active chart is required.
        /// </summary>
        private int GetMatchingPaletteIndex()
        {
            IChart chart = this.Spread.Workbook.ActiveChart;
            int colors = chart.ChartColor;
            for (int i = 0; i < this.galChangeColors.Items.Count; i++)
            {
                var list = this.galChangeColors.Items[i] as ChartColorPaletteControl;
                if (list?.Colors == colors)
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion
    }
}
