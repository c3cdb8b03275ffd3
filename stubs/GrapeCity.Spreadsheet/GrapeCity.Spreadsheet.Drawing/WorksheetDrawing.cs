// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Charts;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>
    /// The drawing layer of one worksheet: its shapes and chart frames, bottom to top. The view
    /// derives from it to measure objects on screen.
    /// </summary>
    public partial class WorksheetDrawing : IShapes, IChartObjects
    {
        private readonly List<DrawingObject> _objects = new List<DrawingObject>();
        private int _chartNumber;

        public WorksheetDrawing(Worksheet worksheet)
        {
            Worksheet = worksheet;
        }

        public Worksheet Worksheet { get; }

        public int Count
        {
            get { return _objects.Count; }
        }

        public IShape this[int index]
        {
            get { return (IShape)_objects[index]; }
        }

        ChartObject IChartObjects.this[int index]
        {
            get { return Charts()[index]; }
        }

        /// <summary>Whether any drawing object of the sheet is selected.</summary>
        public bool ContainsSelectedDrawingObjects
        {
            get { return _objects.Exists(o => o.Selected); }
        }

        public int SelectedDrawingObjectCount
        {
            get { return _objects.FindAll(o => o.Selected).Count; }
        }

        /// <summary>The selected drawing objects, the ones the user is working on.</summary>
        public DrawingObject[] GetProcessingDrawingObjects()
        {
            return _objects.FindAll(o => o.Selected).ToArray();
        }

        public IShapeRange Range(DrawingObject[] drawingObjects)
        {
            return new ShapeRange(drawingObjects);
        }

        /// <summary>
        /// Places a new chart. With fromSource its series are read from the selected cells (see
        /// ChartSource); otherwise it starts without series. A stock chart whose series are not
        /// its prices is not placed: null.
        /// </summary>
        public ChartObject AddChart(ChartType chartType, double left, double top, double width, double height, bool fromSource)
        {
            Reference source = fromSource ? ChartSource() : Reference.Empty;
            ChartObject chart = CreateChart(source);
            chart.Left = left;
            chart.Top = top;
            chart.Width = width;
            chart.Height = height;
            if (source.IsEmpty())
            {
                chart.ChartType = chartType;
            }
            else
            {
                chart.ReadSeries(RowCol.Undefined, chartType);
                if (!UI.UIHelper.IsCompatibleSeriesCount(chartType, chart.SeriesList.Count))
                {
                    return null;
                }
            }
            Add(new GraphicFrame(chart) { Name = chart.Name, Left = left, Top = top, Width = width, Height = height });
            return chart;
        }

        public void Delete()
        {
            foreach (DrawingObject o in _objects.ToArray())
            {
                Remove(o);
            }
        }

        /// <summary>A new chart named after the sheet's chart count ("Chart 1", "Chart 2", ...), not yet placed.</summary>
        internal ChartObject CreateChart(Reference source)
        {
            _chartNumber++;
            return new ChartObject(this, "Chart " + _chartNumber.ToString(CultureInfo.InvariantCulture), source);
        }

        /// <summary>
        /// Puts a copy of each chart of another sheet here, with its name, frame and everything a
        /// chart command can change; its series read this sheet's cells.
        /// </summary>
        internal void CopyCharts(WorksheetDrawing source)
        {
            foreach (DrawingObject o in source._objects)
            {
                GraphicFrame frame = o as GraphicFrame;
                if (frame != null && frame.GraphicObject is ChartObject chart)
                {
                    var copy = new ChartObject(this, chart.Name, chart.Source);
                    copy.Restore(chart);
                    Add(new GraphicFrame(copy) { Name = frame.Name, Left = frame.Left, Top = frame.Top, Width = frame.Width, Height = frame.Height });
                }
            }
            _chartNumber = Math.Max(_chartNumber, source._chartNumber);
        }

        /// <summary>The sheet's charts as the workbook's extension part keeps them, bottom to top.</summary>
        internal List<XElement> ChartsToXml()
        {
            return Charts().ConvertAll(chart => chart.ToXml(FrameOf(chart), _chartNumber));
        }

        /// <summary>Puts back a chart the extension part kept, on top, in a frame of its name and place, as <see cref="CopyCharts"/> does.</summary>
        internal void ReadChart(XElement element)
        {
            ChartObject chart = ChartObject.FromXml(this, element);
            Add(new GraphicFrame(chart) { Name = (string)element.Attribute("frame"), Left = chart.Left, Top = chart.Top, Width = chart.Width, Height = chart.Height });
            _chartNumber = Math.Max(_chartNumber, (int)element.Attribute("number"));
        }

        /// <summary>Adds the object on top, or at the given place from the bottom.</summary>
        internal void Add(DrawingObject drawingObject, int index = -1)
        {
            drawingObject.WorksheetDrawing = this;
            _objects.Insert(index < 0 || index > _objects.Count ? _objects.Count : index, drawingObject);
            Changed(drawingObject, ShapeChangeType.Insert);
        }

        internal int IndexOf(DrawingObject drawingObject)
        {
            return _objects.IndexOf(drawingObject);
        }

        internal void Remove(DrawingObject drawingObject)
        {
            if (_objects.Remove(drawingObject))
            {
                // Told while the object still knows its sheet.
                Changed(drawingObject, ShapeChangeType.Delete);
                drawingObject.WorksheetDrawing = null;
            }
        }

        /// <summary>Tells the workbook set's view that an object was added, removed or changed; a changed one is drawn again.</summary>
        internal void Changed(DrawingObject drawingObject, ShapeChangeType type)
        {
            UI.UIManager uiManager = Worksheet.WorkbookSet == null ? null : Worksheet.WorkbookSet.UIManager;
            if (uiManager != null)
            {
                uiManager.ShapeChanged(Worksheet, new ShapeEventArgs(drawingObject, type));
                if (type == ShapeChangeType.Change)
                {
                    uiManager.ShapeInvalidated(Worksheet, drawingObject);
                }
            }
        }

        /// <summary>The frame that holds the chart, or null when the chart is not on this sheet.</summary>
        internal GraphicFrame FrameOf(ChartObject chart)
        {
            return (GraphicFrame)_objects.Find(o => o is GraphicFrame f && ReferenceEquals(f.GraphicObject, chart));
        }

        /// <summary>
        /// Where an object is shown: its own place and size, in the drawing's units, when the
        /// view does not measure it otherwise.
        /// </summary>
        public virtual Rectangle GetDisplayRectangle(IDrawingContext context, DrawingObject drawingObject)
        {
            return new Rectangle(drawingObject.Left, drawingObject.Top,
                drawingObject.Left + drawingObject.Width, drawingObject.Top + drawingObject.Height);
        }

        /// <summary>Where an object is shown when painted into the given rectangle: the rectangle itself unless the view measures it.</summary>
        public virtual Rectangle GetDisplayRectangle(IDrawingContext context, DrawingObject drawingObject, Rectangle paintingRectangle)
        {
            return paintingRectangle;
        }

        private List<ChartObject> Charts()
        {
            var charts = new List<ChartObject>();
            foreach (DrawingObject o in _objects)
            {
                GraphicFrame frame = o as GraphicFrame;
                if (frame != null && frame.GraphicObject is ChartObject chart)
                {
                    charts.Add(chart);
                }
            }
            return charts;
        }

        /// <summary>
        /// The cells a new chart is read from: the selection within the sheet's used range (so a
        /// whole column or row reads only the cells in use), or the current region around the
        /// active cell when one cell is selected (none when either holds nothing).
        /// </summary>
        internal Reference ChartSource()
        {
            IRange selection = Worksheet.Selection;
            if (selection.RowCount > 1 || selection.ColumnCount > 1)
            {
                var used = Worksheet.Xl.RangeUsed();
                if (used == null)
                {
                    return Reference.Empty;
                }
                var source = new Reference(Math.Max(selection.Row, used.FirstRow().RowNumber() - 1), Math.Max(selection.Column, used.FirstColumn().ColumnNumber() - 1),
                    Math.Min(selection.Row2, used.LastRow().RowNumber() - 1), Math.Min(selection.Column2, used.LastColumn().ColumnNumber() - 1));
                return source.Row > source.Row2 || source.Column > source.Column2 ? Reference.Empty : source;
            }
            var region = Worksheet.Xl.Cell(selection.Row + 1, selection.Column + 1).CurrentRegion;
            if (region.IsEmpty())
            {
                return Reference.Empty;
            }
            return new Reference(region.FirstRow().RowNumber() - 1, region.FirstColumn().ColumnNumber() - 1,
                region.LastRow().RowNumber() - 1, region.LastColumn().ColumnNumber() - 1);
        }
    }
}
