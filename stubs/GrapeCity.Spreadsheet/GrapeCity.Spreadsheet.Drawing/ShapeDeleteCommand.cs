// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Spreadsheet.Commands;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>
    /// Removes drawing objects (shapes and chart frames) of one worksheet through the command
    /// manager, so it can be undone: undo puts them back in their places, unselected.
    /// </summary>
    public sealed partial class ShapeDeleteCommand : Command
    {
        private readonly WorksheetDrawing _drawing;
        private readonly DrawingObject[] _shapes;
        private int[] _indexes;

        public ShapeDeleteCommand(WorksheetDrawing drawing, DrawingObject[] shapes)
            : base(drawing.Worksheet)
        {
            _drawing = drawing;
            _shapes = shapes;
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            _indexes = new int[_shapes.Length];
            for (int i = 0; i < _shapes.Length; i++)
            {
                _indexes[i] = _drawing.IndexOf(_shapes[i]);
            }
            foreach (DrawingObject shape in _shapes)
            {
                shape.Selected = false;
                _drawing.Remove(shape);
            }
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            // Put back lowest place first, so each lands where it stood.
            var order = (int[])_indexes.Clone();
            var shapes = (DrawingObject[])_shapes.Clone();
            System.Array.Sort(order, shapes);
            for (int i = 0; i < shapes.Length; i++)
            {
                _drawing.Add(shapes[i], order[i]);
            }
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }
    }
}
