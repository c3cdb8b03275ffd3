/*
 * Builds the chart-element menu of the spreadsheet designer and, for its gridlines submenu, turns
 * menu clicks into commands on the active chart. The constructor keeps the sheet view, then loads
 * the XAML and sets up each submenu; the Spread property later uses that view to find the hosting
 * window's spread. Gridline items get tags once, at construction. When the submenu opens,
 * UpdateGridlineMenus shows, hides and checks items from the active chart's axes. A click reads
 * the tag back to pick axis group, major or minor and axis type, then runs the command through the
 * workbook set's command manager.
 */
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Commands;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System;
using GrapeCity.Spreadsheet.Exceptions;
using Fluent;
using GrapeCity.Spreadsheet.Charts.ChartEditor;
using NChart = GrapeCity.Spreadsheet.Charts;
using CG = GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    [DesignTimeVisible(false)]
    partial class ChartElementMenuItems : UserControl
    {
        /// <summary>
        /// Anchor used only to find the hosting window; it is kept as given, including null, and
        /// read each time Spread is accessed.
        /// </summary>
        private Control? _sheetView;

        /// <summary>
        /// Pack URI prefix pointing at the ChartDesign "AddChartElement" image folder in the
        /// SpreadsheetDesigner assembly.
        /// </summary>
        private const string ImageBaseUri = "pack://application:,,,/SpreadsheetDesigner;component\\Images\\Tabs\\ChartDesign\\ChartLayouts\\AddChartElement";

        /// <summary>
        /// Stores the sheet view before InitializeComponent, so the field is set before any submenu
        /// setup below runs, including setup that may reach Spread.
        /// </summary>
        public ChartElementMenuItems(Control? sheetView)
        {
            this._sheetView = sheetView;
            this.InitializeComponent();

            // Each initializer works on named items that InitializeComponent has just created, so
            // all of them must run after it.
            this.InitializeMenuHeaders();
            this.WireLegendMenuItems();
            this.InitializeDataLabelsMenu();
            this.InitializeAxisTitlesMenu();
            this.InitializeChartTitleMenu();
            this.InitializeGridlineTags();
            this.InitializeLinesMenu();
            this.InitializeErrorBarsMenu();
        }

        /// <summary>
        /// Tags encode what a gridline item means: plane items get a (isPrimary, isMajor,
        /// isHorizontal) tuple, and depth items get a single bool, isMajor. OnGridlineItemClick
        /// tells the two shapes apart by type, so the tag types must stay exactly as written.
        /// </summary>
        private void InitializeGridlineTags()
        {
            // Primary Horizontal and Primary Vertical
            mnuGridlines_PrimaryMajorHorizontal.Tag = (true, true, true);
            mnuGridlines_PrimaryMajorVertical.Tag = (true, true, false);

            // Primary Horizontal and Primary Vertical
            mnuGridlines_PrimaryMinorHorizontal.Tag = (true, false, true);
            mnuGridlines_PrimaryMinorVertical.Tag = (true, false, false);

            // Secondary Horizontal and Secondary Vertical
            mnuGridlines_SecondaryMajorHorizontal.Tag = (false, true, true);
            mnuGridlines_SecondaryMajorVertical.Tag = (false, true, false);

            // Second Horizontal and Second Vertical
            mnuGridlines_SecondaryMinorHorizontal.Tag = (false, false, true);
            mnuGridlines_SecondaryMinorVertical.Tag = (false, false, false);

            // Depth Axis
            mnuGridlines_DepthMajor.Tag = true;
            mnuGridlines_DepthMinor.Tag = false;

            // Every child of mnuGridlines is cast to Fluent.MenuItem, so adding a child of another
            // type, such as a separator, would throw InvalidCastException here.
            for (int index = 0; index < mnuGridlines.Items.Count; index++)
            {
                Fluent.MenuItem item = (Fluent.MenuItem)mnuGridlines.Items[index];
                item.Click += OnGridlineItemClick;
            }
        }

        /// <summary>
        /// Syncs the gridline items with the active chart each time the submenu opens, so
        /// visibility and checked state reflect axes changed since the last opening.
        /// </summary>
        private void OnGridlinesMenuOpened(object sender, EventArgs e)
        {
            var chart = this.Spread.Workbook.ActiveChart;
            var chartType = chart.ChartType;

            switch (chartType)
            {
                // For these chart types, passing true makes UpdateGridlineMenus treat both
                // vertical axes as absent, so the four vertical items are collapsed whatever axes
                // the chart has.
                case ChartType.Bubble:
                case ChartType.BubbleThreeD:
                case ChartType.ThreeDCombination:
                    UpdateGridlineMenus(chart, true);
                    break;

                // All other chart types show an item pair only when the matching axis exists.
                default:
                    UpdateGridlineMenus(chart);
                    break;
            }

            // Refresh Gridlines Axes
            ((Fluent.MenuItem)sender).Items.Refresh();
        }

        /// <summary>
        /// Does nothing when no chart is active; otherwise it builds one gridlines command from the
        /// clicked item's tag and executes it.
        /// </summary>
        private void OnGridlineItemClick(object sender, RoutedEventArgs e)
        {
            var chart = this.Spread.Workbook.ActiveChart;
            if (chart is not null)
            {
                var menuItem = (Fluent.MenuItem)sender;
                // Orientation decides which axis type draws horizontal versus vertical gridlines;
                // it must match the mapping in UpdateGridlineMenus, or a click would change a
                // different axis than the one whose checked state the item shows.
                var isHorizontalChart = global::ChartOrientationHelper.IsHorizontal((ChartObject)Spread.Workbook.ActiveChart);
                Command command;

                // A bare bool tag marks a depth item, as set in InitializeGridlineTags; every
                // other item holds the three-flag tuple.
                if (menuItem.Tag is bool)
                {
                    bool isMajor = (bool)menuItem.Tag;
                    command = NChart.ChartCommand.AddGridlinesCommand(chart, true, isMajor, AxisType.Depth);
                }
                else
                {
                    // The unboxing cast needs the exact tuple type (bool, bool, bool); any other
                    // tag throws InvalidCastException.
                    var (isPrimary, isMajor, isHorizontal) = ((bool, bool, bool))menuItem.Tag;
                    // Example: a chart that is not horizontal with tag (true, false, true),
                    // Primary Minor Horizontal, gives useCategory = !true = false, so the Value
                    // axis is used. A horizontal chart with the same tag gives true, so the
                    // Category axis is used.
                    bool useCategory = isHorizontalChart ? isHorizontal : !isHorizontal;
                    AxisType axisType = useCategory ? AxisType.Category : AxisType.Value;

                    command = NChart.ChartCommand.AddGridlinesCommand(chart, isPrimary, isMajor, axisType);
                }

                // Runs the command through the workbook set's command manager instead of changing
                // the chart directly.
                this.Spread.Workbook.WorkbookSet.CommandManager.Execute(command, this.Spread.Workbook, true);
            }
        }

        /// <summary>
        /// Runs the header setup again each time this handler fires, on top of the call made in the
        /// constructor.
        /// </summary>
        private void ConditionalFormatMenuItems_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeMenuHeaders();
        }

        /// <summary>
        /// Resolved on every access, not cached: it finds the window containing _sheetView, casts
        /// it with "as" to MainWindow and reads MainSpread. If the window is not a MainWindow, the
        /// member access on null throws.
        /// </summary>
        private BelnoRex Spread
        {
            get
            {
                return (Window.GetWindow(_sheetView) as MainWindow).MainSpread;
            }
        }

        /// <summary>
        /// Returns every top-level menu to enabled and visible, and every sub-item to visible,
        /// except the depth-axis items.
        /// </summary>
        private void ResetMenuItems()
        {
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

            mnuAxes_PrimaryHorizontal.Visibility = Visibility.Visible;
            mnuAxes_PrimaryVertical.Visibility = Visibility.Visible;
            mnuAxes_SecondaryHorizontal.Visibility = Visibility.Visible;
            mnuAxes_SecondaryVertical.Visibility = Visibility.Visible;
            // Depth items start collapsed; for gridlines, UpdateGridlineMenus shows them again
            // only when the chart has a primary depth axis.
            mnuAxes_Depth.Visibility = Visibility.Collapsed;

            mnuAxisTitles_PrimaryHorizontal.Visibility = Visibility.Visible;
            mnuAxisTitles_PrimaryVertical.Visibility = Visibility.Visible;
            mnuAxisTitles_SecondaryHorizontal.Visibility = Visibility.Visible;
            mnuAxisTitles_SecondaryVertical.Visibility = Visibility.Visible;
            mnuAxisTitles_Depth.Visibility = Visibility.Collapsed;

            mnuChartTitle_None.Visibility = Visibility.Visible;
            mnuChartTitle_AboveChart.Visibility = Visibility.Visible;
            mnuChartTitle_CenteredOverlay.Visibility = Visibility.Visible;

            mnuDataLabels_Above.Visibility = Visibility.Visible;
            mnuDataLabels_Below.Visibility = Visibility.Visible;
            mnuDataLabels_BestFit.Visibility = Visibility.Visible;
            mnuDataLabels_Center.Visibility = Visibility.Visible;
            mnuDataLabels_Show.Visibility = Visibility.Visible;
            mnuDataLabels_InsideBase.Visibility = Visibility.Visible;
            mnuDataLabels_InsideEnd.Visibility = Visibility.Visible;
            mnuDataLabels_Left.Visibility = Visibility.Visible;
            mnuDataLabels_None.Visibility = Visibility.Visible;
            mnuDataLabels_OutsideEnd.Visibility = Visibility.Visible;
            mnuDataLabels_Right.Visibility = Visibility.Visible;
            mnuDataLabels_Top.Visibility = Visibility.Visible;
            mnuDataLabels_Bottom.Visibility = Visibility.Visible;

            mnuDataTable_None.Visibility = Visibility.Visible;
            mnuDataTable_WithLegendKeys.Visibility = Visibility.Visible;
            mnuDataTable_NoLegendKeys.Visibility = Visibility.Visible;

            mnuErrorBars_None.Visibility = Visibility.Visible;
            mnuErrorBars_StandardError.Visibility = Visibility.Visible;
            mnuErrorBars_Percentage.Visibility = Visibility.Visible;
            mnuErrorBars_StandardDeviation.Visibility = Visibility.Visible;

            mnuGridlines_PrimaryMajorHorizontal.Visibility = Visibility.Visible;
            mnuGridlines_PrimaryMajorVertical.Visibility = Visibility.Visible;
            mnuGridlines_PrimaryMinorHorizontal.Visibility = Visibility.Visible;
            mnuGridlines_PrimaryMinorVertical.Visibility = Visibility.Visible;
            mnuGridlines_SecondaryMajorHorizontal.Visibility = Visibility.Visible;
            mnuGridlines_SecondaryMajorVertical.Visibility = Visibility.Visible;
            mnuGridlines_SecondaryMinorHorizontal.Visibility = Visibility.Visible;
            mnuGridlines_SecondaryMinorVertical.Visibility = Visibility.Visible;
            // Collapsed by default for the same reason as the depth axis items above.
            mnuGridlines_DepthMajor.Visibility = Visibility.Collapsed;
            mnuGridlines_DepthMinor.Visibility = Visibility.Collapsed;

            mnuLegend_None.Visibility = Visibility.Visible;
            mnuLegend_Right.Visibility = Visibility.Visible;
            mnuLegend_Top.Visibility = Visibility.Visible;
            mnuLegend_Left.Visibility = Visibility.Visible;
            mnuLegend_Bottom.Visibility = Visibility.Visible;

            mnuLines_None.Visibility = Visibility.Visible;
            mnuLines_DropLines.Visibility = Visibility.Visible;
            mnuLines_SeriesLines.Visibility = Visibility.Visible;
            mnuLines_HighLowLines.Visibility = Visibility.Visible;
            mnuLines_DropHighLowLines.Visibility = Visibility.Visible;

            mnuTrendline_None.Visibility = Visibility.Visible;
            mnuTrendline_Linear.Visibility = Visibility.Visible;
            mnuTrendline_Exponential.Visibility = Visibility.Visible;
            mnuTrendline_LinearForecast.Visibility = Visibility.Visible;
            mnuTrendline_MovingAverage.Visibility = Visibility.Visible;

            mnuUpDownBars_None.Visibility = Visibility.Visible;
            mnuUpDownBars_UpDownBars.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows each gridline item pair only when its axis exists and sets IsSelected from that
        /// axis's major and minor gridline flags. The hideVertical argument forces both vertical
        /// pairs to collapse.
        /// </summary>
        private void UpdateGridlineMenus(IChart chart, bool hideVertical = false)
        {
            var isHorizontalChart = global::ChartOrientationHelper.IsHorizontal((ChartObject)chart);

            // Vertical gridlines belong to the Category axis on a non-horizontal chart and to the
            // Value axis on a horizontal one, the same mapping OnGridlineItemClick uses when
            // applying a click.
            var primaryVertical = hideVertical ? null : chart.Axes[isHorizontalChart ? AxisType.Value : AxisType.Category, AxisGroup.Primary];
            var primaryHorizontal = chart.Axes[isHorizontalChart ? AxisType.Category : AxisType.Value, AxisGroup.Primary];

            var secondaryVertical = hideVertical ? null : chart.Axes[isHorizontalChart ? AxisType.Value : AxisType.Category, AxisGroup.Secondary];
            var secondaryHorizontal = chart.Axes[isHorizontalChart ? AxisType.Category : AxisType.Value, AxisGroup.Secondary];

            // Depth is looked up only in the primary group, matching the depth command sent by
            // OnGridlineItemClick.
            var depthAxis = chart.Axes[AxisType.Depth, AxisGroup.Primary];

            // Each block sets Visibility in both branches and IsSelected only when visible, so a
            // collapsed item keeps whatever checked state it had before.
            if (primaryVertical is not null)
            {
                mnuGridlines_PrimaryMajorVertical.Visibility = Visibility.Visible;
                mnuGridlines_PrimaryMinorVertical.Visibility = Visibility.Visible;

                mnuGridlines_PrimaryMajorVertical.IsSelected = primaryVertical.HasMajorGridlines;
                mnuGridlines_PrimaryMinorVertical.IsSelected = primaryVertical.HasMinorGridlines;
            }
            else
            {
                mnuGridlines_PrimaryMajorVertical.Visibility = Visibility.Collapsed;
                mnuGridlines_PrimaryMinorVertical.Visibility = Visibility.Collapsed;
            }

            if (primaryHorizontal is not null)
            {
                mnuGridlines_PrimaryMajorHorizontal.Visibility = Visibility.Visible;
                mnuGridlines_PrimaryMinorHorizontal.Visibility = Visibility.Visible;

                mnuGridlines_PrimaryMajorHorizontal.IsSelected = primaryHorizontal.HasMajorGridlines;
                mnuGridlines_PrimaryMinorHorizontal.IsSelected = primaryHorizontal.HasMinorGridlines;
            }
            else
            {
                mnuGridlines_PrimaryMajorHorizontal.Visibility = Visibility.Collapsed;
                mnuGridlines_PrimaryMinorHorizontal.Visibility = Visibility.Collapsed;
            }

            if (secondaryVertical is not null)
            {
                mnuGridlines_SecondaryMajorVertical.Visibility = Visibility.Visible;
                mnuGridlines_SecondaryMinorVertical.Visibility = Visibility.Visible;

                mnuGridlines_SecondaryMajorVertical.IsSelected = secondaryVertical.HasMajorGridlines;
                mnuGridlines_SecondaryMinorVertical.IsSelected = secondaryVertical.HasMinorGridlines;
            }
            else
            {
                mnuGridlines_SecondaryMajorVertical.Visibility = Visibility.Collapsed;
                mnuGridlines_SecondaryMinorVertical.Visibility = Visibility.Collapsed;
            }

            if (secondaryHorizontal is not null)
            {
                mnuGridlines_SecondaryMajorHorizontal.Visibility = Visibility.Visible;
                mnuGridlines_SecondaryMinorHorizontal.Visibility = Visibility.Visible;

                mnuGridlines_SecondaryMajorHorizontal.IsSelected = secondaryHorizontal.HasMajorGridlines;
                mnuGridlines_SecondaryMinorHorizontal.IsSelected = secondaryHorizontal.HasMinorGridlines;
            }
            else
            {
                mnuGridlines_SecondaryMajorHorizontal.Visibility = Visibility.Collapsed;
                mnuGridlines_SecondaryMinorHorizontal.Visibility = Visibility.Collapsed;
            }

            // The depth pair is shown for any chart with a primary depth axis, independent of
            // hideVertical.
            if (depthAxis is not null)
            {
                mnuGridlines_DepthMajor.Visibility = Visibility.Visible;
                mnuGridlines_DepthMinor.Visibility = Visibility.Visible;

                mnuGridlines_DepthMajor.IsSelected = depthAxis.HasMajorGridlines;
                mnuGridlines_DepthMinor.IsSelected = depthAxis.HasMinorGridlines;
            }
            else
            {
                mnuGridlines_DepthMajor.Visibility = Visibility.Collapsed;
                mnuGridlines_DepthMinor.Visibility = Visibility.Collapsed;
            }
        }
    }
}
