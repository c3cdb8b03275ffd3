// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>A number format code such as "#,##0.00"; empty means General.</summary>
    public partial struct NumberFormat : IEquatable<NumberFormat>
    {
        public static readonly NumberFormat Empty = new NumberFormat();

        public static readonly NumberFormat General = new NumberFormat("General");

        /// <summary>A code that isn't well formed is refused (<see cref="ArgumentException"/>).</summary>
        public NumberFormat(string formatCode)
        {
            if (!string.IsNullOrEmpty(formatCode) && !IsWellFormed(formatCode))
            {
                throw new ArgumentException("Invalid number format code: " + formatCode, nameof(formatCode));
            }
            FormatCode = formatCode;
            CellType = null;
        }

        public string FormatCode { get; }

        /// <summary>
        /// Whether every quoted text and bracket closes, every escape (\), space (_) and fill (*)
        /// mark has its character, and there are at most four sections.
        /// </summary>
        private static bool IsWellFormed(string code)
        {
            int sections = 1;
            for (int i = 0; i < code.Length; i++)
            {
                switch (code[i])
                {
                    case '"':
                    case '[':
                        i = code.IndexOf(code[i] == '"' ? '"' : ']', i + 1);
                        if (i < 0)
                        {
                            return false;
                        }
                        break;
                    case ']':
                        return false;
                    case '\\':
                    case '_':
                    case '*':
                        if (++i >= code.Length)
                        {
                            return false;
                        }
                        break;
                    case ';':
                        sections++;
                        break;
                }
            }
            return sections <= 4;
        }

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
