// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>A drawing object as the worksheet's shape list hands it out.</summary>
    public partial interface IShape
    {
        ShapeType Type { get; }

        /// <summary>The object's 3-D settings.</summary>
        IThreeDFormat ThreeD { get; }

        /// <summary>Removes the object from its worksheet.</summary>
        void Delete();
    }
}
