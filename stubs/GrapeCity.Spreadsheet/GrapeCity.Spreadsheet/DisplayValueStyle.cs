// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>How a formatted value sits in its cell under General alignment.</summary>
    public enum DisplayValueStyle
    {
        NotSet,
        /// <summary>Text: left.</summary>
        Normal,
        /// <summary>Numbers and dates: right.</summary>
        ConvertedToNumber,
        /// <summary>Logical and error values: centered.</summary>
        ForceRight,
    }
}
