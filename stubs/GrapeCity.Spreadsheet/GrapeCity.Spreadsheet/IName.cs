// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A defined name of a workbook.</summary>
    public partial interface IName
    {
        string Name { get; }

        /// <summary>What the name stands for: a formula or reference text, starting with "=".</summary>
        string RefersTo { get; }

        void Delete();
    }
}
