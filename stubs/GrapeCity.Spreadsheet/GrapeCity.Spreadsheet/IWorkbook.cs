// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.IO;
using System.Text;
using GrapeCity.Spreadsheet.IO;
using GrapeCity.Spreadsheet.IO.OpenXml;

namespace GrapeCity.Spreadsheet
{
    public partial interface IWorkbook
    {
        string Name { get; set; }

        IWorksheet ActiveSheet { get; }

        IWorksheets Worksheets { get; }

        WorkbookSet WorkbookSet { get; }

        void Protect(WorkbookLocks locks, string password);

        bool Unprotect(string password);

        void Calculate();

        bool SaveAs(Stream stream, FileFormat fileFormat, Encoding encoding = null, ExportContext context = null);

        GrapeCity.Core.Theme Theme { get; set; }

        /// <summary>Takes over a copy of another theme.</summary>
        void ApplyTheme(GrapeCity.Core.Theme theme);

        IColorPalette Colors { get; set; }

        TableStyles TableStyles { get; }

        ITableStyle DefaultTableStyle { get; set; }

        WorkbookFeatures Features { get; }

        Styles Styles { get; }

        bool ShowHorizontalScroll { get; set; }

        bool ShowVerticalScroll { get; set; }

        bool ShowSheetTabs { get; set; }

        bool ProtectStructure { get; }

        Names Names { get; }
    }
}
