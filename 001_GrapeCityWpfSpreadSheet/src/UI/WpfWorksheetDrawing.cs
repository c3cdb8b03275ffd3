using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Data;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Drawing;

namespace GrapeCity.Wpf.SpreadSheet.UI
{
	/// <summary>
	/// This class provides object for a drawing in GrapeCity WPF spread.
	/// </summary>
	public class WpfWorksheetDrawing : WorksheetDrawing
	{
		/// <summary>
		/// Kept alongside the base class so the overrides can reach the workbook and view settings
		/// of the sheet this drawing belongs to.
		/// </summary>
		private Worksheet _worksheet;

		/// <summary>
		/// Initializes a new instance of the <see cref="WpfWorksheetDrawing"/> class.
		/// </summary>
		/// <param name="worksheet">This argument specifies an object that represents Worksheet.</param>
		public WpfWorksheetDrawing(Worksheet worksheet)
			: base(worksheet)
		{
			_worksheet = worksheet;
		}

		/// <summary>
		/// Gets the rectangle that a shape occupies.
		/// </summary>
		/// <param name="context">An object contains graphical configuration and other information about drawing surface.</param>
		/// <param name="drawingObject">The object contains the rectangle to get.</param>
		/// <param name="paintingRectangle">The painting rectangle used to get display rectangle.</param>
		/// <returns>The value of the rectangle that a shape occupies.</returns>
		public override Rectangle GetDisplayRectangle(IDrawingContext context, DrawingObject drawingObject,
			Rectangle paintingRectangle)
		{
			// Graphic frames such as charts are sized from their frame geometry instead of by
			// drawing a visual shape.
			var graphicFrame = drawingObject as GraphicFrame;
			if (graphicFrame != null)
			{
				return GetDisplayRectangle(graphicFrame, paintingRectangle, true, false);
			}

			// An inverted painting rectangle is returned unchanged rather than measured.
			if (paintingRectangle.X > paintingRectangle.Right || paintingRectangle.Y > paintingRectangle.Bottom)
				return paintingRectangle;

			// Any drawing object that is not a graphic frame is expected to be a shape here; the
			// cast result is used without a null check.
			var shape = drawingObject as Spreadsheet.Drawing.Shape;

			var center = new Point(paintingRectangle.X + paintingRectangle.Width / 2, paintingRectangle.Y + paintingRectangle.Height / 2);
			var visualShape = shape.DrawShape(_worksheet.Workbook, context, paintingRectangle.Size);
			// A shape that reports no bounds is given the full painting size, so measuring yields
			// the painting area.
			if (visualShape.Bounds.IsEmpty)
				visualShape.Bounds = new Rectangle(new Point(), paintingRectangle.Size);
			var rect2 = context.MeasureVisualShape(visualShape);
			// The measured rectangle is relative to the shape origin; shifting it by the painting
			// location puts it in sheet coordinates.
			rect2.Offset(paintingRectangle.Location);
			return rect2;
		}

		/// <summary>
		/// Gets the rectangle that a shape occupies.
		/// </summary>
		/// <param name="context">An object contains graphical configuration and other information about drawing surface.</param>
		/// <param name="drawingObject">The object contains the rectangle to get.</param>
		/// <returns>The value of the rectangle that a shape occupies.</returns>
		public override Rectangle GetDisplayRectangle(IDrawingContext context, DrawingObject drawingObject)
		{
			var anchorRect = GetRectangleFromAnchorPoints(context, drawingObject,
				_worksheet.View.DisplayFormulas, true,
				context == null ? 1d : context.ZoomScaleIncludeDpi());
			return GetDisplayRectangle(drawingObject, anchorRect, true, false);
		}

		/// <summary>
		/// Makes the object's topmost group the only selected drawing object of the sheet, as a
		/// press on it does; null selects none, as a press on a cell does.
		/// </summary>
		/// <returns>Whether the selection changed.</returns>
		internal static bool Select(WorksheetDrawing drawing, DrawingObject drawingObject)
		{
			DrawingObject target = drawingObject == null ? null : drawingObject.Root;
			bool changed = false;
			for (int i = 0; i < drawing.Count; i++)
			{
				var item = (DrawingObject)drawing[i];
				bool selected = ReferenceEquals(item, target);
				if (item.Selected != selected)
				{
					item.Selected = selected;
					changed = true;
				}
			}
			return changed;
		}

		/// <summary>
		/// Deletes the selected drawing objects of the sheet through the workbook set's command
		/// manager, so undo brings them back.
		/// </summary>
		/// <returns>Whether any was selected.</returns>
		internal static bool DeleteSelected(WorksheetDrawing drawing)
		{
			DrawingObject[] selected = drawing.GetProcessingDrawingObjects();
			if (selected.Length == 0)
				return false;
			Worksheet sheet = drawing.Worksheet;
			sheet.WorkbookSet.CommandManager.Execute(new ShapeDeleteCommand(drawing, selected), sheet.Workbook);
			return true;
		}
	}
}
