// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>How a broken validation rule is reported: refusing the value, or asking, or telling.</summary>
    public enum DataValidationErrorStyle
    {
        Stop = XLErrorStyle.Stop,
        Warning = XLErrorStyle.Warning,
        Information = XLErrorStyle.Information,
    }
}
