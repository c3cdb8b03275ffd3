using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.Exchangeable;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.Controls.Sheet;
using GrapeCity.Wpf.SpreadSheet.UI;
using ImportContext = GrapeCity.Spreadsheet.IO.OpenXml.ImportContext;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// The cell type of every cell that has none of its own: its fill as background, its value as
    /// formatted text. One instance per workbook; it is also the workbook styles' extension under
    /// <see cref="UNIVERSAL_CELL_TYPE_GUID"/>, which saves nothing.
    /// </summary>
    public class UniversalCellType : CellTypeBase, IExtension<Styles>
    {
        public static readonly Guid UNIVERSAL_CELL_TYPE_GUID = new Guid("6F1B0C8E-3D2A-4E5B-9C47-2A8D1E0F5B63");

        internal UniversalCellType(Workbook workbook)
        {
        }

        /// <summary>
        /// Gets the universal cell type of a workbook of the control.
        /// </summary>
        public static UniversalCellType FromWorkbook(Workbook workbook)
        {
            return ((WpfWorkbook)workbook).UniversalCellType;
        }

        protected override Guid UniqueKey => UNIVERSAL_CELL_TYPE_GUID;

        protected override ICellType Clone()
        {
            return this;
        }

        public override UIElement PaintBackground(PaintingContext paintingContext, int row, int column, CellData cellData)
        {
            return PaintBackground(paintingContext, row, column, cellData, true);
        }

        /// <summary>
        /// The cell's background: the selection or other override first, else its fill. With
        /// allowHover the hover brush of the control lights it while the pointer is over it. Null
        /// when there is neither a background nor a hover brush.
        /// </summary>
        public UIElement PaintBackground(PaintingContext paintingContext, int row, int column, CellData cellData, bool allowHover)
        {
            Brush background = null;
            if (cellData != null)
            {
                background = cellData.OverrideBackground;
                if (background == null)
                {
                    Fill fill = cellData.CellFormatInternal.Format.Fill;
                    if (!fill.IsEmpty())
                    {
                        background = paintingContext.Spread.SharedObjects.GetBrush(ref fill);
                    }
                }
            }
            Brush hover = allowHover ? paintingContext.HoverCellBackground : null;
            if (background == null && hover == null)
            {
                return null;
            }
            var element = new CellBackground(paintingContext.Viewport, row, column, background, hover);
            element.HoverManager = paintingContext.HoverManager;
            return element;
        }

        public override UIElement PaintContent(PaintingContext paintingContext, int row, int column, CellData cellData)
        {
            if (cellData == null || cellData.Value == null)
            {
                return null;
            }
            return new PlainTextCell(paintingContext, row, column, cellData.Value, ref cellData.CellFormatInternal);
        }

        protected internal override int GetPreferredWidth(PaintingContext paintingContext, object cellValue, ref CfExecutedResult cellFormat, double height)
        {
            FormattedText text = CreateFormattedText(paintingContext, cellValue, ref cellFormat, double.NaN);
            if (text == null)
            {
                return 0;
            }
            return (int)Math.Ceiling(text.WidthIncludingTrailingWhitespace + 2 * PlainTextCell.GetSpaceLeading(text.Height));
        }

        protected internal override int GetPreferredHeight(PaintingContext paintingContext, object cellValue, ref CfExecutedResult cellFormat, double width)
        {
            // Wrapped text is measured at the cell's width; other text takes one line.
            double maxWidth = cellFormat.Format.Alignment.WrapText ? width : double.NaN;
            FormattedText text = CreateFormattedText(paintingContext, cellValue, ref cellFormat, maxWidth);
            if (text == null)
            {
                return 0;
            }
            return (int)Math.Ceiling(text.Height);
        }

        /// <summary>
        /// The value as the cell shows it, in the cell's font at the context's zoom.
        /// </summary>
        private FormattedText CreateFormattedText(PaintingContext paintingContext, object cellValue, ref CfExecutedResult cellFormat, double maxWidth)
        {
            if (cellValue == null)
            {
                return null;
            }
            Workbook workbook = paintingContext.Workbook;
            ref StyleFormat format = ref cellFormat.Format;
            string text;
            if (cellValue is string s)
            {
                text = s;
            }
            else
            {
                IFormatter formatter = format.NumberFormat.GetFormatter(workbook, workbook.WorkbookSet.Culture);
                text = formatter.Format(cellValue, workbook.FormatOptions).Text;
            }
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            Font font = format.Font;
            FormattedText formattedText = DrawingHelper.ToFormattedText(paintingContext.Spread, text, ref font, out Typeface typeface, paintingContext.ZoomScale);
            if (!double.IsNaN(maxWidth) && maxWidth > 0)
            {
                formattedText.MaxTextWidth = maxWidth;
            }
            return formattedText;
        }

        #region IExtension<Styles>

        public Guid Key => UNIVERSAL_CELL_TYPE_GUID;

        public void Attach(Styles owner)
        {
        }

        public void ExportExtensionData(XmlWriter writer, ExportContext context, IExtensibleObject<Styles> extensibleObject, Guid key)
        {
        }

        public void ImportExtensionData(XmlReader reader, GrapeCity.IO.Packaging.PackagePart packagePart, ImportContext context, IExtensibleObject<Styles> extensibleObject, Guid key)
        {
            reader.Skip();
        }

        public bool IsRequiredExport(ExportContext context, Guid key)
        {
            return false;
        }

        #endregion
    }
}
