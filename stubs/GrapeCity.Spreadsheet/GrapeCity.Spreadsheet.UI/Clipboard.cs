// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System.Windows;

namespace GrapeCity.Spreadsheet.UI
{
    /// <summary>Asks the system clipboard what it holds.</summary>
    public static partial class Clipboard
    {
        /// <summary>Whether the clipboard holds data in the standard format with this number (13 is Unicode text).</summary>
        public static bool IsAvailable(int format)
        {
            return IsAvailable(DataFormats.GetDataFormat(format).Name);
        }

        /// <summary>Whether the clipboard holds data in the named format.</summary>
        public static bool IsAvailable(string format)
        {
            return System.Windows.Clipboard.ContainsData(format);
        }
    }
}
