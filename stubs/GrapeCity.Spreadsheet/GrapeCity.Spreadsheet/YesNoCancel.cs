// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>An answer given ahead for a question an operation would ask, such as whether to replace a style of the same name.</summary>
    public enum YesNoCancel
    {
        Yes,
        No,
        Cancel,
    }
}
