// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Commands;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>
    /// Moves or sizes a drawing object (a chart's frame takes its chart along) through the command
    /// manager, so it can be undone; the view is told of each move or resize and of its undo.
    /// </summary>
    public sealed partial class ShapeBoundsCommand : Command
    {
        private readonly DrawingObject _shape;
        private readonly double[] _bounds;
        private double[] _before;

        public ShapeBoundsCommand(DrawingObject shape, double left, double top, double width, double height)
            : base(shape.Root.WorksheetDrawing.Worksheet)
        {
            _shape = shape;
            _bounds = new[] { left, top, width, height };
        }

        protected override void SaveUndoStateCore()
        {
            _before = new[] { _shape.Left, _shape.Top, _shape.Width, _shape.Height };
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            Apply(_bounds);
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            Apply(_before);
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        private void Apply(double[] bounds)
        {
            bool sized = bounds[2] != _shape.Width || bounds[3] != _shape.Height;
            _shape.Left = bounds[0];
            _shape.Top = bounds[1];
            _shape.Width = bounds[2];
            _shape.Height = bounds[3];
            GraphicFrame frame = _shape as GraphicFrame;
            if (frame != null && frame.GraphicObject is ChartObject chart)
            {
                chart.Left = bounds[0];
                chart.Top = bounds[1];
                chart.Width = bounds[2];
                chart.Height = bounds[3];
            }
            WorksheetDrawing drawing = _shape.Root.WorksheetDrawing;
            if (drawing != null)
            {
                drawing.Changed(_shape, sized ? ShapeChangeType.Resize : ShapeChangeType.Move);
            }
        }
    }
}
