using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// One palette of the Change Colors gallery: a row of swatches, one per colour of the palette,
    /// resolved against the workbook's theme. Colors is the chart colour style the palette
    /// applies.
    /// </summary>
    internal class ChartColorPaletteControl : UserControl
    {
        private const double SwatchSize = 14;

        private readonly StackPanel swatches = new StackPanel { Orientation = Orientation.Horizontal };

        public ChartColorPaletteControl()
        {
            Content = swatches;
        }

        /// <summary>
        /// The chart colour style (ChartColor) of this palette.
        /// </summary>
        public int Colors { get; private set; }

        public void SetColors(BelnoRex spread, GrapeCity.Core.SchemeColor[] colors, int index)
        {
            Colors = index;
            swatches.Children.Clear();
            var book = spread.Workbook;
            foreach (var schemeColor in colors)
            {
                GrapeCity.Spreadsheet.Color color = book.WorkbookSet.ColorManager.ToArgbColor(book, schemeColor);
                swatches.Children.Add(new Rectangle
                {
                    Width = SwatchSize,
                    Height = SwatchSize,
                    Margin = new Thickness(0, 0, 1, 0),
                    Fill = spread.SharedObjects.GetBrush(ref color),
                });
            }
        }
    }
}
