// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Drawing
{
    /// <summary>
    /// What a view draws a shape as: a tree of visual shapes, each with its bounds and paint.
    /// The view implements it.
    /// </summary>
    public partial interface IVisualShape
    {
        Rectangle Bounds { get; set; }

        IVisualShape Parent { get; }

        bool ClipToBounds { get; set; }

        int ChildCount { get; }

        IVisualShape this[int index] { get; }

        void AddChild(IVisualShape child);

        /// <summary>Shows a picture drawn for the shape (a chart's), over its bounds.</summary>
        void AddPicture(IDrawingVisual picture);
    }
}
