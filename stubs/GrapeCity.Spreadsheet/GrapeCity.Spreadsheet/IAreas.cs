// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The separate blocks of a range.</summary>
    public partial interface IAreas
    {
        int Count { get; }

        IRange this[int index] { get; }
    }
}
