using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Wpf.SpreadSheet.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The Select Data Source dialog of a chart: the series it shows, Switch Row/Column (done at
    /// once, through the workbook's command manager), and a new data range typed as a
    /// reference, which OK gives the chart.
    /// </summary>
    internal class ChartSelectDataSource : UserControl, IDialogControl
    {
        private readonly BelnoRex _spread;
        private readonly IChart _chart;
        private readonly FormulaSelection _dataRange;
        private readonly ListBox _series;

        private static ResourceManager Resources
        {
            get { return UI.ResourceManagers.ChartSelectDataSource; }
        }

        internal ChartSelectDataSource(BelnoRex spread, IChart chart)
        {
            _spread = spread;
            _chart = chart;
            _dataRange = new FormulaSelection { MinWidth = 300 };
            _series = new ListBox { Height = 160 };
            var switchButton = new Button { Content = Resources.GetString("SwitchRowColumn"), Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 6, 0, 6), HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            switchButton.Click += SwitchRowColumn_Click;

            var root = new StackPanel();
            root.Children.Add(new Label { Content = Resources.GetString("DataRange"), Target = _dataRange, Padding = new Thickness(0, 0, 0, 4) });
            root.Children.Add(_dataRange);
            root.Children.Add(switchButton);
            root.Children.Add(new Label { Content = Resources.GetString("Series"), Target = _series, Padding = new Thickness(0, 0, 0, 4) });
            root.Children.Add(_series);
            Content = root;
            ReloadSeries();
        }

        /// <summary>
        /// Whether the chart is one of the newer chart kinds (treemap, sunburst, histogram,
        /// Pareto, box and whisker, waterfall, funnel), which cannot be combined with others.
        /// </summary>
        internal static bool IsChartEx(IChart chart)
        {
            switch (chart.ChartType)
            {
                case ChartType.Treemap:
                case ChartType.Sunburst:
                case ChartType.Histogram:
                case ChartType.Pareto:
                case ChartType.BoxAndWhisker:
                case ChartType.Waterfall:
                case ChartType.Funnel:
                    return true;
                default:
                    return false;
            }
        }

        private void ReloadSeries()
        {
            _series.Items.Clear();
            ISeriesCollection series = _chart.Series;
            for (int i = 0; i < series.Count; i++)
            {
                string name = series[i].Name;
                _series.Items.Add(string.IsNullOrEmpty(name) ? string.Format(Resources.GetString("SeriesN"), i + 1) : name);
            }
        }

        private void SwitchRowColumn_Click(object sender, RoutedEventArgs e)
        {
            _spread.Workbook.WorkbookSet.CommandManager.Execute(ChartCommand.SwitchRowColumn(_chart));
            ReloadSeries();
        }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// An empty data range keeps the chart's data; any other text must be a range of the
        /// active sheet, which OK refuses when the chart can't read it (another sheet's).
        /// </summary>
        public bool ValidateValue()
        {
            return string.IsNullOrWhiteSpace(_dataRange.Text) || GetRange() != null;
        }

        private IRange GetRange()
        {
            try
            {
                return _spread.ActiveSheet.Range(_dataRange.Text.Trim().TrimStart('='));
            }
            catch (Exception)
            {
                ShowInvalidReference();
                return null;
            }
        }

        private void ShowInvalidReference()
        {
            MessageBox.Show(Resources.GetString("InvalidReference"), UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            _dataRange.Focus();
        }

        public bool Execute()
        {
            if (!string.IsNullOrWhiteSpace(_dataRange.Text))
            {
                IRange range = GetRange();
                if (range == null)
                {
                    return false;
                }
                try
                {
                    _chart.SetSourceData(range, _chart.PlotBy);
                }
                catch (ArgumentException)
                {
                    ShowInvalidReference();
                    return false;
                }
            }
            Value = true;
            return true;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
            dialog.Title = Resources.GetString("Title");
        }

        void IDialogControl.OnClosing()
        {
        }

        public void OnShown()
        {
        }
    }
}
