/*
 * Holds the fields for a chart-element drop-down that is built in code, plus two overrides that
 * let it work without markup. The component connector does nothing, since there is no markup to
 * connect. A content change gives the control a default view model when it has no data context.
 * The drop-down inherits that context, so it always has something to bind to.
 */
namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// The drop-down and the menu items InitializeComponent builds in code.
    /// </summary>
    partial class ChartElementMenuItems
    {
        /// <summary>
        /// The menu is built in code, not from markup, so there are no connections to make.
        /// </summary>
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
        }

        /// <summary>
        /// The drop-down built by InitializeComponent reads its view model from the DataContext it
        /// inherits from this control, so the control gets one as soon as it has content.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // The base call runs first so the new content is attached as a logical child. The data
            // context set below then flows down to the content through inheritance.
            base.OnContentChanged(oldContent, newContent);
            // DataContext also reports a value inherited from a parent or set earlier, and such a
            // context is kept. A view model is created only when there is none at all. Once set
            // here it is a local value, so later content changes find it non-null and leave it
            // alone. A context a parent sets afterwards does not replace it, because a local value
            // takes precedence over an inherited one.
            if (DataContext == null)
            {
                DataContext = new ViewModels.ChartElementMenuItemsViewModel();
            }
        }

        /// <summary>
        /// Nothing in this part assigns these fields. They stay null until the code that builds the
        /// menu sets them, so reading one earlier gives null. Being internal, they can be reached
        /// from other classes in this assembly.
        /// </summary>
        internal Fluent.DropDownButton menuItems;
        internal Fluent.MenuItem mnuAxes;
        internal Fluent.MenuItem mnuAxes_Depth;
        internal Fluent.MenuItem mnuAxes_More;
        internal Fluent.MenuItem mnuAxes_PrimaryHorizontal;
        internal Fluent.MenuItem mnuAxes_PrimaryVertical;
        internal Fluent.MenuItem mnuAxes_SecondaryHorizontal;
        internal Fluent.MenuItem mnuAxes_SecondaryVertical;
        internal Fluent.MenuItem mnuAxisTitles;
        internal Fluent.MenuItem mnuAxisTitles_Depth;
        internal Fluent.MenuItem mnuAxisTitles_More;
        internal Fluent.MenuItem mnuAxisTitles_PrimaryHorizontal;
        internal Fluent.MenuItem mnuAxisTitles_PrimaryVertical;
        internal Fluent.MenuItem mnuAxisTitles_SecondaryHorizontal;
        internal Fluent.MenuItem mnuAxisTitles_SecondaryVertical;
        internal Fluent.MenuItem mnuChartTitle;
        internal Fluent.MenuItem mnuChartTitle_AboveChart;
        internal Fluent.MenuItem mnuChartTitle_CenteredOverlay;
        internal Fluent.MenuItem mnuChartTitle_More;
        internal Fluent.MenuItem mnuChartTitle_None;
        internal Fluent.MenuItem mnuDataLabels;
        internal Fluent.MenuItem mnuDataLabels_Above;
        internal Fluent.MenuItem mnuDataLabels_Below;
        internal Fluent.MenuItem mnuDataLabels_BestFit;
        internal Fluent.MenuItem mnuDataLabels_Bottom;
        internal Fluent.MenuItem mnuDataLabels_Center;
        internal Fluent.MenuItem mnuDataLabels_DataCallout;
        internal Fluent.MenuItem mnuDataLabels_InsideBase;
        internal Fluent.MenuItem mnuDataLabels_InsideEnd;
        internal Fluent.MenuItem mnuDataLabels_Left;
        internal Fluent.MenuItem mnuDataLabels_More;
        internal Fluent.MenuItem mnuDataLabels_None;
        internal Fluent.MenuItem mnuDataLabels_OutsideEnd;
        internal Fluent.MenuItem mnuDataLabels_Right;
        internal Fluent.MenuItem mnuDataLabels_Show;
        internal Fluent.MenuItem mnuDataLabels_Top;
        internal Fluent.MenuItem mnuDataTable;
        internal Fluent.MenuItem mnuDataTable_More;
        internal Fluent.MenuItem mnuDataTable_NoLegendKeys;
        internal Fluent.MenuItem mnuDataTable_None;
        internal Fluent.MenuItem mnuDataTable_WithLegendKeys;
        internal Fluent.MenuItem mnuErrorBars;
        internal Fluent.MenuItem mnuErrorBars_More;
        internal Fluent.MenuItem mnuErrorBars_None;
        internal Fluent.MenuItem mnuErrorBars_Percentage;
        internal Fluent.MenuItem mnuErrorBars_StandardDeviation;
        internal Fluent.MenuItem mnuErrorBars_StandardError;
        /// <summary>
        /// Gridline entries name the axis (primary, secondary or depth), major or minor, and
        /// direction. Each combination is its own field, so a new combination needs a new field
        /// here as well as code that creates it.
        /// </summary>
        internal Fluent.MenuItem mnuGridlines;
        internal Fluent.MenuItem mnuGridlines_DepthMajor;
        internal Fluent.MenuItem mnuGridlines_DepthMinor;
        internal Fluent.MenuItem mnuGridlines_PrimaryMajorHorizontal;
        internal Fluent.MenuItem mnuGridlines_PrimaryMajorVertical;
        internal Fluent.MenuItem mnuGridlines_PrimaryMinorHorizontal;
        internal Fluent.MenuItem mnuGridlines_PrimaryMinorVertical;
        internal Fluent.MenuItem mnuGridlines_SecondaryMajorHorizontal;
        internal Fluent.MenuItem mnuGridlines_SecondaryMajorVertical;
        internal Fluent.MenuItem mnuGridlines_SecondaryMinorHorizontal;
        internal Fluent.MenuItem mnuGridlines_SecondaryMinorVertical;
        internal Fluent.MenuItem mnuLegend;
        internal Fluent.MenuItem mnuLegend_Bottom;
        internal Fluent.MenuItem mnuLegend_Left;
        internal Fluent.MenuItem mnuLegend_None;
        internal Fluent.MenuItem mnuLegend_Right;
        internal Fluent.MenuItem mnuLegend_Top;
        internal Fluent.MenuItem mnuLines;
        internal Fluent.MenuItem mnuLines_DropHighLowLines;
        internal Fluent.MenuItem mnuLines_DropLines;
        internal Fluent.MenuItem mnuLines_HighLowLines;
        internal Fluent.MenuItem mnuLines_None;
        internal Fluent.MenuItem mnuLines_SeriesLines;
        internal Fluent.MenuItem mnuTrendline;
        internal Fluent.MenuItem mnuTrendline_Exponential;
        internal Fluent.MenuItem mnuTrendline_Linear;
        internal Fluent.MenuItem mnuTrendline_LinearForecast;
        internal Fluent.MenuItem mnuTrendline_More;
        internal Fluent.MenuItem mnuTrendline_MovingAverage;
        internal Fluent.MenuItem mnuTrendline_None;
        internal Fluent.MenuItem mnuUpDownBars;
        internal Fluent.MenuItem mnuUpDownBars_More;
        internal Fluent.MenuItem mnuUpDownBars_None;
        internal Fluent.MenuItem mnuUpDownBars_UpDownBars;
    }
}
