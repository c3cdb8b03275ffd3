/*
 * Builds the chart-element drop-down in code and keeps parts of it in step with the active chart.
 * InitializeComponent makes a DropDownButton the control's content and fills it with top-level
 * menus and their entries through AddMenuItem. It hooks the opening events of several menus, so
 * their icons and checks are refreshed each time they open. InitializeErrorBarsMenu, which needs
 * the items InitializeComponent creates, stores a number and an error-bar type in each error-bar
 * entry's Tag. A single click handler on the parent menu reads that Tag and runs an add-error-bar
 * command through the workbook's command manager.
 */
using Fluent;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using GrapeCity.Wpf.SpreadSheet.CellType;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using GrapeCity.Spreadsheet.Charts;
using MenuItem = Fluent.MenuItem;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// ChartElementMenuItems.xaml 的交互逻辑
    /// </summary>
    internal partial class ChartElementMenuItems : UserControl
    {
        /// <summary>
        /// Builds the chart element drop-down with its menus and sub menu items.
        /// </summary>
        public void InitializeComponent()
        {
            this.menuItems = new DropDownButton();
            this.Content = this.menuItems;

            this.mnuAxes = AddMenuItem(this.menuItems);
            this.mnuAxes_PrimaryHorizontal = AddMenuItem(this.mnuAxes);
            this.mnuAxes_PrimaryVertical = AddMenuItem(this.mnuAxes);
            this.mnuAxes_SecondaryHorizontal = AddMenuItem(this.mnuAxes);
            this.mnuAxes_SecondaryVertical = AddMenuItem(this.mnuAxes);
            this.mnuAxes_Depth = AddMenuItem(this.mnuAxes);
            this.mnuAxes_More = AddMenuItem(this.mnuAxes);

            this.mnuAxisTitles = AddMenuItem(this.menuItems);
            this.mnuAxisTitles.SubmenuOpened += this.UpdateAxisTitleMenuChecks;
            this.mnuAxisTitles_PrimaryHorizontal = AddMenuItem(this.mnuAxisTitles);
            this.mnuAxisTitles_PrimaryVertical = AddMenuItem(this.mnuAxisTitles);
            this.mnuAxisTitles_SecondaryHorizontal = AddMenuItem(this.mnuAxisTitles);
            this.mnuAxisTitles_SecondaryVertical = AddMenuItem(this.mnuAxisTitles);
            this.mnuAxisTitles_Depth = AddMenuItem(this.mnuAxisTitles);
            this.mnuAxisTitles_More = AddMenuItem(this.mnuAxisTitles);

            this.mnuChartTitle = AddMenuItem(this.menuItems);
            this.mnuChartTitle.SubmenuOpened += this.UpdateChartTitleMenuChecks;
            this.mnuChartTitle_None = AddMenuItem(this.mnuChartTitle);
            this.mnuChartTitle_AboveChart = AddMenuItem(this.mnuChartTitle);
            this.mnuChartTitle_CenteredOverlay = AddMenuItem(this.mnuChartTitle);
            this.mnuChartTitle_More = AddMenuItem(this.mnuChartTitle);

            this.mnuDataLabels = AddMenuItem(this.menuItems);
            this.mnuDataLabels.SubmenuOpened += this.UpdateDataLabelsIcons;
            this.mnuDataLabels_None = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_Center = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_Left = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_Right = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_Top = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_Bottom = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_Above = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_Below = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_InsideEnd = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_InsideBase = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_OutsideEnd = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_Show = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_BestFit = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_DataCallout = AddMenuItem(this.mnuDataLabels);
            this.mnuDataLabels_More = AddMenuItem(this.mnuDataLabels);

            this.mnuDataTable = AddMenuItem(this.menuItems);
            this.mnuDataTable_None = AddMenuItem(this.mnuDataTable);
            this.mnuDataTable_WithLegendKeys = AddMenuItem(this.mnuDataTable);
            this.mnuDataTable_NoLegendKeys = AddMenuItem(this.mnuDataTable);
            this.mnuDataTable_More = AddMenuItem(this.mnuDataTable);

            this.mnuErrorBars = AddMenuItem(this.menuItems);
            this.mnuErrorBars.SubmenuOpened += this.UpdateErrorBarsIcons;
            this.mnuErrorBars_None = AddMenuItem(this.mnuErrorBars);
            this.mnuErrorBars_StandardError = AddMenuItem(this.mnuErrorBars);
            this.mnuErrorBars_Percentage = AddMenuItem(this.mnuErrorBars);
            this.mnuErrorBars_StandardDeviation = AddMenuItem(this.mnuErrorBars);
            this.mnuErrorBars_More = AddMenuItem(this.mnuErrorBars);

            this.mnuGridlines = AddMenuItem(this.menuItems);
            this.mnuGridlines.DropDownOpened += this.OnGridlinesMenuOpened;
            this.mnuGridlines_PrimaryMajorHorizontal = AddMenuItem(this.mnuGridlines);
            this.mnuGridlines_PrimaryMajorVertical = AddMenuItem(this.mnuGridlines);
            this.mnuGridlines_PrimaryMinorHorizontal = AddMenuItem(this.mnuGridlines);
            this.mnuGridlines_PrimaryMinorVertical = AddMenuItem(this.mnuGridlines);
            this.mnuGridlines_SecondaryMajorHorizontal = AddMenuItem(this.mnuGridlines);
            this.mnuGridlines_SecondaryMajorVertical = AddMenuItem(this.mnuGridlines);
            this.mnuGridlines_SecondaryMinorHorizontal = AddMenuItem(this.mnuGridlines);
            this.mnuGridlines_SecondaryMinorVertical = AddMenuItem(this.mnuGridlines);
            this.mnuGridlines_DepthMajor = AddMenuItem(this.mnuGridlines);
            this.mnuGridlines_DepthMinor = AddMenuItem(this.mnuGridlines);

            this.mnuLegend = AddMenuItem(this.menuItems);
            this.mnuLegend.SubmenuOpened += this.UpdateLegendMenuChecks;
            this.mnuLegend_None = AddMenuItem(this.mnuLegend);
            this.mnuLegend_Right = AddMenuItem(this.mnuLegend);
            this.mnuLegend_Top = AddMenuItem(this.mnuLegend);
            this.mnuLegend_Left = AddMenuItem(this.mnuLegend);
            this.mnuLegend_Bottom = AddMenuItem(this.mnuLegend);

            this.mnuLines = AddMenuItem(this.menuItems);
            this.mnuLines_None = AddMenuItem(this.mnuLines);
            this.mnuLines_DropLines = AddMenuItem(this.mnuLines);
            this.mnuLines_SeriesLines = AddMenuItem(this.mnuLines);
            this.mnuLines_HighLowLines = AddMenuItem(this.mnuLines);
            this.mnuLines_DropHighLowLines = AddMenuItem(this.mnuLines);

            this.mnuTrendline = AddMenuItem(this.menuItems);
            this.mnuTrendline_None = AddMenuItem(this.mnuTrendline);
            this.mnuTrendline_Linear = AddMenuItem(this.mnuTrendline);
            this.mnuTrendline_Exponential = AddMenuItem(this.mnuTrendline);
            this.mnuTrendline_LinearForecast = AddMenuItem(this.mnuTrendline);
            this.mnuTrendline_MovingAverage = AddMenuItem(this.mnuTrendline);
            this.mnuTrendline_More = AddMenuItem(this.mnuTrendline);

            this.mnuUpDownBars = AddMenuItem(this.menuItems);
            this.mnuUpDownBars_None = AddMenuItem(this.mnuUpDownBars);
            this.mnuUpDownBars_UpDownBars = AddMenuItem(this.mnuUpDownBars);
            this.mnuUpDownBars_More = AddMenuItem(this.mnuUpDownBars);
        }

        /// <summary>
        /// Creates a menu item and adds it to the specified parent.
        /// </summary>
        /// <param name="parent">the parent items control</param>
        /// <returns>the new menu item</returns>
        private static MenuItem AddMenuItem(ItemsControl parent)
        {
            // Items are appended, so the call order in InitializeComponent fixes the order in
            // which entries appear under each parent.
            var item = new MenuItem();
            parent.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Set the data labels submenu icons to match the active chart type.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void UpdateDataLabelsIcons(object sender, RoutedEventArgs e)
        {
            // The active chart type selects one of six icon sets: line and scatter types, pie
            // types, doughnut types, box-and-whisker, sunburst, and all other types. Each case
            // sets only some entries, and entries it skips keep the icon an earlier opening gave
            // them. For example, open the menu on a default-branch chart and then on a doughnut
            // chart: Center still shows Center.ico.
            switch (this.GetActiveChartType())
            {
                case ChartType.Line:
                case ChartType.LineMarkers:
                case ChartType.LineMarkersStacked:
                case ChartType.LineMarkersStacked100:
                case ChartType.LineStacked:
                case ChartType.LineStacked100:
                case ChartType.XYScatter:
                case ChartType.XYScatterLines:
                case ChartType.XYScatterLinesNoMarkers:
                case ChartType.XYScatterSmooth:
                case ChartType.XYScatterSmoothNoMarkers:
                    // Only this case and the box-and-whisker case set the Left and Right icons.
                    // Line and scatter types also get their own None, Center and Data Callout
                    // pictures.
                    this.mnuDataLabels_None.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\NoneLine.ico";
                    this.mnuDataLabels_Left.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\Left.ico";
                    this.mnuDataLabels_Right.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\Right.ico";
                    this.mnuDataLabels_Center.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\CenterLine.ico";
                    this.mnuDataLabels_DataCallout.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\DataCalloutLine.ico";
                    break;
                case ChartType.Pie3D:
                case ChartType.PieExploded3D:
                case ChartType.BarOfPie:
                case ChartType.Pie:
                case ChartType.PieExploded:
                case ChartType.PieOfPie:
                    this.mnuDataLabels_None.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\NonePie.ico";
                    this.mnuDataLabels_Center.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\CenterPie.ico";
                    this.mnuDataLabels_InsideEnd.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\InsideEndPie.ico";
                    this.mnuDataLabels_OutsideEnd.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\OutsideEndPie.ico";
                    this.mnuDataLabels_DataCallout.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\DataCalloutPie.ico";
                    break;
                // Doughnut types replace only the None and Data Callout icons, reusing the pie
                // pictures. Center, InsideEnd and OutsideEnd keep their previous icons.
                case ChartType.Doughnut:
                case ChartType.DoughnutExploded:
                    this.mnuDataLabels_None.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\NonePie.ico";
                    this.mnuDataLabels_DataCallout.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\DataCalloutPie.ico";
                    break;
                case ChartType.BoxWhisker:
                    this.mnuDataLabels_None.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\NoneBoxWhisker.ico";
                    this.mnuDataLabels_Left.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\LeftBoxWhisker.ico";
                    this.mnuDataLabels_Right.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\RightBoxWhisker.ico";
                    break;
                case ChartType.Sunburst:
                    this.mnuDataLabels_None.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\NoneSunburst.ico";
                    this.mnuDataLabels_Center.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\CenterSunburst.ico";
                    break;
                // Every type not listed above lands here, including the bar types that
                // UpdateErrorBarsIcons handles separately.
                default:
                    this.mnuDataLabels_None.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\None.ico";
                    this.mnuDataLabels_Center.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\Center.ico";
                    this.mnuDataLabels_InsideEnd.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\InsideEnd.ico";
                    this.mnuDataLabels_OutsideEnd.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\OutsideEnd.ico";
                    this.mnuDataLabels_DataCallout.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\DataLabels\\DataCallout.ico";
                    break;
            }

            // Runs on every opening, after the icons for the current chart type have been
            // assigned.
            this.UpdateDataLabelsMenu();
        }

        /// <summary>
        /// OnErrorBarMenuClick — add preset error bars of the selected
        /// type and visibility to the active chart.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args (the original source is the clicked MenuItem)</param>
        private void OnErrorBarMenuClick(object sender, RoutedEventArgs e)
        {
            // With no active chart, the click adds nothing.
            var chart = this.Spread.Workbook.ActiveChart;
            if (chart != null)
            {
                // The handler is attached to the parent mnuErrorBars, so the clicked entry is
                // e.OriginalSource, not sender.
                var item = (MenuItem)e.OriginalSource;
                // Item1 is the number and Item2 the type, as stored by InitializeErrorBarsMenu.
                // For the Percentage entry the Tag is (5, Percentage), which becomes
                // AddChartElementErrorBar(chart, Percentage, 5).
                var tag = (Tuple<int, ErrorBarType>)item.Tag;
                var command = ChartCommand.AddChartElementErrorBar(chart, tag.Item2, tag.Item1);
                // The change goes through the workbook set's CommandManager, with the active
                // workbook, rather than by editing the chart object directly.
                this.Spread.Workbook.WorkbookSet.CommandManager.Execute(command, this.Spread.Workbook, true);
            }
        }

        /// <summary>
        /// UpdateErrorBarsIcons — set the submenu icons to match
        /// the active chart type.
        /// </summary>
        /// <param name="sender">event sender (the opened submenu MenuItem)</param>
        /// <param name="e">event args</param>
        private void UpdateErrorBarsIcons(object sender, RoutedEventArgs e)
        {
            // Unlike the data-labels handler, every branch sets all four visible entries, so no
            // icon is left over from an earlier chart type. The collapsed More entry never gets an
            // icon.
            var chartType = this.GetActiveChartType();
            // Only the three horizontal bar types get the bar pictures.
            if (chartType == ChartType.BarClustered || chartType == ChartType.BarStacked
                || chartType == ChartType.BarStacked100)
            {
                this.mnuErrorBars_None.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\NoneBar.ico";
                this.mnuErrorBars_Percentage.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\PercentageBar.ico";
                this.mnuErrorBars_StandardDeviation.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\StandardDeviationBar.ico";
                this.mnuErrorBars_StandardError.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\StandardErrorBar.ico";
            }
            else if (chartType == ChartType.XYScatter || chartType == ChartType.XYScatterLines
                     || chartType == ChartType.XYScatterLinesNoMarkers || chartType == ChartType.XYScatterSmooth
                     || chartType == ChartType.XYScatterSmoothNoMarkers)
            {
                this.mnuErrorBars_None.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\NoneScatter.ico";
                this.mnuErrorBars_Percentage.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\PercentageScatter.ico";
                this.mnuErrorBars_StandardDeviation.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\StandardDeviationScatter.ico";
                this.mnuErrorBars_StandardError.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\StandardErrorScatter.ico";
            }
            else
            {
                // All other types, including the line and pie types, fall back to the default
                // pictures.
                this.mnuErrorBars_None.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\None.ico";
                this.mnuErrorBars_Percentage.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\Percentage.ico";
                this.mnuErrorBars_StandardDeviation.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\StandardDeviation.ico";
                this.mnuErrorBars_StandardError.Icon = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement\\ErrorBars\\StandardError.ico";
            }
        }

        /// <summary>
        /// Hide the unsupported "more" entry and wire each error-bar menu item to
        /// its error-bar type and rate value.
        /// </summary>
        private void InitializeErrorBarsMenu()
        {
            // Collapsed, so More cannot be clicked and needs no Tag.
            this.mnuErrorBars_More.Visibility = Visibility.Collapsed;

            // Item1 is passed as the number argument of AddChartElementErrorBar and Item2 as the
            // type. None and StandardError carry 0, Percentage carries 5 and StandardDeviation
            // carries 1.
            this.mnuErrorBars_None.Tag = Tuple.Create(0, ErrorBarType.None);
            this.mnuErrorBars_Percentage.Tag = Tuple.Create(5, ErrorBarType.Percentage);
            this.mnuErrorBars_StandardDeviation.Tag = Tuple.Create(1, ErrorBarType.StandardDeviation);
            this.mnuErrorBars_StandardError.Tag = Tuple.Create(0, ErrorBarType.StandardError);

            // One handler on the parent catches Click as it bubbles up from every entry. Passing
            // true makes it run even when an entry has already marked the event handled.
            this.mnuErrorBars.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(this.OnErrorBarMenuClick), true);
        }
    }
}
