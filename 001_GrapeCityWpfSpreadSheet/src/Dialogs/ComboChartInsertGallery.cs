using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The drop-down of chart types a series of a combination chart can take; the types are
    /// named as the Insert Chart dialog names them.
    /// </summary>
    internal class ComboChartInsertGallery : ComboBox
    {
        /// <summary>
        /// The chart types a series of a combination can have.
        /// </summary>
        internal static readonly string[] ComboChartNames =
        {
            "ClusteredColumn", "StackedColumn", "StackedColumn100",
            "ClusteredBar", "StackedBar", "StackedBar100",
            "Line", "StackedLine", "StackedLine100", "LineWithMarkers", "StackedLineWithMarkers", "StackedLineWithMarkers100",
            "Pie", "PieOfPie", "BarOfPie", "Doughnut",
            "Area", "StackedArea", "StackedArea100",
            "Scatter", "ScatterWithSmoothLinesAndMarkers", "ScatterWithSmoothLines", "ScatterWithStraightLinesAndMarkers", "ScatterWithStraightLines",
            "Radar", "RadarWithMarkers", "FilledRadar",
        };

        public static readonly RoutedEvent SelectedChartChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedChartChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboChartInsertGallery));

        private bool _settingChart;

        public ComboChartInsertGallery(string selectedChart)
        {
            var rm = UI.ResourceManagers.InsertChart;
            foreach (string name in ComboChartNames)
            {
                Items.Add(new ComboBoxItem { Content = rm.GetString("Charts." + name) ?? name, Tag = name });
            }
            _settingChart = true;
            SelectedChart = selectedChart;
            _settingChart = false;
            SelectionChanged += (s, e) =>
            {
                e.Handled = true;
                if (!_settingChart)
                {
                    RaiseEvent(new RoutedEventArgs(SelectedChartChangedEvent, this));
                }
            };
        }

        public event RoutedEventHandler SelectedChartChanged
        {
            add { AddHandler(SelectedChartChangedEvent, value); }
            remove { RemoveHandler(SelectedChartChangedEvent, value); }
        }

        /// <summary>
        /// The chosen chart type's name; a name not in the list clears the choice.
        /// </summary>
        public string SelectedChart
        {
            get
            {
                var item = SelectedItem as ComboBoxItem;
                return item != null ? (string)item.Tag : null;
            }
            set
            {
                SelectedIndex = System.Array.IndexOf(ComboChartNames, value);
            }
        }
    }
}
