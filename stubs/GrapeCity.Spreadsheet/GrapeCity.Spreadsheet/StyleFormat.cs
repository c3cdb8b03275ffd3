// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The full format of a cell: number format, font, fill, border, alignment and protection.</summary>
    public partial class StyleFormat
    {
        public static StyleFormat Empty
        {
            get { return new StyleFormat(); }
        }

        public StyleFormat()
        {
            Font = Font.Empty;
            Fill = Fill.Empty;
            Border = Border.Empty;
            Alignment = Alignment.Empty;
            NumberFormat = NumberFormat.Empty;
            Protection = Protection.Empty;
        }

        public NumberFormat NumberFormat { get; set; }

        public string NumberFormatCode
        {
            get { return NumberFormat.FormatCode; }
        }

        public Font Font { get; set; }

        public Fill Fill { get; set; }

        public Border Border { get; set; }

        public Alignment Alignment { get; set; }

        public Protection Protection { get; set; }

        /// <summary>Which parts a named style built from this format applies.</summary>
        public StyleFormatApplyment Applyment { get; set; } = StyleFormatApplyment.All;

        /// <summary>The name of the named style it is based on, if any.</summary>
        public string StyleName { get; set; }

        /// <summary>True when nothing differs from the workbook's Normal style.</summary>
        public bool IsNormalStyle()
        {
            return (NumberFormat.IsEmpty() || NumberFormat.FormatCode == "General") && (Fill.IsEmpty() || Fill.IsNoFill())
                && (Border.IsEmpty() || Border == Border.NoBorder) && Alignment.IsEmpty() && (StyleName == null || StyleName == "Normal");
        }

        /// <summary>Scales the font size by a zoom factor.</summary>
        public void ScaleFont(double factor)
        {
            var font = Font;
            if (font.Size > 0)
            {
                font.Size *= factor;
                Font = font;
            }
        }

        public IFormatter GetFormatter(Workbook workbook, System.Globalization.CultureInfo culture)
        {
            return NumberFormat.GetFormatter(culture ?? workbook?.WorkbookSet.Culture);
        }

        /// <summary>True when no part is set.</summary>
        public bool IsEmpty()
        {
            return NumberFormat.IsEmpty() && Font.IsEmpty() && Fill.IsEmpty() && Border.IsEmpty() && Alignment.IsEmpty() && Protection.IsEmpty();
        }

        /// <summary>Unsets every part.</summary>
        public void Clear()
        {
            Font = Font.Empty;
            Fill = Fill.Empty;
            Border = Border.Empty;
            Alignment = Alignment.Empty;
            NumberFormat = NumberFormat.Empty;
            Protection = Protection.Empty;
        }

        public StyleFormat Clone()
        {
            return (StyleFormat)MemberwiseClone();
        }
    }
}
