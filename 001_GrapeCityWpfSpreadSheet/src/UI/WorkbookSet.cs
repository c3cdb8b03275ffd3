/*
 * Plugs WPF-specific classes into the spreadsheet engine. WpfFactory overrides the engine's
 * factory hooks, so workbook sets, workbooks, worksheets, styles, drawing objects and the cell
 * exporter are all created as WPF types. WpfWorkbookSet hands the shared WpfFactory.Default to its
 * base, so the engine builds everything through it. The set also supplies SpreadWpfCommandManager,
 * which runs each command through the base manager and then updates the owning control: it
 * notifies the control of the change, and either copies the returned selection into the sheet view
 * or refreshes the data validation layer. WpfCellExporter writes a cell holding a BitmapImage out
 * as its source URI.
 */
using System.Globalization;
using System.Windows.Media;

using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Shapes;

namespace GrapeCity.Wpf.SpreadSheet.UI
{
    #region CreateWorkbookFactory

    /// <summary>
    /// WPF版用Excelファクトリクラスです。
    /// </summary>
    internal sealed class WpfFactory : Factory
    {
        /// <summary>
        /// The one shared instance. Every WpfWorkbookSet passes it to its base constructor, so all
        /// engine-side creation for a set goes through the overrides below.
        /// </summary>
        internal static readonly WpfFactory Default = new WpfFactory();
        public static WpfWorkbookSet CreateWorkbookSet(CultureInfo culture = null)
        {
            return new WpfWorkbookSet(culture);
        }

        protected override WorkbookSet GetWorkbookSet(CultureInfo culture)
        {
            return new WpfWorkbookSet(culture);
        }
        /// <summary>
        /// New workbooks get automatic row heights and auto formatting turned on. LCID 1041 is
        /// Japanese (Japan): for that culture the theme's major and minor fonts become Yu Gothic UI
        /// Light and Yu Gothic UI. For any other culture the theme fonts are left as created.
        /// </summary>
        protected override Workbook GetWorkbook(WorkbookSet workbookSet, bool legacyMode)
        {
            var wbk = new WpfWorkbook(workbookSet);
            wbk.CompatibleFeatures.AutoRowHeight = true;
            ((IWorkbook)wbk).Features.AutoFormatting = true;
            System.Globalization.CultureInfo culture = workbookSet.Culture;
            if (culture.LCID == 1041) {
                wbk.Theme.FontScheme.Major.SetFont(wbk, "Yu Gothic UI Light");
                wbk.Theme.FontScheme.Minor.SetFont(wbk, "Yu Gothic UI");
            }
            return wbk;
        }

        protected override Worksheet GetWorksheet(string worksheetName, WorksheetType sheetType = WorksheetType.Spread, Workbook workbook = null)
        {
            return new WpfWorksheet(worksheetName, sheetType, this);
        }

        protected override Styles GetStyles(Workbook workbook, bool legacyMode)
        {
            return new WpfStyles(workbook);
        }

