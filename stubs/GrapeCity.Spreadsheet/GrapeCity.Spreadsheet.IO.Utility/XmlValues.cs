// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet.IO.Utility
{
    /// <summary>Reads the simple value forms of the package XML.</summary>
    internal static partial class XmlValues
    {
        /// <summary>An xsd:boolean: "1" or "true" is true, "0" or "false" false.</summary>
        public static bool ParseBoolean(string text)
        {
            switch (text?.Trim())
            {
                case "1":
                case "true":
                    return true;
                case "0":
                case "false":
                    return false;
                default:
                    throw new FormatException("'" + text + "' is not an XML boolean.");
            }
        }
    }
}
