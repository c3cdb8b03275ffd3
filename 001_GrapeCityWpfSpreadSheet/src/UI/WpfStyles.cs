/*
 * Supplies WPF-specific style metrics to the spreadsheet core: default row height, row header
 * width, text measurement and style extensions read from files. Row height and text size are
 * measured through the workbook's WpfWorkbook spread control. Extension keys not handled here are
 * resolved first by that control and then by the base class.
 */
using System;
using System.Xml;
using GrapeCity.CalcEngine;
using GrapeCity.Drawing;
using GrapeCity.Native;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.Exchangeable;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.Controls.Sheet;
using ImportContext = GrapeCity.Spreadsheet.IO.OpenXml.ImportContext;

namespace GrapeCity.Wpf.SpreadSheet.UI
{

    internal sealed class WpfStyles : Styles
    {
        public WpfStyles(Workbook workbook) : base(workbook)
        {
        }

        /// <summary>
        /// Without autoFit the height is a fixed 22. With it, the universal cell type measures the
        /// sample text "1Ag" in the given font, and one is added to that height.
        /// </summary>
        protected override int GetPreferredRowHeight(ref Font font, bool autoFit = false)
        {
			if (autoFit)
			{
				var result = CfExecutedResult.Empty;
				result.Format.Font = font;

				var workbook = (WpfWorkbook)Workbook!;
				var spread = workbook.Spread;
				var paintingContext = new PaintingContext(spread, null);
				return workbook.UniversalCellType.GetPreferredHeight(paintingContext, "1Ag", ref result, 10000) + 1;
			}
			return 22;
		}

		internal int GetDefaultRowHeaderWidthInternal()
        {
            return GetDefaultRowHeaderWidth();
        }

        protected override int GetDefaultRowHeaderWidth()
        {
            return 50;
        }

        /// <summary>
        /// Measures at scale 1, then pads the width unless NoPadding is set: one space leading is
        /// added, or two with LeftAndRightPadding. For example, a width of 40 with a leading of 3
        /// gives 43, or 46 with both sides padded.
        /// </summary>
        protected Size MeasureText(string text, ref Font font, TextFormatFlags flags)
        {
            var workbook = (WpfWorkbook)Workbook;

            System.Windows.Media.FormattedText formattedText;
			double w, h;
			System.Windows.Media.Typeface typeface;
			formattedText = DrawingHelper.ToFormattedText(workbook.Spread, text, ref font, out typeface, 1d);
			w = formattedText.Width;
			h = formattedText.Height;

			if ((flags & TextFormatFlags.NoPadding) == 0)
			{
				if ((flags & TextFormatFlags.LeftAndRightPadding) == 0)
				{
					w += PlainTextCell.GetSpaceLeading(h);
				}
				else
				{
					w += PlainTextCell.GetSpaceLeading(h) * 2;
				}
			}

			return new Size(w, h);
		}

        protected override IExtension<Styles> CreateExtension(XmlReader reader, ImportContext context, Guid key)
        {
            if (key.Equals(UniversalCellType.UNIVERSAL_CELL_TYPE_GUID))
            {
                return UniversalCellType.FromWorkbook(Workbook);
            }
            object extension = BelnoRex.ResolveExtension(((WpfWorkbook)Workbook).Spread, key);
            if (extension is IExtension<Styles>)
            {
                return (IExtension<Styles>)extension;
            }
            return base.CreateExtension(reader, context, key);
        }
    }
}
