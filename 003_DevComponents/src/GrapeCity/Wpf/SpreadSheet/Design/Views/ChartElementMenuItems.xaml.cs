/*
 * Sets up a WPF chart-element menu for one chart. It first passes the selected chart to the view
 * model behind menuItems. It then enables, disables, shows or collapses each top-level menu item
 * and its sub-items according to the chart's ChartType. UpdateChartMenuItems does this in one
 * fixed order: it collapses the four "_More" items, calls ResetMenuItems, runs one switch branch
 * per family of chart types, and finally hides the secondary-axis entries when the chart has no
 * secondary value axis. Combo charts go to UpdateChartElementMenus instead of a table here. All
 * state lives in the named menu controls, so each call overwrites only the items that its path
 * assigns.
 */
using GrapeCity.Spreadsheet.Charts;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    internal partial class ChartElementMenuItems : UserControl
    {
        /// <summary>
        /// Called with the chart whose elements the menu should offer. The chart must cast to
        /// ChartObject and must expose an Axes indexer, because both are used without a branch
        /// around them. The order matters: the view model is updated first, then the "_More" items
        /// are collapsed and ResetMenuItems runs, then the switch. The secondary-axis check comes
        /// last so that it wins over the switch. Example: a ColumnClustered chart with no secondary
        /// value axis ends with Lines and UpDownBars greyed out, five data-label positions visible,
        /// and all four secondary entries collapsed.
        /// </summary>
        internal void UpdateChartMenuItems(IChart chart)
        {
            // The DataContext of menuItems must be a ChartElementMenuItemsViewModel, because the
            // as cast yields null for any other object. The next line calls into the result
            // directly, so this view model type is a precondition of the method.
            ViewModels.ChartElementMenuItemsViewModel chartElementMenuItemsViewModel = menuItems.DataContext as ViewModels.ChartElementMenuItemsViewModel;
            // The chart reaches the view model through a direct cast. An IChart that is not a
            // ChartObject throws InvalidCastException here, before any menu item is touched. The
            // view model is updated before the visibility work, so its handling of the selection
            // is in place whichever branch runs below.
            chartElementMenuItemsViewModel.HandleSelectionElement((ChartObject)chart);

            // The type is read once. It drives the switch and also the refinements inside several
            // branches: depth items for plain 3D columns, trendline enabling for lines, pie
            // sub-charts, secondary axes for stock types, and the sunburst, treemap, box-whisker
            // and funnel differences.
            ChartType type = chart.ChartType;
            // These four "_More" entries are collapsed at the start of every call. No branch of
            // the switch sets any of them back to Visible, so only ResetMenuItems (which runs
            // next) or the Combo path could change them within this method.
            mnuAxes_More.Visibility = Visibility.Collapsed;
            mnuDataTable_More.Visibility = Visibility.Collapsed;
            mnuUpDownBars_More.Visibility = Visibility.Collapsed;
            mnuTrendline_More.Visibility = Visibility.Collapsed;

            // Runs after the "_More" collapse and before the switch, so each branch starts from
            // what ResetMenuItems leaves and then overwrites only the items it assigns. Some items
            // are not assigned by the chosen branch: mnuAxes_Depth outside the four plain 3D
            // column types, and the secondary axis entries for StockVHLC and StockVOHLC. These
            // keep the state left by this call or by an earlier one.
            ResetMenuItems();
            // Each branch except Combo follows the same layout. It sets IsEnabled for the eleven
            // top-level items, then Visibility for the same eleven, then Visibility for the
            // sub-items group by group: Axes, AxisTitles, ChartTitle, DataLabels, DataTable,
            // ErrorBars, Legend, Lines, Trendline, UpDownBars. An item that is disabled but
            // Visible shows greyed out. A Collapsed item is removed from the menu and takes no
            // layout space. Chart types that are not listed fall to default and change nothing
            // here.
            switch (type)
            {
                // Covers clustered bar and column charts. Trendline is enabled, while Lines and
                // UpDownBars are disabled. The data-label positions offered are Center,
                // InsideBase, InsideEnd, OutsideEnd and None, and only the primary axes are
                // listed.
                case ChartType.BarClustered:
                case ChartType.ColumnClustered:
                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    mnuDataTable.IsEnabled = true;
                    mnuErrorBars.IsEnabled = true;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    // Lines and UpDownBars are disabled but set Visible below, so they appear
                    // greyed out instead of vanishing. Compare the pie branch, where Axes and
                    // Gridlines are collapsed outright.
                    mnuLines.IsEnabled = false;
                    mnuTrendline.IsEnabled = true;
                    mnuUpDownBars.IsEnabled = false;

                    // All eleven top-level items are made visible for this family. Which of them
                    // the user can act on is decided by the IsEnabled values just above.
                    mnuAxes.Visibility = Visibility.Visible;
                    mnuAxisTitles.Visibility = Visibility.Visible;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Visible;
                    mnuErrorBars.Visibility = Visibility.Visible;
                    mnuGridlines.Visibility = Visibility.Visible;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Visible;
                    mnuTrendline.Visibility = Visibility.Visible;
                    mnuUpDownBars.Visibility = Visibility.Visible;

                    // Only the primary axes are listed. The secondary entries are collapsed here
                    // unconditionally, and collapsed again after the switch when the chart has no
                    // secondary value axis.
                    mnuAxes_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;

                    // Axis-title sub-items mirror the axis sub-items: primary horizontal and
                    // vertical are shown, secondary ones are collapsed.
                    mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;

                    // The three chart-title choices are made visible in every branch except Combo,
                    // which sets nothing here.
                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    // Thirteen data-label entries are assigned one by one in each table branch.
                    // For clustered bars and columns the visible ones are Center, InsideBase,
                    // InsideEnd, None and OutsideEnd. Show is collapsed here. In the 3D, doughnut,
                    // area, stock and radar branches, Show and None are the only two visible label
                    // entries.
                    mnuDataLabels_Above.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Below.Visibility = Visibility.Collapsed;
                    mnuDataLabels_BestFit.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Center.Visibility = Visibility.Visible;
                    mnuDataLabels_Show.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideBase.Visibility = Visibility.Visible;
                    mnuDataLabels_InsideEnd.Visibility = Visibility.Visible;
                    mnuDataLabels_Left.Visibility = Visibility.Collapsed;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    mnuDataLabels_OutsideEnd.Visibility = Visibility.Visible;
                    mnuDataLabels_Right.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Top.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = Visibility.Collapsed;

                    // The three data-table sub-items are made visible in every table branch.
                    // Whether they can be reached depends on mnuDataTable's own IsEnabled and
                    // Visibility, which do vary by branch.
                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    // The four error-bar choices are written as Visible in every table branch.
                    // This includes branches where mnuErrorBars is disabled (3D) or collapsed
                    // (pie, doughnut, radar, sunburst, treemap and the histogram family).
                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    // All five legend positions are listed for every table branch; only the chart
                    // title and legend groups stay fully visible and enabled across them all.
                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    // Lines sub-items differ by family. Here None, DropLines, SeriesLines and
                    // HighLowLines are visible, even though mnuLines is disabled for clustered
                    // charts. DropHighLowLines is shown only by the stock branch.
                    mnuLines_None.Visibility = Visibility.Visible;
                    mnuLines_DropLines.Visibility = Visibility.Visible;
                    mnuLines_SeriesLines.Visibility = Visibility.Visible;
                    mnuLines_HighLowLines.Visibility = Visibility.Visible;
                    mnuLines_DropHighLowLines.Visibility = Visibility.Collapsed;

                    // The five trendline choices are visible in every table branch. Only the
                    // parent's IsEnabled and Visibility vary from type to type.
                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    // The up/down bar choices are likewise always written as Visible. The parent
                    // mnuUpDownBars is enabled only for line, stock, sunburst/treemap and
                    // histogram-family types.
                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // Covers stacked and 100% stacked bar and column charts. Compared with the
                // clustered branch, Lines is enabled and Trendline disabled, OutsideEnd is dropped
                // from the label positions, and the Lines list narrows to None and SeriesLines.
                case ChartType.BarStacked:
                case ChartType.BarStacked100:
                case ChartType.ColumnStacked:
                case ChartType.ColumnStacked100:
                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    mnuDataTable.IsEnabled = true;
                    mnuErrorBars.IsEnabled = true;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    // Lines is enabled here while Trendline is disabled, the reverse of the
                    // clustered branch. UpDownBars stays disabled in both.
                    mnuLines.IsEnabled = true;
                    mnuTrendline.IsEnabled = false;
                    mnuUpDownBars.IsEnabled = false;

                    // As in the clustered branch, all eleven top-level items are visible, so the
                    // two disabled ones, Trendline and UpDownBars, show greyed out.
                    mnuAxes.Visibility = Visibility.Visible;
                    mnuAxisTitles.Visibility = Visibility.Visible;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Visible;
                    mnuErrorBars.Visibility = Visibility.Visible;
                    mnuGridlines.Visibility = Visibility.Visible;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Visible;
                    mnuTrendline.Visibility = Visibility.Visible;
                    mnuUpDownBars.Visibility = Visibility.Visible;

                    mnuAxes_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    mnuDataLabels_Above.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Below.Visibility = Visibility.Collapsed;
                    mnuDataLabels_BestFit.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Center.Visibility = Visibility.Visible;
                    mnuDataLabels_Show.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideBase.Visibility = Visibility.Visible;
                    mnuDataLabels_InsideEnd.Visibility = Visibility.Visible;
                    mnuDataLabels_Left.Visibility = Visibility.Collapsed;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    // OutsideEnd is the one label position the stacked types lose compared with
                    // clustered ones. This leaves Center, InsideBase, InsideEnd and None.
                    mnuDataLabels_OutsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Right.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Top.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = Visibility.Collapsed;

                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    // For stacked types only None and SeriesLines remain. DropLines and
                    // HighLowLines are collapsed.
                    mnuLines_None.Visibility = Visibility.Visible;
                    mnuLines_DropLines.Visibility = Visibility.Collapsed;
                    mnuLines_SeriesLines.Visibility = Visibility.Visible;
                    mnuLines_HighLowLines.Visibility = Visibility.Collapsed;
                    mnuLines_DropHighLowLines.Visibility = Visibility.Collapsed;

                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // All 3D and shaped (cone, cylinder, pyramid) bar and column types share this
                // branch. ErrorBars, Lines, Trendline and UpDownBars are disabled, and the data
                // labels reduce to Show and None.
                case ChartType.Bar3DClustered:
                case ChartType.Bar3DStacked:
                case ChartType.Bar3DStacked100:
                case ChartType.Column3D:
                case ChartType.Column3DClustered:
                case ChartType.Column3DStacked:
                case ChartType.Column3DStacked100:
                case ChartType.ConeBarClustered:
                case ChartType.ConeBarStacked:
                case ChartType.ConeBarStacked100:
                case ChartType.ConeCol:
                case ChartType.ConeColClustered:
                case ChartType.ConeColStacked:
                case ChartType.ConeColStacked100:
                case ChartType.CylinderBarClustered:
                case ChartType.CylinderBarStacked:
                case ChartType.CylinderBarStacked100:
                case ChartType.CylinderCol:
                case ChartType.CylinderColClustered:
                case ChartType.CylinderColStacked:
                case ChartType.CylinderColStacked100:
                case ChartType.PyramidBarClustered:
                case ChartType.PyramidBarStacked:
                case ChartType.PyramidBarStacked100:
                case ChartType.PyramidCol:
                case ChartType.PyramidColClustered:
                case ChartType.PyramidColStacked:
                case ChartType.PyramidColStacked100:
                    // Only the four types without a clustered or stacked suffix get the depth-axis
                    // entries: Column3D, ConeCol, CylinderCol and PyramidCol. This block only ever
                    // sets them to Visible, and no branch in the switch collapses them. For every
                    // other type their state therefore comes from ResetMenuItems or an earlier
                    // call. Example: for Column3DClustered this if is false, so mnuAxes_Depth
                    // keeps whatever state it already had.
                    if (type == ChartType.Column3D || type == ChartType.ConeCol || type == ChartType.CylinderCol || type == ChartType.PyramidCol)
                    {
                        mnuAxes_Depth.Visibility = Visibility.Visible;
                        mnuAxisTitles_Depth.Visibility = Visibility.Visible;
                    }

                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    mnuDataTable.IsEnabled = true;
                    // ErrorBars is disabled for the whole 3D family while DataTable stays enabled.
                    // That is the reverse of the bubble/scatter branch, which disables DataTable
                    // and enables ErrorBars.
                    mnuErrorBars.IsEnabled = false;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    mnuLines.IsEnabled = false;
                    mnuTrendline.IsEnabled = false;
                    mnuUpDownBars.IsEnabled = false;

                    // All eleven top-level items stay visible. The four disabled ones (ErrorBars,
                    // Lines, Trendline, UpDownBars) therefore appear greyed out.
                    mnuAxes.Visibility = Visibility.Visible;
                    mnuAxisTitles.Visibility = Visibility.Visible;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Visible;
                    mnuErrorBars.Visibility = Visibility.Visible;
                    mnuGridlines.Visibility = Visibility.Visible;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Visible;
                    mnuTrendline.Visibility = Visibility.Visible;
                    mnuUpDownBars.Visibility = Visibility.Visible;

                    mnuAxes_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    // The 3D label list shows only Show and None. Every positional entry, Center
                    // included, is collapsed for these types.
                    mnuDataLabels_Above.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Below.Visibility = Visibility.Collapsed;
                    mnuDataLabels_BestFit.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Center.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Show.Visibility = Visibility.Visible;
                    mnuDataLabels_InsideBase.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Left.Visibility = Visibility.Collapsed;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    mnuDataLabels_OutsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Right.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Top.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = Visibility.Collapsed;

                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    // DropLines, SeriesLines and HighLowLines stay visible in the list even though
                    // mnuLines is disabled for the 3D family.
                    mnuLines_None.Visibility = Visibility.Visible;
                    mnuLines_DropLines.Visibility = Visibility.Visible;
                    mnuLines_SeriesLines.Visibility = Visibility.Visible;
                    mnuLines_HighLowLines.Visibility = Visibility.Visible;
                    mnuLines_DropHighLowLines.Visibility = Visibility.Collapsed;

                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // Covers line charts with or without markers, stacked, 100% stacked and 3D.
                // UpDownBars is enabled, and the label positions Above, Below, Left, Right and
                // Center appear.
                case ChartType.Line:
                case ChartType.LineMarkers:
                case ChartType.Line3D:
                case ChartType.LineMarkersStacked:
                case ChartType.LineMarkersStacked100:
                case ChartType.LineStacked:
                case ChartType.LineStacked100:
                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    mnuDataTable.IsEnabled = true;
                    mnuErrorBars.IsEnabled = true;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    mnuLines.IsEnabled = true;
                    // Trendline is enabled only for Line and LineMarkers; every stacked, 100%
                    // stacked and 3D line type gets false. Example: for LineStacked both
                    // comparisons are false, so the item shows greyed out.
                    mnuTrendline.IsEnabled = type == ChartType.Line || type == ChartType.LineMarkers;
                    // UpDownBars is enabled for every line type, unlike the bar, column, 3D, area,
                    // pie, doughnut, scatter and radar branches.
                    mnuUpDownBars.IsEnabled = true;

                    mnuAxes.Visibility = Visibility.Visible;
                    mnuAxisTitles.Visibility = Visibility.Visible;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Visible;
                    mnuErrorBars.Visibility = Visibility.Visible;
                    mnuGridlines.Visibility = Visibility.Visible;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Visible;
                    mnuTrendline.Visibility = Visibility.Visible;
                    mnuUpDownBars.Visibility = Visibility.Visible;

                    mnuAxes_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    // For lines, Above, Below, Center, Left, Right and None are visible.
                    // InsideBase, InsideEnd, OutsideEnd, BestFit, Top, Bottom and Show are
                    // collapsed.
                    mnuDataLabels_Above.Visibility = Visibility.Visible;
                    mnuDataLabels_Below.Visibility = Visibility.Visible;
                    mnuDataLabels_BestFit.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Center.Visibility = Visibility.Visible;
                    mnuDataLabels_Show.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideBase.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Left.Visibility = Visibility.Visible;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    mnuDataLabels_OutsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Right.Visibility = Visibility.Visible;
                    mnuDataLabels_Top.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = Visibility.Collapsed;

                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    // The Lines list for line types offers None, DropLines and HighLowLines.
                    // SeriesLines is collapsed, unlike in the clustered and stacked branches.
                    mnuLines_None.Visibility = Visibility.Visible;
                    mnuLines_DropLines.Visibility = Visibility.Visible;
                    mnuLines_SeriesLines.Visibility = Visibility.Collapsed;
                    mnuLines_HighLowLines.Visibility = Visibility.Visible;
                    mnuLines_DropHighLowLines.Visibility = Visibility.Collapsed;

                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // Covers the pie types, including 3D, exploded and the two sub-chart variants.
                // Axes, AxisTitles, ErrorBars and Gridlines are collapsed outright. DataTable is
                // visible but disabled. The labels offer BestFit alongside Center, InsideEnd,
                // OutsideEnd and None.
                case ChartType.Pie3D:
                case ChartType.Pie3DExploded:
                case ChartType.Pie:
                case ChartType.PieExploded:
                case ChartType.BarOfPie:
                case ChartType.PieOfPie:
                    // Flags BarOfPie and PieOfPie. The flag decides both whether Lines is enabled
                    // and which line kinds are listed further down.
                    bool isPieWithSubChart = type == ChartType.BarOfPie || type == ChartType.PieOfPie;

                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    // DataTable is disabled but set Visible below, so for pies it shows greyed out
                    // rather than being removed.
                    mnuDataTable.IsEnabled = false;
                    mnuErrorBars.IsEnabled = true;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    // Example: PieOfPie gives true, so Lines is enabled. Pie3D gives false, so
                    // Lines is greyed out while still visible.
                    mnuLines.IsEnabled = isPieWithSubChart;
                    mnuTrendline.IsEnabled = false;
                    mnuUpDownBars.IsEnabled = false;

                    // The axis, axis-title, error-bar and gridline items are collapsed for pies.
                    // Their sub-items below are still assigned as in other branches, so those
                    // values are in place whatever the parent state.
                    mnuAxes.Visibility = Visibility.Collapsed;
                    mnuAxisTitles.Visibility = Visibility.Collapsed;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Visible;
                    mnuErrorBars.Visibility = Visibility.Collapsed;
                    mnuGridlines.Visibility = Visibility.Collapsed;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Visible;
                    mnuTrendline.Visibility = Visibility.Visible;
                    mnuUpDownBars.Visibility = Visibility.Visible;

                    mnuAxes_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    // BestFit is made visible in this pie branch and in no other branch of the
                    // switch.
                    mnuDataLabels_Above.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Below.Visibility = Visibility.Collapsed;
                    mnuDataLabels_BestFit.Visibility = Visibility.Visible;
                    mnuDataLabels_Center.Visibility = Visibility.Visible;
                    mnuDataLabels_Show.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideBase.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideEnd.Visibility = Visibility.Visible;
                    mnuDataLabels_Left.Visibility = Visibility.Collapsed;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    mnuDataLabels_OutsideEnd.Visibility = Visibility.Visible;
                    mnuDataLabels_Right.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Top.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = Visibility.Collapsed;

                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    mnuLines_None.Visibility = Visibility.Visible;
                    // With isPieWithSubChart true, the Lines list is None and SeriesLines.
                    // Otherwise DropLines and HighLowLines are listed as well, but the parent is
                    // then disabled. Example: BarOfPie collapses DropLines and HighLowLines, while
                    // PieExploded shows them.
                    mnuLines_DropLines.Visibility = isPieWithSubChart ? Visibility.Collapsed : Visibility.Visible;
                    mnuLines_SeriesLines.Visibility = Visibility.Visible;
                    mnuLines_HighLowLines.Visibility = isPieWithSubChart ? Visibility.Collapsed : Visibility.Visible;
                    mnuLines_DropHighLowLines.Visibility = Visibility.Collapsed;

                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // Doughnut types copy the pie branch's top-level visibility. Lines is disabled for
                // both doughnut types, and labels reduce to Show and None.
                case ChartType.Doughnut:
                case ChartType.DoughnutExploded:
                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    mnuDataTable.IsEnabled = false;
                    mnuErrorBars.IsEnabled = true;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    // There is no sub-chart variant to test, so Lines is disabled for both
                    // doughnut types.
                    mnuLines.IsEnabled = false;
                    mnuTrendline.IsEnabled = false;
                    mnuUpDownBars.IsEnabled = false;

                    // Axes, AxisTitles, ErrorBars and Gridlines are collapsed as for pies.
                    // DataTable, Lines, Trendline and UpDownBars stay visible but disabled.
                    mnuAxes.Visibility = Visibility.Collapsed;
                    mnuAxisTitles.Visibility = Visibility.Collapsed;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Visible;
                    mnuErrorBars.Visibility = Visibility.Collapsed;
                    mnuGridlines.Visibility = Visibility.Collapsed;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Visible;
                    mnuTrendline.Visibility = Visibility.Visible;
                    mnuUpDownBars.Visibility = Visibility.Visible;

                    mnuAxes_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    // Doughnut labels show only Show and None. Every positional entry is
                    // collapsed, unlike in the pie branch.
                    mnuDataLabels_Above.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Below.Visibility = Visibility.Collapsed;
                    mnuDataLabels_BestFit.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Center.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Show.Visibility = Visibility.Visible;
                    mnuDataLabels_InsideBase.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Left.Visibility = Visibility.Collapsed;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    mnuDataLabels_OutsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Right.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Top.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = Visibility.Collapsed;

                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    mnuLines_None.Visibility = Visibility.Visible;
                    mnuLines_DropLines.Visibility = Visibility.Visible;
                    mnuLines_SeriesLines.Visibility = Visibility.Visible;
                    mnuLines_HighLowLines.Visibility = Visibility.Visible;
                    mnuLines_DropHighLowLines.Visibility = Visibility.Collapsed;

                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // Covers area types: flat and 3D, stacked and 100% stacked. Lines is enabled with
                // only None and DropLines to choose from. Trendline and UpDownBars are disabled,
                // and the labels are Show and None.
                case ChartType.Area3D:
                case ChartType.Area3DStacked:
                case ChartType.Area3DStacked100:
                case ChartType.Area:
                case ChartType.AreaStacked:
                case ChartType.AreaStacked100:
                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    mnuDataTable.IsEnabled = true;
                    mnuErrorBars.IsEnabled = true;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    // Lines is enabled for area charts, and its list is reduced below to DropLines
                    // and None.
                    mnuLines.IsEnabled = true;
                    mnuTrendline.IsEnabled = false;
                    mnuUpDownBars.IsEnabled = false;

                    mnuAxes.Visibility = Visibility.Visible;
                    mnuAxisTitles.Visibility = Visibility.Visible;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Visible;
                    mnuErrorBars.Visibility = Visibility.Visible;
                    mnuGridlines.Visibility = Visibility.Visible;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Visible;
                    mnuTrendline.Visibility = Visibility.Visible;
                    mnuUpDownBars.Visibility = Visibility.Visible;

                    mnuAxes_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    mnuDataLabels_Above.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Below.Visibility = Visibility.Collapsed;
                    mnuDataLabels_BestFit.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Center.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Show.Visibility = Visibility.Visible;
                    mnuDataLabels_InsideBase.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Left.Visibility = Visibility.Collapsed;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    mnuDataLabels_OutsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Right.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Top.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = Visibility.Collapsed;

                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    // Only DropLines and None are listed for area charts. SeriesLines,
                    // HighLowLines and DropHighLowLines are collapsed.
                    mnuLines_None.Visibility = Visibility.Visible;
                    mnuLines_DropLines.Visibility = Visibility.Visible;
                    mnuLines_SeriesLines.Visibility = Visibility.Collapsed;
                    mnuLines_HighLowLines.Visibility = Visibility.Collapsed;
                    mnuLines_DropHighLowLines.Visibility = Visibility.Collapsed;

                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // Covers bubble and XY scatter types. DataTable and Lines are disabled, Trendline
                // is enabled, and the label positions match the line branch.
                case ChartType.Bubble:
                case ChartType.Bubble3DEffect:
                case ChartType.XYScatter:
                case ChartType.XYScatterLines:
                case ChartType.XYScatterLinesNoMarkers:
                case ChartType.XYScatterSmooth:
                case ChartType.XYScatterSmoothNoMarkers:
                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    // DataTable and Lines are disabled but stay visible for bubble and scatter
                    // types, so they show greyed out.
                    mnuDataTable.IsEnabled = false;
                    mnuErrorBars.IsEnabled = true;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    mnuLines.IsEnabled = false;
                    mnuTrendline.IsEnabled = true;
                    mnuUpDownBars.IsEnabled = false;

                    mnuAxes.Visibility = Visibility.Visible;
                    mnuAxisTitles.Visibility = Visibility.Visible;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Visible;
                    mnuErrorBars.Visibility = Visibility.Visible;
                    mnuGridlines.Visibility = Visibility.Visible;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Visible;
                    mnuTrendline.Visibility = Visibility.Visible;
                    mnuUpDownBars.Visibility = Visibility.Visible;

                    mnuAxes_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    // The visible label set is the same as in the line branch: Above, Below,
                    // Center, Left, Right and None.
                    mnuDataLabels_Above.Visibility = Visibility.Visible;
                    mnuDataLabels_Below.Visibility = Visibility.Visible;
                    mnuDataLabels_BestFit.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Center.Visibility = Visibility.Visible;
                    mnuDataLabels_Show.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideBase.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Left.Visibility = Visibility.Visible;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    mnuDataLabels_OutsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Right.Visibility = Visibility.Visible;
                    mnuDataLabels_Top.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = Visibility.Collapsed;

                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    // None, DropLines, SeriesLines and HighLowLines are listed, although mnuLines
                    // is disabled for this family.
                    mnuLines_None.Visibility = Visibility.Visible;
                    mnuLines_DropLines.Visibility = Visibility.Visible;
                    mnuLines_SeriesLines.Visibility = Visibility.Visible;
                    mnuLines_HighLowLines.Visibility = Visibility.Visible;
                    mnuLines_DropHighLowLines.Visibility = Visibility.Collapsed;

                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // Covers the stock types. Every top-level item is enabled and visible, and this is
                // the only branch that lists DropHighLowLines.
                case ChartType.StockHLC:
                case ChartType.StockOHLC:
                case ChartType.StockVHLC:
                case ChartType.StockVOHLC:
                    // Only StockHLC and StockOHLC collapse the secondary axis and axis-title items
                    // here. StockVHLC and StockVOHLC skip this, and the rest of the branch never
                    // assigns those four items. For those two types the outcome depends on the
                    // earlier state and on the secondary-axis check after the switch.
                    if (type == ChartType.StockHLC || type == ChartType.StockOHLC)
                    {
                        mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                        mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;
                        mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                        mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;
                    }

                    // All eleven items are enabled for stock charts. Only this branch, the
                    // sunburst/treemap branch and the histogram-family branch enable them all.
                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    mnuDataTable.IsEnabled = true;
                    mnuErrorBars.IsEnabled = true;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    mnuLines.IsEnabled = true;
                    mnuTrendline.IsEnabled = true;
                    mnuUpDownBars.IsEnabled = true;

                    mnuAxes.Visibility = Visibility.Visible;
                    mnuAxisTitles.Visibility = Visibility.Visible;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Visible;
                    mnuErrorBars.Visibility = Visibility.Visible;
                    mnuGridlines.Visibility = Visibility.Visible;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Visible;
                    mnuTrendline.Visibility = Visibility.Visible;
                    mnuUpDownBars.Visibility = Visibility.Visible;

                    // This branch assigns only the primary axis and title entries. The secondary
                    // entries are handled by the if above or by the check after the switch.
                    mnuAxes_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;

                    mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;

                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    mnuDataLabels_Above.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Below.Visibility = Visibility.Collapsed;
                    mnuDataLabels_BestFit.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Center.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Show.Visibility = Visibility.Visible;
                    mnuDataLabels_InsideBase.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Left.Visibility = Visibility.Collapsed;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    mnuDataLabels_OutsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Right.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Top.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = Visibility.Collapsed;

                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    // The stock Lines list is None, DropLines, HighLowLines and DropHighLowLines.
                    // SeriesLines is collapsed.
                    mnuLines_None.Visibility = Visibility.Visible;
                    mnuLines_DropLines.Visibility = Visibility.Visible;
                    mnuLines_SeriesLines.Visibility = Visibility.Collapsed;
                    mnuLines_HighLowLines.Visibility = Visibility.Visible;
                    // DropHighLowLines is made visible only in this branch. Every other table
                    // branch collapses it.
                    mnuLines_DropHighLowLines.Visibility = Visibility.Visible;

                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // Covers the radar types. Axes stays visible but offers only the primary vertical
                // entry. AxisTitles and ErrorBars are collapsed. DataTable, Lines, Trendline and
                // UpDownBars are disabled, and the labels are Show and None.
                case ChartType.Radar:
                case ChartType.RadarFilled:
                case ChartType.RadarMarkers:
                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    mnuDataTable.IsEnabled = false;
                    mnuErrorBars.IsEnabled = true;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    mnuLines.IsEnabled = false;
                    mnuTrendline.IsEnabled = false;
                    mnuUpDownBars.IsEnabled = false;

                    // AxisTitles and ErrorBars are collapsed for radar while Axes and Gridlines
                    // remain. DataTable, Lines, Trendline and UpDownBars stay visible but
                    // disabled.
                    mnuAxes.Visibility = Visibility.Visible;
                    mnuAxisTitles.Visibility = Visibility.Collapsed;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Visible;
                    mnuErrorBars.Visibility = Visibility.Collapsed;
                    mnuGridlines.Visibility = Visibility.Visible;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Visible;
                    mnuTrendline.Visibility = Visibility.Visible;
                    mnuUpDownBars.Visibility = Visibility.Visible;

                    // The primary horizontal axis entry is hidden for radar. The primary vertical
                    // entry is the only axis choice shown, and the secondary ones are collapsed.
                    mnuAxes_PrimaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;

                    // Both primary axis-title sub-items are set Visible even though mnuAxisTitles
                    // itself is collapsed for radar above.
                    mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    mnuDataLabels_Above.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Below.Visibility = Visibility.Collapsed;
                    mnuDataLabels_BestFit.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Center.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Show.Visibility = Visibility.Visible;
                    mnuDataLabels_InsideBase.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Left.Visibility = Visibility.Collapsed;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    mnuDataLabels_OutsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Right.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Top.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = Visibility.Collapsed;

                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    mnuLines_None.Visibility = Visibility.Visible;
                    mnuLines_DropLines.Visibility = Visibility.Visible;
                    mnuLines_SeriesLines.Visibility = Visibility.Visible;
                    mnuLines_HighLowLines.Visibility = Visibility.Visible;
                    mnuLines_DropHighLowLines.Visibility = Visibility.Collapsed;

                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // Covers sunburst and treemap. Every item is enabled, but only ChartTitle,
                // DataLabels and Legend stay visible.
                case ChartType.Sunburst:
                case ChartType.Treemap:
                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    mnuDataTable.IsEnabled = true;
                    mnuErrorBars.IsEnabled = true;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    mnuLines.IsEnabled = true;
                    mnuTrendline.IsEnabled = true;
                    mnuUpDownBars.IsEnabled = true;

                    // Here Visibility, not IsEnabled, does the hiding. Everything was enabled
                    // above, and eight of the eleven items are now collapsed.
                    mnuAxes.Visibility = Visibility.Collapsed;
                    mnuAxisTitles.Visibility = Visibility.Collapsed;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Collapsed;
                    mnuErrorBars.Visibility = Visibility.Collapsed;
                    mnuGridlines.Visibility = Visibility.Collapsed;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Collapsed;
                    mnuTrendline.Visibility = Visibility.Collapsed;
                    mnuUpDownBars.Visibility = Visibility.Collapsed;

                    mnuAxes_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    mnuDataLabels_Above.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Below.Visibility = Visibility.Collapsed;
                    mnuDataLabels_BestFit.Visibility = Visibility.Collapsed;
                    // These two lines split the pair. Sunburst offers Center and None, and Treemap
                    // offers Show and None. Example: for Treemap the Center test is false and the
                    // Show test is true.
                    mnuDataLabels_Center.Visibility = type == ChartType.Sunburst ? Visibility.Visible : Visibility.Collapsed;
                    mnuDataLabels_Show.Visibility = type == ChartType.Treemap ? Visibility.Visible : Visibility.Collapsed;
                    mnuDataLabels_InsideBase.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Left.Visibility = Visibility.Collapsed;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    mnuDataLabels_OutsideEnd.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Right.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Top.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = Visibility.Collapsed;

                    // Sub-items of collapsed parents such as DataTable, Lines and Trendline are
                    // still written as Visible, matching the other branches.
                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    mnuLines_None.Visibility = Visibility.Visible;
                    mnuLines_DropLines.Visibility = Visibility.Visible;
                    mnuLines_SeriesLines.Visibility = Visibility.Visible;
                    mnuLines_HighLowLines.Visibility = Visibility.Visible;
                    mnuLines_DropHighLowLines.Visibility = Visibility.Collapsed;

                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // Histogram, Pareto, Waterfall, BoxWhisker and Funnel share this branch, with
                // flags for the two types that differ. Every item is enabled, but DataTable,
                // ErrorBars, Lines, Trendline and UpDownBars are collapsed.
                case ChartType.Histogram:
                case ChartType.Pareto:
                case ChartType.Waterfall:
                case ChartType.BoxWhisker:
                case ChartType.Funnel:
                    // The two flags control the gridlines, the primary horizontal axis and title
                    // entries, and which data-label positions appear. Histogram, Pareto and
                    // Waterfall leave both flags false.
                    bool isBoxWhisker = type == ChartType.BoxWhisker;
                    bool isFunnel = type == ChartType.Funnel;

                    mnuAxes.IsEnabled = true;
                    mnuAxisTitles.IsEnabled = true;
                    mnuChartTitle.IsEnabled = true;
                    mnuDataLabels.IsEnabled = true;
                    mnuDataTable.IsEnabled = true;
                    mnuErrorBars.IsEnabled = true;
                    mnuGridlines.IsEnabled = true;
                    mnuLegend.IsEnabled = true;
                    mnuLines.IsEnabled = true;
                    mnuTrendline.IsEnabled = true;
                    mnuUpDownBars.IsEnabled = true;

                    mnuAxes.Visibility = Visibility.Visible;
                    mnuAxisTitles.Visibility = Visibility.Visible;
                    mnuChartTitle.Visibility = Visibility.Visible;
                    mnuDataLabels.Visibility = Visibility.Visible;
                    mnuDataTable.Visibility = Visibility.Collapsed;
                    mnuErrorBars.Visibility = Visibility.Collapsed;
                    // Funnel hides Gridlines; the other four types show them.
                    mnuGridlines.Visibility = isFunnel ? Visibility.Collapsed : Visibility.Visible;
                    mnuLegend.Visibility = Visibility.Visible;
                    mnuLines.Visibility = Visibility.Collapsed;
                    mnuTrendline.Visibility = Visibility.Collapsed;
                    mnuUpDownBars.Visibility = Visibility.Collapsed;

                    // Funnel also loses the primary horizontal axis and axis-title entries,
                    // leaving only the primary vertical ones.
                    mnuAxes_PrimaryHorizontal.Visibility = isFunnel ? Visibility.Collapsed : Visibility.Visible;
                    mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuAxisTitles_PrimaryHorizontal.Visibility = isFunnel ? Visibility.Collapsed : Visibility.Visible;
                    mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
                    mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                    mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;

                    mnuChartTitle_None.Visibility = Visibility.Visible;
                    mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
                    mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

                    mnuDataLabels_Above.Visibility = Visibility.Collapsed;
                    mnuDataLabels_Below.Visibility = Visibility.Collapsed;
                    mnuDataLabels_BestFit.Visibility = Visibility.Collapsed;
                    // The label sets follow from the flags. BoxWhisker gives Left, Right, Top,
                    // Bottom and None. Funnel gives Center and None. Histogram, Pareto and
                    // Waterfall give Center, InsideBase, InsideEnd, OutsideEnd and None.
                    mnuDataLabels_Center.Visibility = isBoxWhisker ? Visibility.Collapsed : Visibility.Visible;
                    mnuDataLabels_Show.Visibility = Visibility.Collapsed;
                    mnuDataLabels_InsideBase.Visibility = isBoxWhisker || isFunnel ? Visibility.Collapsed : Visibility.Visible;
                    mnuDataLabels_InsideEnd.Visibility = isBoxWhisker || isFunnel ? Visibility.Collapsed : Visibility.Visible;
                    // Top and Bottom are shown for no other type in this switch. Left and Right
                    // also appear for line, bubble and scatter types.
                    mnuDataLabels_Left.Visibility = isBoxWhisker ? Visibility.Visible : Visibility.Collapsed;
                    mnuDataLabels_None.Visibility = Visibility.Visible;
                    mnuDataLabels_OutsideEnd.Visibility = isBoxWhisker || isFunnel ? Visibility.Collapsed : Visibility.Visible;
                    mnuDataLabels_Right.Visibility = isBoxWhisker ? Visibility.Visible : Visibility.Collapsed;
                    mnuDataLabels_Top.Visibility = isBoxWhisker ? Visibility.Visible : Visibility.Collapsed;
                    mnuDataLabels_Bottom.Visibility = isBoxWhisker ? Visibility.Visible : Visibility.Collapsed;

                    mnuDataTable_None.Visibility = Visibility.Visible;
                    mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
                    mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

                    mnuErrorBars_None.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardError.Visibility = Visibility.Visible;
                    mnuErrorBars_Percentage.Visibility = Visibility.Visible;
                    mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

                    mnuLegend_None.Visibility = Visibility.Visible;
                    mnuLegend_Right.Visibility = Visibility.Visible;
                    mnuLegend_Top.Visibility = Visibility.Visible;
                    mnuLegend_Left.Visibility = Visibility.Visible;
                    mnuLegend_Bottom.Visibility = Visibility.Visible;

                    mnuLines_None.Visibility = Visibility.Visible;
                    mnuLines_DropLines.Visibility = Visibility.Visible;
                    mnuLines_SeriesLines.Visibility = Visibility.Visible;
                    mnuLines_HighLowLines.Visibility = Visibility.Visible;
                    mnuLines_DropHighLowLines.Visibility = Visibility.Collapsed;

                    mnuTrendline_None.Visibility = Visibility.Visible;
                    mnuTrendline_Linear.Visibility = Visibility.Visible;
                    mnuTrendline_Exponential.Visibility = Visibility.Visible;
                    mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
                    mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

                    mnuUpDownBars_None.Visibility = Visibility.Visible;
                    mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
                    break;

                // Combo charts skip the tables and are set up by UpdateChartElementMenus. The
                // "_More" collapse and ResetMenuItems have already run, and the secondary-axis
                // check after the switch still applies.
                case ChartType.Combo:
                    UpdateChartElementMenus();
                    break;

                // Unlisted chart types change nothing in the switch. They keep the state from
                // ResetMenuItems, the "_More" collapse and earlier calls, subject to the
                // secondary-axis check below.
                default:
                    break;
            }

            // Runs for every chart type after the switch, so it overrides whatever a branch or
            // UpdateChartElementMenus set for the four secondary entries. A null result from the
            // indexer is treated as "no secondary value axis", and then all four are collapsed.
            // When such an axis exists, nothing here touches them, and they keep what the switch
            // assigned. That is collapsed in each table branch except the StockVHLC and StockVOHLC
            // path.
            if (chart.Axes[AxisType.Value, AxisGroup.Secondary] == null)
            {
                mnuAxes_SecondaryVertical.Visibility = Visibility.Collapsed;
                mnuAxes_SecondaryHorizontal.Visibility = Visibility.Collapsed;
                mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Collapsed;
                mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Collapsed;
            }
        }
    }
}
