// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>Several drawing objects of a worksheet taken together.</summary>
    public partial interface IShapeRange
    {
    }
}
