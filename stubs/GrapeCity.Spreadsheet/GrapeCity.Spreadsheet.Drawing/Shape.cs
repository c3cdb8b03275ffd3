// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>A shape: a drawn figure with optional text, which can be selected, moved and sized.</summary>
    public partial class Shape : DrawingObject, IShape
    {
        public Shape()
        {
            ShowSelection = true;
            ShowRotation = true;
        }

        public override ShapeType Type
        {
            get { return ShapeType.Shape; }
        }

        /// <summary>Whether selecting the shape shows its selection handles.</summary>
        public bool ShowSelection { get; set; }

        /// <summary>Whether the selected shape shows its rotation handle.</summary>
        public bool ShowRotation { get; set; }

        /// <summary>A connector joins two shapes; it has no rotation handle or bounds of its own.</summary>
        public bool Connector { get; set; }

        /// <summary>The macro or hyperlink run when the shape is clicked, if any.</summary>
        public string Action { get; set; }

        public bool IsAssignedAction()
        {
            return !string.IsNullOrEmpty(Action);
        }

        public void Delete()
        {
            if (WorksheetDrawing != null)
            {
                WorksheetDrawing.Remove(this);
            }
        }
    }
}