        public override GrapeCity.Spreadsheet.Drawing.WorksheetDrawing CreateWorksheetDrawing(Worksheet worksheet)
        {
            return new WpfWorksheetDrawing(worksheet);
        }
        public override GrapeCity.Drawing.IDrawingVisual CreateDrawingVisual(int width, int height, 
            GrapeCity.Spreadsheet.Drawing.CopyPictureFormat displayFormat, bool compatible, 
            GrapeCity.Spreadsheet.Drawing.IShape shape, bool makeTransparent = false)
        {
            return new WpfDrawingVisual();
        }
        public override GrapeCity.Spreadsheet.IO.OpenXml.ICellExporter GetCellExporter()
        {
            return new WpfCellExporter();
        }
    }
    internal sealed class WpfCellExporter : GrapeCity.Spreadsheet.IO.OpenXml.ICellExporter
    {
        public Worksheet Worksheet { get; set; }
        /// <summary>
        /// Only a BitmapImage with a UriSource is handled. The URI's OriginalString, the text it
        /// was created from, is stored in result and true is returned. Any other value, or an image
        /// without a UriSource, returns false and leaves result untouched.
        /// </summary>
        public bool Export(GrapeCity.Spreadsheet.IO.OpenXml.ExportContext context, int row, int column, object value, GrapeCity.CalcEngine.Expression expression, int cellStyleId, GrapeCity.CalcEngine.IPrimitiveValue result)
        {
            var image = value as System.Windows.Media.Imaging.BitmapImage;
            if (image != null)
            {
                var uri = image.UriSource;
                if (uri != null)
                {
                    result.SetValue(uri.OriginalString, false);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// This overload returns false for every string input.
        /// </summary>
        public bool Export(GrapeCity.Spreadsheet.IO.OpenXml.ExportContext context, string value, int styleDataId, GrapeCity.CalcEngine.IPrimitiveValue result)
        {
            return false;
        }
    }

    #endregion

    #region WpfWorkbookSet
    /// <summary>
    /// Represents a group of WpfWorkbook objects within a the Wpf worksheet application.
    /// </summary>
    internal sealed class WpfWorkbookSet : WorkbookSet
    {
        public WpfWorkbookSet(System.Globalization.CultureInfo culture) : base(WpfFactory.Default, culture)
        {
        }

        protected override bool DefaultCompatibleCalcFeatures { get { return false; } }

        /// <summary>
        /// Only a WpfWorkbook is handled: its control's WorkbookInternal is cleared, so the control
        /// no longer refers to the removed workbook. Other workbook types get no action here.
        /// </summary>
        protected override void OnWorkbookRemoved(Workbook removedWorkbook, bool disposeAssociators)
        {
            if (removedWorkbook is WpfWorkbook wpfWorkbook)
            {
                var spread = wpfWorkbook.Spread;
                spread.WorkbookInternal = null;
            }
        }
        protected override CommandManager CreateCommandManager()
        {
            return new SpreadWpfCommandManager(this);
        }

        /// <summary>
        /// Every feature value except NONE is reported as supported.
        /// </summary>
        protected override bool IsSupported(SupportedFeatures feature)
        {
            if (feature == SupportedFeatures.NONE) return false;
            return true;
        }

    }
    #endregion

    internal sealed class SpreadWpfCommandManager : CommandManager
    {
        public SpreadWpfCommandManager(WorkbookSet workbookSet) : base(workbookSet) { }

        /// <summary>
        /// After a successful command, the view selection is replaced with the selection the
        /// command returned, and the first range's top-left cell becomes the active cell. The
        /// command changed the workbook, so its control tells its host.
        /// </summary>
        public override CommandResult Execute(Command command, IWorkbook workbook = null, bool notifyUI = true)
        {
            // The base manager runs the command. The UI follow-up below happens only when the
            // result reports Success, and the result is returned unchanged in both cases.
            var result = base.Execute(command, workbook, notifyUI);
            if (result.Success)
            {
                // These casts require the result's worksheet to be a Worksheet belonging to a
                // WpfWorkbook; anything else throws InvalidCastException here.
                var sheet = (Worksheet)result.Worksheet;
                var wbk = (WpfWorkbook)sheet.Workbook;
                var spread = wbk.Spread;
                spread?.OnWorkbookChanged();
                int len = result.SelectionLength;
                if (len != 0)
                {
                    WorksheetView view = sheet.View;
                    Reference r = result.GetSelection(0);
                    // The active cell moves to the top-left of the first returned range before the
                    // selections are rebuilt. ActiveCellIndex 0 then points at that first range
                    // once the loop adds it back. For example, with returned ranges B2:C3 and
                    // E5:E9, the active cell becomes B2 and the two ranges become the selection in
                    // that order.
                    view.SetActiveCell(r.Row, r.Column, false, false);
                    view.ActiveCellIndex = 0;
                    view.ClearSelections(false);
                    for (int i = 0; i < len; i++)
                    {
                        r = result.GetSelection(i);
                        view.AddSelection(r.Row, r.Column, r.Row2, r.Column2, false);
                    }
                    spread.InvalidateSelections(false);
                    spread.Workbook.WorkbookSet.UIManager.SheetActivateChanged();
                }
                else if ((result.ActionCategory & CommandCategory.Content) != 0)
                {
                    spread.RefreshDataValidationLayer(false);
                }
            }
            return result;
        }
    }
}
