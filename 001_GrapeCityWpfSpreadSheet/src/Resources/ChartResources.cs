/*
 * Fills this resource dictionary, once at construction, from a fixed table of chart families and
 * their variants. Each row gives a family icon and an array of ListBoxItem entries, one per
 * variant. Each entry holds its own blank icon above a caption read from the InsertChart resource
 * manager.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GrapeCity.Wpf.SpreadSheet.Resources
{
    /// <summary>
    /// The resources of the Insert Chart dialog: for each chart family an icon ("Column" +
    /// "Icon") and its variants ("Chart" + "Column" + "s"), one list item per variant named after
    /// it. The icons are blank placeholders.
    /// </summary>
    internal class ChartResources : ResourceDictionary
    {
        /// <summary>
        /// In each row the first string is the family key and the rest are variants in display
        /// order; a family name may repeat as a variant, as with "Line" and "Pie".
        /// </summary>
        private static readonly string[][] Families =
        {
            new[] { "Column", "ClusteredColumn", "StackedColumn", "StackedColumn100", "ClusteredColumn3D", "StackedColumn3D", "StackedColumn3D100", "Column3D" },
            new[] { "Line", "Line", "StackedLine", "StackedLine100", "LineWithMarkers", "StackedLineWithMarkers", "StackedLineWithMarkers100" },
            new[] { "Pie", "Pie", "Pie3D", "PieOfPie", "BarOfPie", "Doughnut" },
            new[] { "Bar", "ClusteredBar", "StackedBar", "StackedBar100", "ClusteredBar3D", "StackedBar3D", "StackedBar3D100" },
            new[] { "Area", "Area", "StackedArea", "StackedArea100", "Area3D", "StackedArea3D", "StackedArea3D100" },
            new[] { "XYScatter", "Scatter", "ScatterWithSmoothLinesAndMarkers", "ScatterWithSmoothLines", "ScatterWithStraightLinesAndMarkers", "ScatterWithStraightLines", "Bubble", "Bubble3D" },
            new[] { "Stock", "HighLowClose", "OpenHighLowClose", "VolumeHighLowClose", "VolumeOpenHighLowClose" },
            new[] { "Surface", "Surface3D", "Wireframe3DSurface", "Contour", "WireframeContour" },
            new[] { "Radar", "Radar", "RadarWithMarkers", "FilledRadar" },
            new[] { "Treemap", "Treemap" },
            new[] { "Sunburst", "Sunburst" },
            new[] { "Histogram", "Histogram", "Pareto" },
            new[] { "BoxAndWhisker", "BoxAndWhisker" },
            new[] { "Waterfall", "Waterfall" },
            new[] { "Funnel", "Funnel" },
            new[] { "Combo", "ClusteredColumnLine", "ClusteredColumnLineOnSecondaryAxis", "StackedAreaClusteredColumn", "CustomCombination" },
        };

        public ChartResources()
        {
            var rm = UI.ResourceManagers.InsertChart;
            foreach (string[] family in Families)
            {
                // Example: the first row stores "ColumnIcon" and, below, "ChartColumns" with seven
                // items.
                this[family[0] + "Icon"] = CreateIcon();
                // One slot per variant, since the family key is not an item.
                var variants = new ListBoxItem[family.Length - 1];
                for (int i = 1; i < family.Length; i++)
                {
                    // The caption key is "Charts." plus the variant name; a missing string falls
                    // back to the variant name itself.
                    string text = rm.GetString("Charts." + family[i]) ?? family[i];
                    // The item's Name is the variant string, so each item can be told apart by it.
                    variants[i - 1] = new ListBoxItem
                    {
                        Name = family[i],
                        Margin = new Thickness(2),
                        Content = new StackPanel
                        {
                            Width = 64,
                            Children =
                            {
                                CreateIcon(),
                                new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center, FontSize = 10 },
                            },
                        },
                    };
                }
                this["Chart" + family[0] + "s"] = variants;
            }
        }

        /// <summary>
        /// A blank square placeholder for a chart picture.
        /// </summary>
        private static Viewbox CreateIcon()
        {
            // A new element is built on every call because a WPF element can have only one parent,
            // so one icon cannot be shared by several items.
            return new Viewbox { Child = new Rectangle { Width = 16, Height = 16, Stroke = Brushes.Gray, Fill = Brushes.White } };
        }
    }
}
