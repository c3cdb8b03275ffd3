// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Core
{
    /// <summary>One font of a theme's font scheme.</summary>
    public partial class ThemeFontInfo
    {
        internal ThemeFontInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>Sets the face; setting the body font also makes it the workbook's default font.</summary>
        public void SetFont(IWorkbook workbook, string name)
        {
            Name = name;
            if (workbook is Workbook book && book.Theme.FontScheme.Minor == this)
            {
                book.Xl.Style.Font.FontName = name;
            }
        }
    }
}
