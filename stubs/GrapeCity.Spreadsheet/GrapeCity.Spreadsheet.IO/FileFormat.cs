// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet.IO
{
    public enum FileFormat
    {
        OpenXml = 0,
        OpenXMLWorkbook = OpenXml,
        OpenXmlExcel2024 = OpenXml,
        OpenXmlMacroEnabled,
        Csv,
    }
}
