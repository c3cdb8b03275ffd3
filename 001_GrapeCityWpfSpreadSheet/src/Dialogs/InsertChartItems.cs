using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GrapeCity.Spreadsheet.Charts;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// A chart family (Column, Line, …) in the Insert Chart dialog's left list.
    /// </summary>
    internal class ListBoxChartItem
    {
        public ListBoxChartItem(string name)
        {
            Name = name;
            Visibility = Visibility.Visible;
            Enabled = true;
        }

        /// <summary>
        /// The family's key; its variants are the resource "Chart" + Name + "s".
        /// </summary>
        public string Name { get; private set; }

        public string Text { get; set; }

        public Viewbox Icon { get; set; }

        public Visibility Visibility { get; set; }

        public bool Enabled { get; set; }
    }

    /// <summary>
    /// One series of a combination chart in the Insert Chart dialog: its name and colours, the
    /// chart type chosen for it and whether it is drawn on the secondary axis.
    /// </summary>
    internal class SeriesOptions
    {
        public int SeriesIndex { get; set; }

        public string SeriesName { get; set; }

        public ChartType Type { get; set; }

        public bool IsSecondaryAxis { get; set; }

        public Brush SeriesFillColor { get; set; }

        public Pen SeriesLine { get; set; }

        /// <summary>
        /// The drop-down the series' chart type is chosen in.
        /// </summary>
        public ComboChartInsertGallery ComboChartGallery { get; set; }
    }
}
