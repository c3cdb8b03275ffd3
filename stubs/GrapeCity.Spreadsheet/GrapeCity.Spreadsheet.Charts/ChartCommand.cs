// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Spreadsheet.Drawing;
using Rectangle = GrapeCity.Drawing.Rectangle;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>
    /// Adds a chart to the active sheet or changes a chart, through the command manager so it can
    /// be undone. A chart change keeps a copy of the chart to put back on undo; an added chart is
    /// taken off the sheet again.
    /// </summary>
    public sealed partial class ChartCommand : Command
    {
        /// <summary>The preset combinations of the combo chart gallery, in gallery order.</summary>
        public enum ComboChartType
        {
            ClusteredColumnLine,
            ClusteredColumnLine2ndAxis,
            StackedAreaClusteredColumn
        }

        /// <summary>The type and axis wanted for one series of a combo chart.</summary>
        public sealed class SeriesChartTypeData
        {
            public int SeriesIndex { get; set; }

            public ChartType Type { get; set; }

            public bool IsSecondaryAxis { get; set; }
        }

        private readonly ChartObject _chart;
        private readonly Action<ChartObject> _change;
        private readonly Rectangle _bounds;
        private readonly bool _adds;
        private ChartObject _before;
        private GraphicFrame _added;

        private ChartCommand(ChartObject chart, Action<ChartObject> change)
            : base(chart == null ? null : chart.WorksheetDrawing.Worksheet)
        {
            _chart = chart;
            _change = change;
        }

        private ChartCommand(Rectangle bounds, Action<ChartObject> build)
            : base(null)
        {
            _bounds = bounds;
            _change = build;
            _adds = true;
        }

        /// <summary>Adds a chart whose series take the given types and axes; series not listed stay clustered columns.</summary>
        public static ChartCommand AddChart(SeriesChartTypeData[] settings, Rectangle rect)
        {
            return new ChartCommand(rect, chart =>
            {
                chart.ReadSeries(RowCol.Undefined, ChartType.ColumnClustered);
                ApplySettings(chart, settings);
            });
        }

        /// <summary>
        /// Adds a chart of one type. index is the chosen item's place in the chart gallery (-1
        /// when there is none); the chart does not depend on it.
        /// </summary>
        public static ChartCommand AddChart(int index, ChartType chartType, Rectangle rect, RowCol plotBy = RowCol.Undefined)
        {
            return new ChartCommand(rect, chart => chart.ReadSeries(plotBy, chartType));
        }

        /// <summary>
        /// Adds a preset combo chart: the first half of the series (rounded up) as clustered
        /// columns and the rest as lines, on the secondary axis for the second preset; or the
        /// first half (rounded down) as stacked areas and the rest as clustered columns.
        /// </summary>
        public static ChartCommand AddCombo(ComboChartType type, Rectangle rect)
        {
            return new ChartCommand(rect, chart =>
            {
                chart.ReadSeries(RowCol.Undefined, ChartType.ColumnClustered);
                int n = chart.SeriesList.Count;
                for (int i = 0; i < n; i++)
                {
                    Series s = chart.SeriesList[i];
                    if (type == ComboChartType.StackedAreaClusteredColumn)
                    {
                        s.ChartType = i < n / 2 ? ChartType.AreaStacked : ChartType.ColumnClustered;
                    }
                    else
                    {
                        bool column = i < (n + 1) / 2;
                        s.ChartType = column ? ChartType.ColumnClustered : ChartType.Line;
                        s.AxisGroup = !column && type == ComboChartType.ClusteredColumnLine2ndAxis ? AxisGroup.Secondary : AxisGroup.Primary;
                    }
                }
            });
        }

        public static ChartCommand ChangeChartType(IChart chart, SeriesChartTypeData[] settings)
        {
            return new ChartCommand((ChartObject)chart, c => ApplySettings(c, settings));
        }

        public static ChartCommand ChangeChartType(IChart chart, ChartType chartType)
        {
            return ChangeChartType(chart, chartType, RowCol.Undefined);
        }

        /// <summary>Gives every series the type; a plotBy other than Undefined also reads the series again that way.</summary>
        public static ChartCommand ChangeChartType(IChart chart, ChartType chartType, RowCol plotBy)
        {
            return new ChartCommand((ChartObject)chart, c =>
            {
                if (plotBy != RowCol.Undefined && plotBy != c.PlotBy)
                {
                    c.ReadSeries(plotBy, chartType);
                }
                else
                {
                    c.ChartType = chartType;
                }
            });
        }

        /// <summary>Reads the series from the other direction: rows become columns and columns rows.</summary>
        public static ChartCommand SwitchRowColumn(IChart chart)
        {
            return new ChartCommand((ChartObject)chart, c =>
            {
                ChartType type = c.SeriesList.Count > 0 ? c.SeriesList[0].ChartType : c.ChartType;
                c.ReadSeries(c.PlotBy == RowCol.Column ? RowCol.Row : RowCol.Column, type);
            });
        }

        /// <summary>Shows the legend on the given side; a position that names no side removes it.</summary>
        public static ChartCommand AddChartElementLegend(IChart chart, Position position)
        {
            return new ChartCommand((ChartObject)chart, c => c.Legend = Enum.IsDefined(typeof(Position), position) ? new Legend { Position = ToLegendPosition(position) } : null);
        }

        /// <summary>null removes the title; false puts it above the plot area, true lays it over the plot area.</summary>
        public static ChartCommand AddChartElementChartTitle(IChart chart, bool? overlay)
        {
            return new ChartCommand((ChartObject)chart, c => c.ChartTitle = overlay.HasValue ? new ChartTitle { IncludeInLayout = !overlay.Value } : null);
        }

        /// <summary>Shows the data labels of every series at the position, drawn in the given shape.</summary>
        public static ChartCommand AddChartElementDataLabel(IChart chart, DataLabelPosition position, AutoShapeType shape)
        {
            return new ChartCommand((ChartObject)chart, c =>
            {
                foreach (Series s in c.SeriesList)
                {
                    s.DataLabels.Visible = true;
                    s.DataLabels.Position = position;
                    s.DataLabels.Shape = shape;
                }
            });
        }

        /// <summary>Hides the data labels of every series.</summary>
        public static ChartCommand DeleteChartDataLabel(IChart chart)
        {
            return new ChartCommand((ChartObject)chart, c =>
            {
                foreach (Series s in c.SeriesList)
                {
                    s.DataLabels.Visible = false;
                }
            });
        }

        /// <summary>Gives every series error bars of the type and amount; None removes them.</summary>
        public static ChartCommand AddChartElementErrorBar(IChart chart, ErrorBarType type, int amount)
        {
            return new ChartCommand((ChartObject)chart, c =>
            {
                foreach (Series s in c.SeriesList)
                {
                    s.ErrorBarType = type;
                    s.ErrorBarAmount = type == ErrorBarType.None ? 0 : amount;
                }
            });
        }

        /// <summary>Shows or hides series lines, drop lines and high-low lines.</summary>
        public static ChartCommand AddChartElementLines(IChart chart, bool seriesLines, bool dropLines, bool highLowLines)
        {
            return new ChartCommand((ChartObject)chart, c => c.Lines = new[] { seriesLines, dropLines, highLowLines });
        }

        /// <summary>Shows the major or minor gridlines of an axis when they are hidden, and hides them when shown.</summary>
        public static ChartCommand AddGridlinesCommand(IChart chart, bool isPrimary, bool isMajor, AxisType axisType)
        {
            AxisGroup group = isPrimary ? AxisGroup.Primary : AxisGroup.Secondary;
            return new ChartCommand((ChartObject)chart, c => c.SetGridlines(axisType, group, isMajor, !c.GetGridlines(axisType, group, isMajor)));
        }

        /// <summary>Shows the axis title when hidden and hides it when shown.</summary>
        public static ChartCommand ToggleAxisTitleElement(IChart chart, AxisType axisType, AxisGroup axisGroup)
        {
            return new ChartCommand((ChartObject)chart, c => c.ToggleAxisTitle(axisType, axisGroup));
        }

        /// <summary>Sets the colour style (10 and up for the colourful palettes).</summary>
        public static ChartCommand ColorStyle(IChart chart, int color)
        {
            return new ChartCommand((ChartObject)chart, c => c.ChartColor = color);
        }

        /// <summary>Gives the chart the elements of a quick layout of its chart family (numbered from 1).</summary>
        public static ChartCommand ApplyLayout(IChart chart, int layout)
        {
            return new ChartCommand((ChartObject)chart, c => ChartLayouts.Apply(c, layout));
        }

        public override Command Clone()
        {
            return this;
        }

        /// <summary>A change of no chart (none is selected) is refused: it adds none.</summary>
        protected override CommandResult CanExecuteCore()
        {
            return new CommandResult(_adds || _chart != null, CommandActions.None, Worksheet, null);
        }

        protected override void SaveUndoStateCore()
        {
            _before = _chart == null ? null : _chart.Snapshot();
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            Worksheet sheet = Worksheet;
            if (sheet == null)
            {
                commandResult = new CommandResult(false, CommandActions.None, null, null);
                return;
            }
            if (_chart != null)
            {
                _change(_chart);
                Redraw(_chart);
            }
            else
            {
                WorksheetDrawing drawing = (WorksheetDrawing)sheet.Shapes;
                if (_added == null)
                {
                    ChartObject chart = drawing.CreateChart(drawing.ChartSource());
                    chart.Left = _bounds.Left;
                    chart.Top = _bounds.Top;
                    chart.Width = _bounds.Width;
                    chart.Height = _bounds.Height;
                    _change(chart);
                    _added = new GraphicFrame(chart) { Name = chart.Name, Left = chart.Left, Top = chart.Top, Width = chart.Width, Height = chart.Height };
                }
                drawing.Add(_added);
            }
            commandResult = new CommandResult(true, CommandActions.None, sheet, null);
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            if (_chart != null && _before != null)
            {
                _chart.Restore(_before);
                Redraw(_chart);
            }
            else if (_added != null)
            {
                // Taken off unselected, as a delete does, so a redo does not bring it back selected beside another object.
                _added.Selected = false;
                _added.Delete();
            }
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        /// <summary>Tells the view that the chart changed, so its frame is drawn again.</summary>
        internal static void Redraw(ChartObject chart)
        {
            GraphicFrame frame = chart.WorksheetDrawing.FrameOf(chart);
            if (frame != null)
            {
                chart.WorksheetDrawing.Changed(frame, ShapeChangeType.Change);
            }
        }

        private static void ApplySettings(ChartObject chart, SeriesChartTypeData[] settings)
        {
            foreach (SeriesChartTypeData data in settings)
            {
                if (data.SeriesIndex >= 0 && data.SeriesIndex < chart.SeriesList.Count)
                {
                    Series s = chart.SeriesList[data.SeriesIndex];
                    s.ChartType = data.Type;
                    s.AxisGroup = data.IsSecondaryAxis ? AxisGroup.Secondary : AxisGroup.Primary;
                }
            }
        }

        private static LegendPosition ToLegendPosition(Position position)
        {
            switch (position)
            {
                case Position.Left:
                    return LegendPosition.Left;
                case Position.Top:
                    return LegendPosition.Top;
                case Position.Bottom:
                    return LegendPosition.Bottom;
                default:
                    return LegendPosition.Right;
            }
        }
    }
}
