using GrapeCity.Spreadsheet.Charts;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views.ViewModels
{
    /// <summary>
    /// State of the Add Chart Element menu: the chart element that was selected when the menu was
    /// last opened, which the data label entries act on.
    /// </summary>
    internal class ChartElementMenuItemsViewModel
    {
        public ChartHitTestResult SelectedElement { get; private set; }

        /// <summary>
        /// Takes the chart's current selection; null when nothing inside the chart is selected.
        /// </summary>
        public void HandleSelectionElement(ChartObject chart)
        {
            SelectedElement = chart.SelectedElement;
        }
    }
}
