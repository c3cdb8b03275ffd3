/*
 * Builds the chart-elements menus for the workbook's active chart. The update methods hide or
 * disable entries the current chart type does not support and mark which data-label entry matches
 * the chart's current labels. The Initialize methods store on each menu item a Tag holding the
 * settings that item stands for, and attach one shared click handler per submenu. That handler
 * reads the Tag back, builds a chart command and runs it through the workbook set's command
 * manager. The Tag type set in each Initialize method must match the cast in its handler.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Drawing;
using System.Windows;
using Fluent;
using GrapeCity.Spreadsheet.Commands;
using MenuItem = Fluent.MenuItem;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    partial class ChartElementMenuItems : UserControl
    {
        /// <summary>
        /// The chart type comes from GetActiveChartType, so a combined chart is judged by its
        /// selected series or its first series. Items are only collapsed or disabled here; nothing
        /// in this method makes them visible or enabled again.
        /// </summary>
        private void UpdateChartElementMenus()
        {
            ChartType chartType = GetActiveChartType();
            // This is set for every chart type, before the switch, so the drop-plus-high-low entry
            // never shows after this method runs.
            mnuLines_DropHighLowLines.Visibility = System.Windows.Visibility.Collapsed;
            // ActiveChart is dereferenced without a null check here and in GetActiveChartType, so
            // an active chart must exist before this is called.
            IChart chart = this.Spread.Workbook.ActiveChart;
            // This check does not depend on the chart type, so any chart without axes loses the
            // axis, axis title and gridline menus, whatever its case below.
            if (chart.Axes.Count == 0)
            {
                mnuAxes.Visibility = System.Windows.Visibility.Collapsed;
                mnuAxisTitles.Visibility = System.Windows.Visibility.Collapsed;
                mnuGridlines.Visibility = System.Windows.Visibility.Collapsed;
            }
            // Chart types with no case leave the menus exactly as they were before this call.
            switch (chartType)
            {
                case ChartType.BarClustered:                       // Clustered bar/column chart
                case ChartType.ColumnClustered:
                    {
                        mnuUpDownBars.IsEnabled = false;
                        // Disabling the parent makes every line option unreachable, so its child
                        // items need no separate hiding in this case.
                        mnuLines.IsEnabled = false;

                        // Unlike the stacked case, OutsideEnd stays visible here, so a clustered
                        // chart keeps the outside-end label position.
                        mnuDataLabels_Show.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Top.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Right.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Left.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Bottom.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_BestFit.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Above.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Below.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
                // The Lines menu stays enabled here. With drop lines and high-low lines collapsed,
                // and drop-plus-high-low collapsed above, the None and SeriesLines entries remain.
                case ChartType.BarStacked:                         // Stacked bar/column chart
                case ChartType.BarStacked100:
                case ChartType.ColumnStacked:
                case ChartType.ColumnStacked100:
                    {
                        mnuTrendline.IsEnabled = false;
                        mnuUpDownBars.IsEnabled = false;
                        mnuLines_DropLines.Visibility = System.Windows.Visibility.Collapsed;
                        mnuLines_HighLowLines.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Show.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Top.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Right.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Left.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Bottom.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_BestFit.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Above.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Below.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_OutsideEnd.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
                case ChartType.Line:                               // Line chart
                case ChartType.LineMarkers:
                case ChartType.LineStacked:
                case ChartType.LineStacked100:
                case ChartType.LineMarkersStacked:
                case ChartType.LineMarkersStacked100:
                    {
                        // Only the plain Line and LineMarkers types keep the trendline entry;
                        // every stacked line variant disables it.
                        if (chartType != ChartType.Line && chartType != ChartType.LineMarkers)
                        {
                            mnuTrendline.IsEnabled = false;
                        }
                        // Drop lines and high-low lines stay available for line charts; only
                        // series lines are hidden.
                        mnuLines_SeriesLines.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Show.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Top.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Bottom.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_BestFit.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_InsideEnd.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_InsideBase.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_OutsideEnd.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
                case ChartType.XYScatter:                          // XY Scatter chart
                case ChartType.XYScatterLines:
                case ChartType.XYScatterLinesNoMarkers:
                case ChartType.XYScatterSmooth:
                case ChartType.XYScatterSmoothNoMarkers:
                    {
                        // Scatter charts lose the data table, lines and up/down bars entirely, but
                        // keep Left, Right, Center, Above and Below label positions.
                        mnuDataTable.IsEnabled = false;
                        mnuLines.IsEnabled = false;
                        mnuUpDownBars.IsEnabled = false;
                        mnuDataLabels_Show.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Top.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Bottom.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_BestFit.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_InsideEnd.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_InsideBase.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_OutsideEnd.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
                // Area charts keep the Lines menu with None and DropLines, while trendline and
                // up/down bars are disabled.
                case ChartType.Area:                               // Area chart
                case ChartType.AreaStacked:
                case ChartType.AreaStacked100:
                    {
                        mnuTrendline.IsEnabled = false;
                        mnuUpDownBars.IsEnabled = false;
                        mnuLines_SeriesLines.Visibility = System.Windows.Visibility.Collapsed;
                        mnuLines_HighLowLines.Visibility = System.Windows.Visibility.Collapsed;
                        // Show stays visible here, while every positional entry listed is
                        // collapsed.
                        mnuDataLabels_Top.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Right.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Left.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Bottom.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_BestFit.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Center.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Above.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Below.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_InsideEnd.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_InsideBase.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_OutsideEnd.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
                // Error bars are collapsed rather than disabled for these types. The Lines menu
                // stays enabled, and with drop and high-low lines collapsed, SeriesLines and None
                // remain.
                case ChartType.BarOfPie:                           // Pie of pie / bar of pie chart
                case ChartType.PieOfPie:
                    {
                        mnuDataTable.IsEnabled = false;
                        mnuErrorBars.Visibility = System.Windows.Visibility.Collapsed;
                        mnuTrendline.IsEnabled = false;
                        mnuUpDownBars.IsEnabled = false;
                        mnuLines_DropLines.Visibility = System.Windows.Visibility.Collapsed;
                        mnuLines_HighLowLines.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Show.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Above.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Below.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_InsideBase.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Left.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Right.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Top.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Bottom.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
                // Unlike pie-of-pie, a plain pie disables the whole Lines menu.
                case ChartType.Pie:                                // Pie chart
                case ChartType.PieExploded:
                    {
                        mnuDataTable.IsEnabled = false;
                        mnuErrorBars.Visibility = System.Windows.Visibility.Collapsed;
                        mnuTrendline.IsEnabled = false;
                        mnuLines.IsEnabled = false;
                        mnuUpDownBars.IsEnabled = false;
                        mnuDataLabels_Show.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Above.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Below.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_InsideBase.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Left.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Right.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Top.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Bottom.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
                // Radar and doughnut types share one block; the inner test applies the extra
                // axis-title rule to the radar types only.
                case ChartType.Radar:                              // Radar chart
                case ChartType.RadarFilled:
                case ChartType.RadarMarkers:
                case ChartType.Doughnut:                           // Doughnut chart
                case ChartType.DoughnutExploded:
                    {
                        if (chartType == ChartType.Radar || chartType == ChartType.RadarFilled || chartType == ChartType.RadarMarkers)
                        {
                            mnuAxisTitles.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        mnuDataTable.IsEnabled = false;
                        mnuErrorBars.Visibility = System.Windows.Visibility.Collapsed;
                        mnuTrendline.IsEnabled = false;
                        mnuLines.IsEnabled = false;
                        mnuUpDownBars.IsEnabled = false;
                        mnuDataLabels_Top.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Right.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Left.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Bottom.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_BestFit.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Center.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Above.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_Below.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_InsideEnd.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_InsideBase.Visibility = System.Windows.Visibility.Collapsed;
                        mnuDataLabels_OutsideEnd.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns the chart's own type, except for a combined MixCluster chart, where it uses the
        /// type reported by the selected element. It falls back to the first series of the first
        /// chart group when nothing is selected or the selection still reports MixCluster. For
        /// example, a combined clustered-column and line chart with a line series selected yields
        /// Line, so the line rules apply. The fallback indexes [0][0], so a combined chart needs at
        /// least one group with one series. The cast requires the active chart to be a ChartObject.
        /// </summary>
        private ChartType GetActiveChartType()
        {
            IChart chart = this.Spread.Workbook.ActiveChart;
            ChartObject co = (ChartObject)chart;
            ChartType chartType = chart.ChartType;
            if (chartType == ChartType.MixCluster)
            {
                if (co.SelectedElement == null)
                {
                    return chart.ChartGroups[0].Series[0].ChartType;
                }
                else
                {
                    chartType = co.SelectedElement.GetSelectedChartType();
                    if (chartType == ChartType.MixCluster)
                    {
                        return chart.ChartGroups[0].Series[0].ChartType;
                    }
                    else
                    {
                        return chartType;
                    }
                }
            }
            return chartType;
        }

        /// <summary>
        /// Each tag is a (seriesLines, dropLines, highLowLines) tuple, read back in that order by
        /// OnLinesMenuClick. Every child of mnuLines is cast to MenuItem, so a child of another
        /// type would throw. Calling this twice attaches the handler twice, and one click would
        /// then run the command twice.
        /// </summary>
        private void InitializeLinesMenu()
        {
            IChart chart = this.Spread.Workbook.ActiveChart;
            
            // None clears all three flags; DropHighLowLines sets both the drop and high-low flags
            // at once.
            mnuLines_None.Tag = (false, false, false); 
            mnuLines_HighLowLines.Tag = (false, false, true);
            mnuLines_DropLines.Tag = (false, true, false);
            mnuLines_SeriesLines.Tag = (true, false, false);
            mnuLines_DropHighLowLines.Tag = (false, true, true);

            for (int i = 0; i < mnuLines.Items.Count; i++)
            {
                MenuItem mi = (MenuItem)mnuLines.Items[i];
                mi.Click += OnLinesMenuClick;
            }
        }

        private void OnLinesMenuClick(object sender, RoutedEventArgs e)
        {
            IChart chart = this.Spread.Workbook.ActiveChart;
            MenuItem mi = (MenuItem)sender;
            // This unboxing cast needs a Tag of exactly ValueTuple<bool, bool, bool>; a null Tag
            // or any other type throws.
            var flag = (ValueTuple<bool, bool, bool>)mi.Tag;
            bool hideOrShowSeriesLine = flag.Item1;
            bool hideOrShowDropLine = flag.Item2;
            bool hideOrShowHiLoLine = flag.Item3;
            // All three flags go to the command together, as the full combination the clicked item
            // stands for.
            Command cmd = ChartCommand.AddChartElementLines(chart, hideOrShowSeriesLine, hideOrShowDropLine, hideOrShowHiLoLine);
            this.Spread.Workbook.WorkbookSet.CommandManager.Execute(cmd, this.Spread.Workbook, true);
        }

        /// <summary>
        /// The title tags are three states: null for None, false for AboveChart and true for
        /// CenteredOverlay. OnChartTitleMenuClick passes them unchanged as a bool?.
        /// </summary>
        private void InitializeChartTitleMenu()
        {
            IChart chart = this.Spread.Workbook.ActiveChart;
            mnuChartTitle_None.Tag = null;
            mnuChartTitle_AboveChart.Tag = false;
            mnuChartTitle_CenteredOverlay.Tag = true;
            // The "More" entry is collapsed, so only the three tagged entries can be clicked.
            mnuChartTitle_More.Visibility = Visibility.Collapsed;
            for (int i = 0; i < mnuChartTitle.Items.Count; i++)
            {
                MenuItem mi = (MenuItem)mnuChartTitle.Items[i];
                mi.Click += OnChartTitleMenuClick;
            }
        }

        private void OnChartTitleMenuClick(object sender, RoutedEventArgs e)
        {
            IChart chart = this.Spread.Workbook.ActiveChart;
            MenuItem mi = (MenuItem)sender;
            // Casting a null Tag to bool? gives null, and a boxed bool gives its value. Any other
            // Tag type throws InvalidCastException.
            Command command = ChartCommand.AddChartElementChartTitle(chart, (bool?)mi.Tag);
            this.Spread.Workbook.WorkbookSet.CommandManager.Execute(command, this.Spread.Workbook, true);
        }

        /// <summary>
        /// Clears every check mark, then checks the single entry matching the current label
        /// position. The position is read from the selected data point's label, from the selected
        /// series' labels, or from the first series of the first group. If nothing is selected and
        /// that first series hides its labels, the first menu item is checked instead.
        /// </summary>
        private void UpdateDataLabelsMenu()
        {
            IChart activeChart = this.Spread.Workbook.ActiveChart;
            for (int i = 0; i < mnuDataLabels.Items.Count; i++)
            {
                MenuItem mi = (MenuItem)mnuDataLabels.Items[i];
                mi.IsChecked = false;
            }
            // With no active chart, or a chart without groups or series, all entries are left
            // unchecked.
            if (activeChart != null)
            {
                IChartGroups chartGroups = activeChart.ChartGroups;
                int gi = chartGroups.Count;
                if (gi > 0)
                {
                    ISeriesCollection serieses = chartGroups[0].Series;
                    if (serieses.Count > 0)
                    {
                        ChartObject co = activeChart as ChartObject;
                        ChartHitTestResult hitTestResult = co.SelectedElement;
                        DataLabelPosition dp;
                        bool showDataLabel = false;
                        if (hitTestResult != null)
                        {
                            ISeries series = hitTestResult.Series;
                            if (series != null)
                            {
                                // A non-negative DataPointIndex means one point is selected, so
                                // that point's own label position is used. A negative index means
                                // the whole series is selected.
                                if (hitTestResult.DataPointIndex >= 0)
                                {
                                    dp = series.DataLabels[hitTestResult.DataPointIndex].Position;
                                    showDataLabel = series.Points[hitTestResult.DataPointIndex].ShowDataLabel;
                                }
                                else
                                {
                                    dp = series.DataLabels.Position;
                                    showDataLabel = series.ShowDataLabels;
                                }
                            }
                            else
                            {
                                // A selection that is not a series falls back to the first series'
                                // label position.
                                dp = serieses[0].DataLabels.Position;
                                showDataLabel = serieses[0].ShowDataLabels;
                            }
                        }
                        else
                        {
                            ISeries firstSeries = serieses[0];
                            showDataLabel = firstSeries.ShowDataLabels;
                            if (showDataLabel)
                            {
                                dp = serieses[0].DataLabels.Position;
                            }
                            else
                            {
                                // In this path the first item stands for labels being off.
                                // Returning early skips the position lookup, since there is no
                                // position to match.
                                if (mnuDataLabels.Items.Count > 0)
                                {
                                    ((MenuItem)mnuDataLabels.Items[0]).IsChecked = true;
                                }
                                return;
                            }
                        }
                        // dp is assigned on every path that reaches here, because the only path
                        // that leaves it unset returns above.
                        MenuItem mi = this.FindDataLabelMenuItem(dp);
                        if (mi != null)
                        {
                            mi.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first visible item, in Items order, whose tag position equals dp, or null.
        /// Above and Below share Top and Bottom, so visibility decides the match. On a line chart
        /// Top is collapsed, so a Top position checks Above; on a pie chart Above is collapsed, so
        /// Top is checked. Show and DataCallout both carry NotSet, so the earlier visible one wins.
        /// </summary>
        private MenuItem FindDataLabelMenuItem(DataLabelPosition dp)
        {
            for (int i = 0; i < mnuDataLabels.Items.Count; i++)
            {
                MenuItem mi = (MenuItem)mnuDataLabels.Items[i];
                // Every item's Tag must be a Tuple<DataLabelPosition, AutoShapeType> or null.
                // Items with a null tag are skipped, and any other Tag type throws.
                var tag = (Tuple<DataLabelPosition, AutoShapeType>)mi.Tag;
                if (mi.Visibility == Visibility.Visible && tag != null && tag.Item1 == dp)
                {
                    return mi;
                }
            }
            return null;
        }

        /// <summary>
        /// Each tag pairs a label position with a callout shape, and the click handler passes both
        /// to the add command. Above and Below reuse the Top and Bottom positions, so they cannot
        /// be told apart by position alone. An item left without a tag here deletes the data labels
        /// when clicked.
        /// </summary>
        private void InitializeDataLabelsMenu()
        {
            mnuDataLabels_Top.Tag = Tuple.Create(DataLabelPosition.Top, AutoShapeType.None);
            mnuDataLabels_Right.Tag = Tuple.Create(DataLabelPosition.Right, AutoShapeType.None);
            mnuDataLabels_Left.Tag = Tuple.Create(DataLabelPosition.Left, AutoShapeType.None);
            mnuDataLabels_Bottom.Tag = Tuple.Create(DataLabelPosition.Bottom, AutoShapeType.None);
            mnuDataLabels_BestFit.Tag = Tuple.Create(DataLabelPosition.BestFit, AutoShapeType.None);
            mnuDataLabels_Center.Tag = Tuple.Create(DataLabelPosition.Center, AutoShapeType.None);
            mnuDataLabels_Above.Tag = Tuple.Create(DataLabelPosition.Top, AutoShapeType.None);
            mnuDataLabels_Below.Tag = Tuple.Create(DataLabelPosition.Bottom, AutoShapeType.None);
            mnuDataLabels_InsideEnd.Tag = Tuple.Create(DataLabelPosition.InsideEnd, AutoShapeType.None);
            mnuDataLabels_InsideBase.Tag = Tuple.Create(DataLabelPosition.InsideBase, AutoShapeType.None);
            mnuDataLabels_OutsideEnd.Tag = Tuple.Create(DataLabelPosition.OutsideEnd, AutoShapeType.None);
            // The callout entry sets no position and asks for a rounded rectangular callout; Show
            // also sets no position and asks for no shape.
            mnuDataLabels_DataCallout.Tag = Tuple.Create(DataLabelPosition.NotSet, AutoShapeType.RoundedRectangularCallout);
            mnuDataLabels_Show.Tag = Tuple.Create(DataLabelPosition.NotSet, AutoShapeType.None);
            mnuDataLabels_More.Visibility = Visibility.Collapsed;
            for (int i = 0; i < mnuDataLabels.Items.Count; i++)
            {
                MenuItem mi = (MenuItem)mnuDataLabels.Items[i];
                mi.Click += OnDataLabelsMenuClick;
            }
        }

        private void OnDataLabelsMenuClick(object sender, RoutedEventArgs e)
        {
            IChart chart = this.Spread.Workbook.ActiveChart;
            if (chart != null)
            {
                MenuItem mi = (MenuItem)sender;
                var tag = (Tuple<DataLabelPosition, AutoShapeType>)mi.Tag;
                Command command;
                // A null tag marks the entry that removes labels, so every item not tagged in
                // InitializeDataLabelsMenu deletes them.
                if (tag == null)
                {
                    command = ChartCommand.DeleteChartDataLabel(chart);
                }
                else
                {
                    command = ChartCommand.AddChartElementDataLabel(chart, tag.Item1, tag.Item2);
                }
                this.Spread.Workbook.WorkbookSet.CommandManager.Execute(command, this.Spread.Workbook, true);
            }
        }

        /// <summary>
        /// Vertical entries map to the value axis, horizontal entries to the category axis and
        /// Depth to the series axis, each paired with its primary or secondary group.
        /// </summary>
        private void InitializeAxisTitlesMenu()
        {
            mnuAxisTitles_PrimaryVertical.Tag = (AxisType.Value, AxisGroup.Primary);
            mnuAxisTitles_SecondaryVertical.Tag = (AxisType.Value, AxisGroup.Secondary);
            mnuAxisTitles_SecondaryHorizontal.Tag = (AxisType.Category, AxisGroup.Secondary);
            mnuAxisTitles_PrimaryHorizontal.Tag = (AxisType.Category, AxisGroup.Primary);
            mnuAxisTitles_Depth.Tag =(AxisType.Series, AxisGroup.Primary);
            mnuAxisTitles_More.Visibility = Visibility.Collapsed;
            for (int i = 0; i < mnuAxisTitles.Items.Count; i++)
            {
                MenuItem mi = (MenuItem)mnuAxisTitles.Items[i];
                mi.Click += OnAxisTitlesMenuClick;
            }
            // This repeats the collapse done above, so "More" stays hidden however the loop ran.
            mnuAxisTitles_More.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Toggles the title of the axis the clicked item names, after correcting for charts whose
        /// orientation swaps the horizontal and vertical axes.
        /// </summary>
        private void OnAxisTitlesMenuClick(object sender, RoutedEventArgs e)
        {
            IChart chart = this.Spread.Workbook.ActiveChart;
            if (chart != null)
            {
                ChartObject co = (ChartObject)chart;
                MenuItem mi = (MenuItem)sender;
                var tag = ((AxisType, AxisGroup))mi.Tag;
                bool swapXY = ChartOrientationHelper.SwapsAxes(co);
                // On a swapped chart, the category and value types trade places so the item still
                // names the axis on screen. For example, PrimaryHorizontal (Category, Primary)
                // becomes (Value, Primary). The series (depth) axis is never swapped.
                AxisType at = (tag.Item1 == AxisType.Series || !swapXY) ? tag.Item1 :
                    (tag.Item1 == AxisType.Category ? AxisType.Value : AxisType.Category);
                var ag = tag.Item2;
                Command command = ChartCommand.ToggleAxisTitleElement(chart, at, ag);
                this.Spread.Workbook.WorkbookSet.CommandManager.Execute(command, this.Spread.Workbook, true);
            }
        }
    }

}
