// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.CalcEngine;

namespace GrapeCity.Spreadsheet.IO.OpenXml
{
    /// <summary>Lets a host write cell values the package format does not know; false leaves the value to the default export.</summary>
    public partial interface ICellExporter
    {
        Worksheet Worksheet { get; set; }

        bool Export(ExportContext context, int row, int column, object value, Expression expression, int cellStyleId, IPrimitiveValue result);

        bool Export(ExportContext context, string value, int styleDataId, IPrimitiveValue result);
    }
}
