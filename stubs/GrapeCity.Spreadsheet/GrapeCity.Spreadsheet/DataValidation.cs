// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A data validation rule of a worksheet.</summary>
    public abstract partial class DataValidation
    {
        /// <summary>Stands for an empty cell value handed to a validator, which never gets null.</summary>
        public static readonly object Null = new object();
    }
}
