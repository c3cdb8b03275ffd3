// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The named cell styles of a workbook.</summary>
    public partial interface IStyles : System.Collections.Generic.IEnumerable<IStyle>
    {
        int Count { get; }

        IStyle this[int index] { get; }

        IStyle this[string name] { get; }

        IStyle this[BuiltInStyle builtInStyle] { get; }
    }
}
