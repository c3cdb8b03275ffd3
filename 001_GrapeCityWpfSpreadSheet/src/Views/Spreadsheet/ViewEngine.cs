using System.Windows;
using GrapeCity.Wpf.SpreadSheet.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The parts of a pane the view engine gives bounds for.
    /// </summary>
    internal enum _SpreadsheetAreas
    {
        /// <summary>The whole pane, headers included.</summary>
        Pane,
        /// <summary>The cell area of the pane.</summary>
        BackgroundCells,
    }

    /// <summary>
    /// How a kind of view keeps the layout in step with the panes.
    /// </summary>
    internal abstract class ViewEngine
    {
        /// <summary>
        /// Records the width a pane column got, so scrolling knows how much it shows.
        /// </summary>
        internal abstract void UpdatePaneWidth(LayoutData layoutData, int paneColumn, double width);

        internal abstract void UpdatePaneHeight(LayoutData layoutData, int paneRow, double height);

        /// <summary>
        /// Refreshes the data validation marks of a pane; with tooltipOnly just its input message.
        /// </summary>
        internal abstract void RefreshDataValidationLayer(Pane pane, bool tooltipOnly);
    }
}
