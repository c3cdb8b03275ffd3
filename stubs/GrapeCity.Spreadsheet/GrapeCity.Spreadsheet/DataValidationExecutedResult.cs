// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>Whether a value keeps to the validation rule of its cell.</summary>
    public partial struct DataValidationExecutedResult
    {
        public DataValidationExecutedResult(bool isValid)
        {
            IsValid = isValid;
        }

        public bool IsValid { get; }
    }
}
