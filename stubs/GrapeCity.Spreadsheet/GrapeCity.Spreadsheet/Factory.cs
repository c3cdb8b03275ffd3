// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Globalization;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// Creates the model objects of a workbook set; a host derives from it to create its own kinds.
    /// </summary>
    public partial class Factory
    {
        internal static readonly Factory Default = new Factory();

        protected virtual WorkbookSet GetWorkbookSet(CultureInfo culture)
        {
            return new WorkbookSet(this, culture);
        }

        protected virtual Workbook GetWorkbook(WorkbookSet workbookSet, bool legacyMode)
        {
            return new Workbook(workbookSet, legacyMode);
        }

        protected virtual Worksheet GetWorksheet(string worksheetName, WorksheetType sheetType = WorksheetType.Spread, Workbook workbook = null)
        {
            return new Worksheet(worksheetName, sheetType, this);
        }

        protected virtual Styles GetStyles(Workbook workbook, bool legacyMode)
        {
            return new Styles(workbook);
        }

        public virtual GrapeCity.Spreadsheet.IO.OpenXml.ICellExporter GetCellExporter()
        {
            return null;
        }

        /// <summary>A new workbook set made by the default factory.</summary>
        public static WorkbookSet CreateWorkbookSet(CultureInfo culture)
        {
            return Default.GetWorkbookSet(culture ?? CultureInfo.CurrentCulture);
        }

        internal Workbook CreateWorkbook(WorkbookSet workbookSet)
        {
            return GetWorkbook(workbookSet, false);
        }

        internal Worksheet CreateWorksheet(string name, WorksheetType sheetType, Workbook workbook)
        {
            return GetWorksheet(name, sheetType, workbook);
        }

        internal Styles CreateStyles(Workbook workbook)
        {
            return GetStyles(workbook, false);
        }
    }
}
