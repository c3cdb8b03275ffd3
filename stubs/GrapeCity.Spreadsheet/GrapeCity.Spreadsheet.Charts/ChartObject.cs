// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Drawing;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>
    /// A chart placed on a worksheet. Its series are read from a source range: the first row and
    /// column give series names and categories when they hold text, the rest are data. Plotted by
    /// column, each data column is a series; by row, each data row is.
    /// </summary>
    public partial class ChartObject : IChart
    {
        private Dictionary<KeyValuePair<AxisType, AxisGroup>, bool[]> _gridlines = new Dictionary<KeyValuePair<AxisType, AxisGroup>, bool[]>();
        private HashSet<KeyValuePair<AxisType, AxisGroup>> _axisTitles = new HashSet<KeyValuePair<AxisType, AxisGroup>>();
        private List<Series> _series = new List<Series>();
        private RowCol _plotBy;

        internal ChartObject(WorksheetDrawing worksheetDrawing, string name, Reference source)
        {
            WorksheetDrawing = worksheetDrawing;
            Name = name;
            Source = source;
            Legend = new Legend { Position = LegendPosition.Right };
            ChartTitle = new ChartTitle();
            ChartColor = 10;
            _gridlines[new KeyValuePair<AxisType, AxisGroup>(AxisType.Value, AxisGroup.Primary)] = new[] { true, false };
        }

        public string Name { get; set; }

        private double _left;
        private double _top;
        private double _width;
        private double _height;

        /// <summary>Where the chart stands; its frame, once it has one, is moved along (as moving the frame takes the chart).</summary>
        public double Left
        {
            get { return _left; }
            set { _left = value; Frame(f => f.Left = value); }
        }

        public double Top
        {
            get { return _top; }
            set { _top = value; Frame(f => f.Top = value); }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; Frame(f => f.Width = value); }
        }

        public double Height
        {
            get { return _height; }
            set { _height = value; Frame(f => f.Height = value); }
        }

        private void Frame(Action<GraphicFrame> set)
        {
            GraphicFrame frame = WorksheetDrawing.FrameOf(this);
            if (frame != null)
            {
                set(frame);
            }
        }

        public WorksheetDrawing WorksheetDrawing { get; }

        /// <summary>The chart itself, as the chart objects of a worksheet hand it out.</summary>
        public IChart Chart
        {
            get { return this; }
        }

        /// <summary>The cells the series are read from.</summary>
        internal Reference Source { get; set; }

        public ChartType ChartType
        {
            get
            {
                if (_series.Count == 0)
                {
                    return EmptyType;
                }
                ChartType first = _series[0].ChartType;
                foreach (Series s in _series)
                {
                    if (s.ChartType != first || s.AxisGroup != AxisGroup.Primary)
                    {
                        return ChartType.Combo;
                    }
                }
                return first;
            }
            set
            {
                // A stock type is refused (the type is kept) when the series are not its prices.
                if (_series.Count > 0 && !UI.UIHelper.IsCompatibleSeriesCount(value, _series.Count))
                {
                    return;
                }
                EmptyType = value;
                foreach (Series s in _series)
                {
                    s.ChartType = value;
                    s.AxisGroup = AxisGroup.Primary;
                }
            }
        }

        /// <summary>The type kept while the chart has no series.</summary>
        private ChartType EmptyType { get; set; }

        public RowCol PlotBy
        {
            get { return _plotBy; }
            set
            {
                ChartType type = ChartType == ChartType.Combo ? ChartType.ColumnClustered : ChartType;
                ReadSeries(value, type);
            }
        }

        /// <summary>
        /// The series keep the type of the first series (the chart's type when it has none). The
        /// source is kept as cells of the chart's own sheet, so a range of another sheet is refused.
        /// </summary>
        public void SetSourceData(IRange source, RowCol plotBy)
        {
            // Only this stub refuses a source on another sheet. Excel, whose chart model the
            // engine follows, lets a chart plot a range of any sheet of the workbook.
            if (source.Worksheet != WorksheetDrawing.Worksheet)
            {
                throw new ArgumentException("A chart reads its source from its own sheet.", nameof(source));
            }
            ChartType type = _series.Count > 0 ? _series[0].ChartType : EmptyType;
            Source = new Reference(source.Row, source.Column, source.Row2, source.Column2);
            ReadSeries(plotBy, type);
            ChartCommand.Redraw(this);
        }

        public ISeriesCollection Series
        {
            get { return new SeriesCollection(_series); }
        }

        public IChartGroups ChartGroups
        {
            get { return new ChartGroups(_series); }
        }

        public Axes Axes
        {
            get
            {
                var axes = new List<Axis>();
                ChartType type = _series.Count > 0 ? _series[0].ChartType : EmptyType;
                if (HasAxes(type))
                {
                    axes.Add(MakeAxis(AxisType.Category, AxisGroup.Primary));
                    axes.Add(MakeAxis(AxisType.Value, AxisGroup.Primary));
                    if (HasDepthAxis(type))
                    {
                        axes.Add(MakeAxis(AxisType.Depth, AxisGroup.Primary));
                    }
                    if (_series.Exists(s => s.AxisGroup == AxisGroup.Secondary))
                    {
                        axes.Add(MakeAxis(AxisType.Category, AxisGroup.Secondary));
                        axes.Add(MakeAxis(AxisType.Value, AxisGroup.Secondary));
                    }
                }
                return new Axes(axes);
            }
        }

        public Legend Legend { get; internal set; }

        public ChartTitle ChartTitle { get; internal set; }

        public int ChartColor { get; internal set; }

        public bool RightAngleAxesAvailable
        {
            get { return HasDepthAxis(ChartType) || Is3DWithAxes(ChartType); }
        }

        /// <summary>The element the user picked in the chart; null when none is.</summary>
        public ChartHitTestResult SelectedElement { get; }

        /// <summary>
        /// SelectedElement, above, has no setter and is never assigned, so it is always null in
        /// this stub; the engine gives the element the user picked. RightAngleAxes and Perspective
        /// are fixed at true and 30 whatever the chart, where the engine reads them from the
        /// chart's 3-D view settings.
        /// </summary>
        public bool RightAngleAxes { get; } = true;

        public int Perspective { get; } = 30;

        /// <summary>Whether series lines, drop lines and high-low lines are drawn.</summary>
        internal bool[] Lines { get; set; } = new bool[3];

        internal void SetGridlines(AxisType type, AxisGroup group, bool major, bool shown)
        {
            var key = new KeyValuePair<AxisType, AxisGroup>(type, group);
            bool[] flags;
            if (!_gridlines.TryGetValue(key, out flags))
            {
                flags = new bool[2];
                _gridlines[key] = flags;
            }
            flags[major ? 0 : 1] = shown;
        }

        internal bool GetGridlines(AxisType type, AxisGroup group, bool major)
        {
            bool[] flags;
            return _gridlines.TryGetValue(new KeyValuePair<AxisType, AxisGroup>(type, group), out flags) && flags[major ? 0 : 1];
        }

        /// <summary>Shows the axis title when it is hidden and hides it when it is shown.</summary>
        internal void ToggleAxisTitle(AxisType type, AxisGroup group)
        {
            var key = new KeyValuePair<AxisType, AxisGroup>(type, group);
            if (!_axisTitles.Remove(key))
            {
                _axisTitles.Add(key);
            }
        }

        internal List<Series> SeriesList
        {
            get { return _series; }
        }

        /// <summary>Reads the series again from the source (none when the source is empty); Undefined plots by column when there are at least as many data rows as data columns.</summary>
        internal void ReadSeries(RowCol plotBy, ChartType type)
        {
            Worksheet sheet = WorksheetDrawing.Worksheet;
            Reference src = Source;
            if (src.IsEmpty())
            {
                _plotBy = plotBy;
                EmptyType = type;
                _series = new List<Series>();
                return;
            }
            bool headerRow = false;
            bool headerColumn = false;
            // With a single column (or row) its first cell is the only heading there is.
            for (int c = src.Column < src.Column2 ? src.Column + 1 : src.Column; c <= src.Column2 && src.Row < src.Row2; c++)
            {
                headerRow |= IsText(sheet.GetValue(src.Row, c));
            }
            for (int r = src.Row < src.Row2 ? src.Row + 1 : src.Row; r <= src.Row2 && src.Column < src.Column2; r++)
            {
                headerColumn |= IsText(sheet.GetValue(r, src.Column));
            }
            if (src.Row < src.Row2 && src.Column < src.Column2 && sheet.GetValue(src.Row, src.Column) == null)
            {
                headerRow = true;
                headerColumn = true;
            }
            int firstRow = src.Row + (headerRow ? 1 : 0);
            int firstColumn = src.Column + (headerColumn ? 1 : 0);
            int dataRows = src.Row2 - firstRow + 1;
            int dataColumns = src.Column2 - firstColumn + 1;
            if (plotBy == RowCol.Undefined)
            {
                plotBy = dataRows >= dataColumns ? RowCol.Column : RowCol.Row;
            }
            _plotBy = plotBy;
            EmptyType = type;
            var series = new List<Series>();
            if (plotBy == RowCol.Column)
            {
                for (int c = firstColumn; c <= src.Column2; c++)
                {
                    string name = headerRow ? Text(sheet.GetValue(src.Row, c)) : null;
                    series.Add(new Series(name, type, Math.Max(0, dataRows)) { Values = new Reference(firstRow, c, src.Row2, c), NameCell = headerRow ? new Reference(src.Row, c, src.Row, c) : Reference.Empty });
                }
            }
            else
            {
                for (int r = firstRow; r <= src.Row2; r++)
                {
                    string name = headerColumn ? Text(sheet.GetValue(r, src.Column)) : null;
                    series.Add(new Series(name, type, Math.Max(0, dataColumns)) { Values = new Reference(r, firstColumn, r, src.Column2), NameCell = headerColumn ? new Reference(r, src.Column, r, src.Column) : Reference.Empty });
                }
            }
            foreach (Series s in series)
            {
                s.Owner = this;
            }
            _series = series;
        }

        /// <summary>A copy of everything a chart command can change, for undo.</summary>
        internal ChartObject Snapshot()
        {
            ChartObject copy = (ChartObject)MemberwiseClone();
            copy._series = _series.ConvertAll(s => s.Clone());
            copy.Legend = Legend == null ? null : new Legend { Position = Legend.Position };
            copy.ChartTitle = ChartTitle == null ? null : new ChartTitle { IncludeInLayout = ChartTitle.IncludeInLayout };
            copy.Lines = (bool[])Lines.Clone();
            copy._gridlines = new Dictionary<KeyValuePair<AxisType, AxisGroup>, bool[]>();
            foreach (var pair in _gridlines)
            {
                copy._gridlines[pair.Key] = (bool[])pair.Value.Clone();
            }
            copy._axisTitles = new HashSet<KeyValuePair<AxisType, AxisGroup>>(_axisTitles);
            return copy;
        }

        internal void Restore(ChartObject snapshot)
        {
            ChartObject s = snapshot.Snapshot();
            _series = s._series;
            foreach (Series series in _series)
            {
                series.Owner = this;
            }
            _plotBy = s._plotBy;
            EmptyType = s.EmptyType;
            Legend = s.Legend;
            ChartTitle = s.ChartTitle;
            ChartColor = s.ChartColor;
            Lines = s.Lines;
            _gridlines = s._gridlines;
            _axisTitles = s._axisTitles;
            Source = s.Source;
            Name = s.Name;
            Left = s.Left;
            Top = s.Top;
            Width = s.Width;
            Height = s.Height;
        }

        /// <summary>
        /// The chart as the workbook's extension part keeps it: what a snapshot holds, the name
        /// and place of its frame and the sheet's chart count, so that it comes back on open.
        /// </summary>
        internal XElement ToXml(GraphicFrame frame, int chartNumber)
        {
            var chart = new XElement("chart", new XAttribute("name", Name), new XAttribute("frame", frame.Name), new XAttribute("number", chartNumber),
                new XAttribute("left", frame.Left), new XAttribute("top", frame.Top), new XAttribute("width", frame.Width), new XAttribute("height", frame.Height),
                new XAttribute("source", Join(Source)), new XAttribute("plotBy", _plotBy), new XAttribute("type", EmptyType), new XAttribute("color", ChartColor),
                new XAttribute("lines", string.Join(" ", Lines)), Legend == null ? null : new XAttribute("legend", Legend.Position),
                ChartTitle == null ? null : new XAttribute("title", ChartTitle.IncludeInLayout));
            foreach (Series s in _series)
            {
                var series = new XElement("series", s.Name == null ? null : new XAttribute("name", s.Name), new XAttribute("type", s.ChartType),
                    new XAttribute("axis", s.AxisGroup), new XAttribute("points", s.Points.Count), new XAttribute("values", Join(s.Values)), new XAttribute("nameCell", Join(s.NameCell)),
                    new XAttribute("errorBar", s.ErrorBarType), new XAttribute("errorAmount", s.ErrorBarAmount),
                    new XAttribute("labels", s.DataLabels.Visible), new XAttribute("labelPosition", s.DataLabels.Position), new XAttribute("labelShape", s.DataLabels.Shape));
                foreach (var pair in s.DataLabels.Own)
                {
                    series.Add(new XElement("label", new XAttribute("point", pair.Key), pair.Value.OwnVisible.HasValue ? new XAttribute("visible", pair.Value.OwnVisible.Value) : null,
                        pair.Value.OwnPosition.HasValue ? new XAttribute("position", pair.Value.OwnPosition.Value) : null));
                }
                chart.Add(series);
            }
            foreach (var pair in _gridlines)
            {
                chart.Add(new XElement("gridlines", new XAttribute("axis", pair.Key.Key), new XAttribute("group", pair.Key.Value), new XAttribute("shown", string.Join(" ", pair.Value))));
            }
            foreach (var key in _axisTitles)
            {
                chart.Add(new XElement("axisTitle", new XAttribute("axis", key.Key), new XAttribute("group", key.Value)));
            }
            return chart;
        }

        /// <summary>A chart of the sheet's drawing made again from what <see cref="ToXml"/> wrote, not yet placed.</summary>
        internal static ChartObject FromXml(WorksheetDrawing drawing, XElement element)
        {
            var chart = new ChartObject(drawing, (string)element.Attribute("name"), ReferenceOf(element, "source"))
            {
                Left = (double)element.Attribute("left"),
                Top = (double)element.Attribute("top"),
                Width = (double)element.Attribute("width"),
                Height = (double)element.Attribute("height"),
                _plotBy = Enum.Parse<RowCol>((string)element.Attribute("plotBy")),
                EmptyType = Enum.Parse<ChartType>((string)element.Attribute("type")),
                ChartColor = (int)element.Attribute("color"),
                Lines = Flags(element, "lines"),
                Legend = element.Attribute("legend") == null ? null : new Legend { Position = Enum.Parse<LegendPosition>((string)element.Attribute("legend")) },
                ChartTitle = element.Attribute("title") == null ? null : new ChartTitle { IncludeInLayout = (bool)element.Attribute("title") },
                _gridlines = new Dictionary<KeyValuePair<AxisType, AxisGroup>, bool[]>(),
            };
            foreach (XElement e in element.Elements("series"))
            {
                var s = new Series((string)e.Attribute("name"), Enum.Parse<ChartType>((string)e.Attribute("type")), (int)e.Attribute("points"))
                {
                    AxisGroup = Enum.Parse<AxisGroup>((string)e.Attribute("axis")),
                    Values = ReferenceOf(e, "values"),
                    NameCell = e.Attribute("nameCell") == null ? Reference.Empty : ReferenceOf(e, "nameCell"),
                    ErrorBarType = Enum.Parse<ErrorBarType>((string)e.Attribute("errorBar")),
                    ErrorBarAmount = (int)e.Attribute("errorAmount"),
                    Owner = chart,
                };
                s.DataLabels.Visible = (bool)e.Attribute("labels");
                s.DataLabels.Position = Enum.Parse<DataLabelPosition>((string)e.Attribute("labelPosition"));
                s.DataLabels.Shape = Enum.Parse<AutoShapeType>((string)e.Attribute("labelShape"));
                foreach (XElement l in e.Elements("label"))
                {
                    DataLabel label = s.DataLabels[(int)l.Attribute("point")];
                    label.OwnVisible = (bool?)l.Attribute("visible");
                    label.OwnPosition = l.Attribute("position") == null ? null : Enum.Parse<DataLabelPosition>((string)l.Attribute("position"));
                }
                chart._series.Add(s);
            }
            foreach (XElement e in element.Elements("gridlines"))
            {
                chart._gridlines[Axis(e)] = Flags(e, "shown");
            }
            foreach (XElement e in element.Elements("axisTitle"))
            {
                chart._axisTitles.Add(Axis(e));
            }
            return chart;
        }

        private static string Join(Reference reference)
        {
            return FormattableString.Invariant($"{reference.Row} {reference.Column} {reference.Row2} {reference.Column2}");
        }

        private static Reference ReferenceOf(XElement element, string name)
        {
            int[] n = ((string)element.Attribute(name)).Split(' ').Select(t => int.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            return new Reference(n[0], n[1], n[2], n[3]);
        }

        private static bool[] Flags(XElement element, string name)
        {
            return ((string)element.Attribute(name)).Split(' ').Select(bool.Parse).ToArray();
        }

        private static KeyValuePair<AxisType, AxisGroup> Axis(XElement element)
        {
            return new KeyValuePair<AxisType, AxisGroup>(Enum.Parse<AxisType>((string)element.Attribute("axis")), Enum.Parse<AxisGroup>((string)element.Attribute("group")));
        }

        private Axis MakeAxis(AxisType type, AxisGroup group)
        {
            return new Axis(type, group)
            {
                HasMajorGridlines = GetGridlines(type, group, true),
                HasMinorGridlines = GetGridlines(type, group, false),
                HasTitle = _axisTitles.Contains(new KeyValuePair<AxisType, AxisGroup>(type, group)),
            };
        }

        private static bool IsText(object value)
        {
            return value is string s && s.Length > 0;
        }

        internal static string Text(object value)
        {
            return value == null ? null : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>Pie, doughnut and the hierarchy charts have no axes.</summary>
        internal static bool HasAxes(ChartType type)
        {
            switch (type)
            {
                case ChartType.Pie:
                case ChartType.PieExploded:
                case ChartType.Pie3D:
                case ChartType.Pie3DExploded:
                case ChartType.PieOfPie:
                case ChartType.BarOfPie:
                case ChartType.Doughnut:
                case ChartType.DoughnutExploded:
                case ChartType.Doughnut3D:
                case ChartType.Treemap:
                case ChartType.Sunburst:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>The 3-D charts that spread their series along a depth axis.</summary>
        internal static bool HasDepthAxis(ChartType type)
        {
            switch (type)
            {
                case ChartType.Column3D:
                case ChartType.Line3D:
                case ChartType.Area3D:
                case ChartType.Surface3D:
                case ChartType.SurfaceWireframe:
                case ChartType.ConeCol:
                case ChartType.CylinderCol:
                case ChartType.PyramidCol:
                    return true;
                default:
                    return false;
            }
        }

        private static bool Is3DWithAxes(ChartType type)
        {
            switch (type)
            {
                case ChartType.Column3DClustered:
                case ChartType.Column3DStacked:
                case ChartType.Column3DStacked100:
                case ChartType.Bar3DClustered:
                case ChartType.Bar3DStacked:
                case ChartType.Bar3DStacked100:
                case ChartType.Area3DStacked:
                case ChartType.Area3DStacked100:
                    return true;
                default:
                    return false;
            }
        }

        internal void SetAxisTitle(AxisType type, AxisGroup group, bool shown)
        {
            var key = new KeyValuePair<AxisType, AxisGroup>(type, group);
            if (shown)
            {
                _axisTitles.Add(key);
            }
            else
            {
                _axisTitles.Remove(key);
            }
        }
    }
}
