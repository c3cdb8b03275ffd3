// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>What every drawing object offers, such as the group it belongs to.</summary>
    public partial interface IShapeBase
    {
        /// <summary>The group the object is in; null when it is not in one.</summary>
        GroupShape ParentGroup { get; }
    }
}
