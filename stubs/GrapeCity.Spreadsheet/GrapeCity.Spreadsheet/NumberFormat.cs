// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>A number format code such as "#,##0.00"; empty means General.</summary>
    public partial struct NumberFormat : IEquatable<NumberFormat>
    {
        public static readonly NumberFormat Empty = new NumberFormat();

        public static readonly NumberFormat General = new NumberFormat("General");

        /// <summary>A code the format library can't read is refused (<see cref="ArgumentException"/>).</summary>
        public NumberFormat(string formatCode)
        {
            if (!string.IsNullOrEmpty(formatCode) && !new ExcelNumberFormat.NumberFormat(formatCode).IsValid)
            {
                throw new ArgumentException("Invalid number format code: " + formatCode, nameof(formatCode));
            }
            FormatCode = formatCode;
            CellType = null;
        }

        public string FormatCode { get; }

        /// <summary>The cell type that shows and edits the cells, if any.</summary>
        public ICellType CellType { get; set; }

        /// <summary>The cell type when it formats values itself, else a formatter for the code.</summary>
        public IFormatter GetFormatter(System.Globalization.CultureInfo culture)
        {
            return CellType as IFormatter ?? new NumberFormatter(FormatCode == null || FormatCode.Length == 0 ? "General" : FormatCode, culture);
        }

        /// <summary>As GetFormatter(culture), the culture defaulting to the workbook set's.</summary>
        public IFormatter GetFormatter(IWorkbook workbook, System.Globalization.CultureInfo culture)
        {
            return GetFormatter(culture ?? workbook?.WorkbookSet.Culture);
        }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(FormatCode) && CellType == null;
        }

        public bool Equals(NumberFormat other)
        {
            return FormatCode == other.FormatCode && Equals(CellType, other.CellType);
        }

        public override bool Equals(object obj)
        {
            return obj is NumberFormat other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(FormatCode, CellType);
        }

        public override string ToString()
        {
            return FormatCode ?? string.Empty;
        }
    }
}
