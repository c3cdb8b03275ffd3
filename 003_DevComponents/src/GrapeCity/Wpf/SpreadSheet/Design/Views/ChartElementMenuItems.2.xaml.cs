/*
 * Part of a WPF user control holding the "add chart element" menu for the workbook's active chart,
 * whose named menu items become fields once the IComponentConnector connection has run. It fills
 * every item's header from localized resources, tags the legend items with chart Position values,
 * and attaches one shared click handler that turns the clicked item's tag into a legend command
 * run through the workbook's command manager. The three Update...MenuChecks methods have
 * routed-event handler signatures but ignore sender and e. They read the current state of
 * Spread.Workbook.ActiveChart and set IsChecked on the axis title, legend and chart title items so
 * the menu matches the chart.
 */
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Design;
using GrapeCity.Spreadsheet.Charts;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    internal partial class ChartElementMenuItems : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
		/// <summary>
		/// Looks up each header by resource key through ResourceHelper.GetMessage, always passing
		/// false as the second argument. Keys are shared where the wording is the same: the generic
		/// "None" key labels eight items, the axis direction keys label both the Axes and
		/// AxisTitles submenus, and the generic Left/Right keys serve both the legend and the
		/// mnuDataLabels_Left/Right items. The fields are null until the component connection
		/// assigns them, so this must run after that point or the first assignment throws a
		/// NullReferenceException.
		/// </summary>
		private void InitializeMenuHeaders()
        {
            this.mnuAxes.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Axes", false);
            this.mnuAxes_PrimaryHorizontal.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_PrimaryHorizontal", false);
            this.mnuAxes_PrimaryVertical.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_PrimaryVertical", false);
            this.mnuAxes_Depth.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Depth", false);
            this.mnuAxes_SecondaryHorizontal.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_SecondaryHorizontal", false);
            this.mnuAxes_SecondaryVertical.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_SecondaryVertical", false);
            this.mnuAxes_More.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Axes_More", false);
            this.mnuAxisTitles.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_AxisTitles", false);
            this.mnuAxisTitles_PrimaryHorizontal.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_PrimaryHorizontal", false);
            this.mnuAxisTitles_PrimaryVertical.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_PrimaryVertical", false);
            this.mnuAxisTitles_Depth.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Depth", false);
            this.mnuAxisTitles_SecondaryHorizontal.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_SecondaryHorizontal", false);
            this.mnuAxisTitles_SecondaryVertical.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_SecondaryVertical", false);
            this.mnuAxisTitles_More.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_AxisTitles_More", false);
            this.mnuChartTitle.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_ChartTitle", false);
            this.mnuChartTitle_None.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_None", false);
            this.mnuChartTitle_AboveChart.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_ChartTitle_AboveChart", false);
            this.mnuChartTitle_CenteredOverlay.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_ChartTitle_CenteredOverlay", false);
            this.mnuChartTitle_More.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_ChartTitle_More", false);
            this.mnuDataLabels.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels", false);
            this.mnuDataLabels_None.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_None", false);
            this.mnuDataLabels_Center.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Center", false);
            this.mnuDataLabels_Above.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels_Above", false);
            this.mnuDataLabels_Below.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels_Below", false);
            this.mnuDataLabels_InsideEnd.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels_InsideEnd", false);
            this.mnuDataLabels_InsideBase.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels_InsideBase", false);
            this.mnuDataLabels_OutsideEnd.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels_OutsideEnd", false);
            this.mnuDataLabels_DataCallout.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels_DataCallout", false);
            this.mnuDataLabels_BestFit.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels_BestFit", false);
            this.mnuDataLabels_More.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels_More", false);
            this.mnuDataLabels_Top.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels_Top", false);
            this.mnuDataLabels_Bottom.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels_Bottom", false);
            this.mnuDataLabels_Show.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataLabels_Show", false);
            this.mnuDataTable.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataTable", false);
            this.mnuDataTable_None.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_None", false);
            this.mnuDataLabels_Left.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Left", false);
            this.mnuDataLabels_Right.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Right", false);
            this.mnuDataTable_WithLegendKeys.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataTable_WithLegendKeys", false);
            this.mnuDataTable_NoLegendKeys.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataTable_NoLegendKeys", false);
            this.mnuDataTable_More.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_DataTable_More", false);
            this.mnuErrorBars.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_ErrorBars", false);
            this.mnuErrorBars_None.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_None", false);
            this.mnuErrorBars_StandardError.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_ErrorBars_StandardError", false);
            this.mnuErrorBars_Percentage.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_ErrorBars_Percentage", false);
            this.mnuErrorBars_StandardDeviation.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_ErrorBars_StandardDeviation", false);
            this.mnuErrorBars_More.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_ErrorBars_More", false);
            this.mnuGridlines.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Gridlines", false);
            this.mnuGridlines_PrimaryMajorHorizontal.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Gridlines_PrimaryMajorHorizontal", false);
            this.mnuGridlines_PrimaryMajorVertical.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Gridlines_PrimaryMajorVertical", false);
            this.mnuGridlines_PrimaryMinorHorizontal.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Gridlines_PrimaryMinorHorizontal", false);
            this.mnuGridlines_PrimaryMinorVertical.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Gridlines_PrimaryMinorVertical", false);
            this.mnuGridlines_SecondaryMajorHorizontal.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Gridlines_SecondaryMajorHorizontal", false);
            this.mnuGridlines_SecondaryMajorVertical.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Gridlines_SecondaryMajorVertical", false);
            this.mnuGridlines_SecondaryMinorHorizontal.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Gridlines_SecondaryMinorHorizontal", false);
            this.mnuGridlines_SecondaryMinorVertical.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Gridlines_SecondaryMinorVertical", false);
            this.mnuGridlines_DepthMajor.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Gridlines_DepthMajor", false);
            this.mnuGridlines_DepthMinor.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Gridlines_DepthMinor", false);
            this.mnuLegend.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Legend", false);
            this.mnuLegend_None.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_None", false);
            this.mnuLegend_Right.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Right", false);
            this.mnuLegend_Top.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Top", false);
            this.mnuLegend_Left.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Left", false);
            this.mnuLegend_Bottom.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Bottom", false);
            this.mnuLines.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Lines", false);
            this.mnuLines_None.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_None", false);
            this.mnuLines_DropLines.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Lines_DropLines", false);
            this.mnuLines_SeriesLines.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_SeriesLines", false);
            this.mnuLines_HighLowLines.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Lines_HighLowLines", false);
            this.mnuLines_DropHighLowLines.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Lines_DropHighLowLines", false);
            this.mnuTrendline.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Trendline", false);
            this.mnuTrendline_None.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_None", false);
            this.mnuTrendline_Linear.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Trendline_Linear", false);
            this.mnuTrendline_Exponential.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Trendline_Exponential", false);
            this.mnuTrendline_LinearForecast.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Trendline_LinearForecast", false);
            this.mnuTrendline_MovingAverage.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Trendline_MovingAverage", false);
            this.mnuTrendline_More.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_Trendline_More", false);
            this.mnuUpDownBars.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_UpDownBars", false);
            this.mnuUpDownBars_None.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_None", false);
            // The inner item reuses the exact key of its parent menu, so both show the same text.
            this.mnuUpDownBars_UpDownBars.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_UpDownBars", false);
            this.mnuUpDownBars_More.Header = ResourceHelper.GetMessage("Ribbon_ChartDesign_ChartLayouts_AddChartElement_UpDownBars_More", false);

        }
    
        /// <summary>
        /// Gives each legend item a Position tag and subscribes OnLegendMenuItemClick to every
        /// child of mnuLegend. Tags must be set before any click, because the handler unboxes Tag.
        /// Running this method twice subscribes the handler twice, so one click would then build
        /// and execute the legend command twice.
        /// </summary>
        private void WireLegendMenuItems()
        {
            // The None item carries -1 cast to Position; C# allows an enum to hold a value with no
            // named member. This value is handed unchanged to AddChartElementLegend when None is
            // clicked.
            mnuLegend_None.Tag = (GrapeCity.Spreadsheet.Charts.Position)(-1);
            mnuLegend_Bottom.Tag = GrapeCity.Spreadsheet.Charts.Position.Bottom;
            mnuLegend_Right.Tag = GrapeCity.Spreadsheet.Charts.Position.Right;
            mnuLegend_Left.Tag = GrapeCity.Spreadsheet.Charts.Position.Left;
            mnuLegend_Top.Tag = GrapeCity.Spreadsheet.Charts.Position.Top;
            // Every child of mnuLegend is cast to Fluent.MenuItem, so any other kind of child,
            // such as a separator, throws InvalidCastException here. Every child also gets the
            // handler, so a child without a Position tag would fail in the handler when its Tag is
            // unboxed.
            for (int i = 0; i < mnuLegend.Items.Count; i++)
            {
                Fluent.MenuItem item = (Fluent.MenuItem)mnuLegend.Items[i];
                item.Click += OnLegendMenuItemClick;
            }
        }

        /// <summary>
        /// Does nothing when the workbook has no active chart. Otherwise it unboxes the clicked
        /// item's Position tag and builds the command with ChartCommand.AddChartElementLegend. It
        /// then executes the command through the workbook set's CommandManager rather than changing
        /// the legend directly; the trailing true is passed as given.
        /// </summary>
        private void OnLegendMenuItemClick(object sender, System.Windows.RoutedEventArgs e)
        {
            var chart = Spread.Workbook.ActiveChart;
            if (chart != null)
            {
                var menu = (Fluent.MenuItem)sender;
                var position = (GrapeCity.Spreadsheet.Charts.Position)menu.Tag;
                var command = GrapeCity.Spreadsheet.Charts.ChartCommand.AddChartElementLegend(chart, position);
                Spread.Workbook.WorkbookSet.CommandManager.Execute(command, Spread.Workbook, true);
            }
        }

        /// <summary>
        /// The active chart is read with an "as" cast, so a chart that is not a ChartObject gives
        /// null and the method changes nothing. The method also stops when the chart has no axes.
        /// In both cases the items keep whatever check state they had before.
        /// </summary>
        private void UpdateAxisTitleMenuChecks(object sender, System.Windows.RoutedEventArgs e)
        {
            var chartObj = Spread.Workbook.ActiveChart as GrapeCity.Spreadsheet.Charts.ChartObject;
            // Only visible items are refreshed; hidden items keep a stale IsChecked value. That
            // cannot show, since they are not displayed.
            if (chartObj != null && chartObj.Chart.Axes.Count > 0)
            {
                // PrimaryVertical
                if (mnuAxisTitles_PrimaryVertical.Visibility == System.Windows.Visibility.Visible)
                {
                    // HasTitle takes the axis group and two flags. In the five calls below, the
                    // first flag is true for the vertical and depth items and false for the
                    // horizontal ones. The second flag is true only for the depth item.
                    mnuAxisTitles_PrimaryVertical.IsChecked = ChartOrientationHelper.HasTitle(chartObj, AxisGroup.Primary, true, false);
                }

                // SecondaryVertical
                if (mnuAxisTitles_SecondaryVertical.Visibility == System.Windows.Visibility.Visible)
                {
                    mnuAxisTitles_SecondaryVertical.IsChecked = ChartOrientationHelper.HasTitle(chartObj, AxisGroup.Secondary, true, false);
                }

                // PrimaryHorizontal
                if (mnuAxisTitles_PrimaryHorizontal.Visibility == System.Windows.Visibility.Visible)
                {
                    mnuAxisTitles_PrimaryHorizontal.IsChecked = ChartOrientationHelper.HasTitle(chartObj, AxisGroup.Primary, false, false);
                }

                // SecondaryHorizontal
                if (mnuAxisTitles_SecondaryHorizontal.Visibility == System.Windows.Visibility.Visible)
                {
                    mnuAxisTitles_SecondaryHorizontal.IsChecked = ChartOrientationHelper.HasTitle(chartObj, AxisGroup.Secondary, false, false);
                }

                // Depth
                if (mnuAxisTitles_Depth.Visibility == System.Windows.Visibility.Visible)
                {
                    // Depth is queried with the Primary group and both flags set, which separates
                    // it from PrimaryVertical (Primary, true, false).
                    mnuAxisTitles_Depth.IsChecked = ChartOrientationHelper.HasTitle(chartObj, AxisGroup.Primary, true, true);
                }

            }
        }

        /// <summary>
        /// Unlike the axis title method, this does not check for a missing active chart, so it
        /// requires one; a null ActiveChart throws at chart.Legend. Items are first cleared so that
        /// at most one ends up checked.
        /// </summary>
        private void UpdateLegendMenuChecks(object sender, System.Windows.RoutedEventArgs e)
        {
            var chart = Spread.Workbook.ActiveChart;
            // The same Fluent.MenuItem cast as in WireLegendMenuItems applies, so every child of
            // mnuLegend must be a menu item.
            for (int i = 0; i < mnuLegend.Items.Count; i++)
            {
                var item = (Fluent.MenuItem)mnuLegend.Items[i];
                item.IsChecked = false;
            }
            // A chart without a legend object is shown as None. This is the state the None item's
            // tag of -1 is passed to the command to request.
            if (chart.Legend == null)
            {
                mnuLegend_None.IsChecked = true;
            }
            else
            {
                // State is read as a LegendPosition value, while clicks send Position tags. Only
                // the four edge positions map to an item; any other value reaches the default
                // branch and leaves every legend item unchecked after the clearing loop.
                switch (chart.Legend.Position)
                {
                    case GrapeCity.Spreadsheet.Charts.LegendPosition.Left:
                        mnuLegend_Left.IsChecked = true;
                        break;
                    case GrapeCity.Spreadsheet.Charts.LegendPosition.Right:
                        mnuLegend_Right.IsChecked = true;
                        break;
                    case GrapeCity.Spreadsheet.Charts.LegendPosition.Top:
                        mnuLegend_Top.IsChecked = true;
                        break;
                    case GrapeCity.Spreadsheet.Charts.LegendPosition.Bottom:
                        mnuLegend_Bottom.IsChecked = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Like the legend method, this requires an active chart and dereferences it without a null
        /// check. Each branch sets all three items explicitly, so no clearing pass is needed;
        /// mnuChartTitle_More is never touched.
        /// </summary>
        private void UpdateChartTitleMenuChecks(object sender, System.Windows.RoutedEventArgs e)
        {
            var chart = Spread.Workbook.ActiveChart;
            // No ChartTitle object means the None item is checked and both placement items are
            // cleared.
            if (chart.ChartTitle == null)
            {
                mnuChartTitle_None.IsChecked = true;
                mnuChartTitle_AboveChart.IsChecked = false;
                mnuChartTitle_CenteredOverlay.IsChecked = false;
            }
            else
            {
                mnuChartTitle_None.IsChecked = false;
                // The two placement items are exact opposites, driven by IncludeInLayout. For
                // example, IncludeInLayout false gives overlay true, so CenteredOverlay is checked
                // and AboveChart is cleared. IncludeInLayout true gives the reverse, with
                // AboveChart checked.
                var overlay = !chart.ChartTitle.IncludeInLayout;
                mnuChartTitle_AboveChart.IsChecked = !overlay;
                mnuChartTitle_CenteredOverlay.IsChecked = overlay;
            }
        }
    }
}
