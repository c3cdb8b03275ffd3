// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>
    /// A frame on the sheet that holds a graphic object such as a chart. It is selected, moved
    /// and sized as a shape is, but not turned.
    /// </summary>
    public partial class GraphicFrame : Shape
    {
        public GraphicFrame(object graphicObject)
        {
            GraphicObject = graphicObject;
            ShowRotation = false;
        }

        public override ShapeType Type
        {
            get { return ShapeType.GraphicFrame; }
        }

        public object GraphicObject { get; }

    }
}
