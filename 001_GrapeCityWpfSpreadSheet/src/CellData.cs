using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.CellType;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// What a viewport paints for one cell: its value, formula text and rendered format, plus the
    /// background that selection painting puts over the cell's own fill.
    /// </summary>
    public class CellData
    {
        /// <summary>
        /// Stands for a cell with nothing to paint (normal style, no value, no formula). Compared by
        /// reference, so it must never be changed.
        /// </summary>
        public static readonly CellData Empty = new CellData();

        /// <summary>
        /// The rendered format (style after conditional formats) of the cell. A field, so callers
        /// can change parts of it in place.
        /// </summary>
        internal CfExecutedResult CellFormatInternal;

        internal object Value;

        internal string Formula;

        internal bool IsSpilled;

        internal bool IsFormulaArray;

        /// <summary>
        /// A background that replaces the cell's fill, such as the selection colour; null for none.
        /// </summary>
        internal Brush OverrideBackground;

        public CellData()
        {
        }

        /// <summary>
        /// Creates the data of a cell that is not on a sheet, such as a cell type measuring a value.
        /// </summary>
        public static CellData Create(object value, CfExecutedResult cellFormat)
        {
            CellData data = new CellData();
            data.Value = value;
            data.CellFormatInternal = cellFormat;
            return data;
        }

        /// <summary>
        /// Gets the rendered format of the cell.
        /// </summary>
        public CfExecutedResult CellFormat => CellFormatInternal;

        /// <summary>
        /// Gets the cell type of the cell's number format, or null for the default one.
        /// </summary>
        public CellTypeBase CellType => CellFormatInternal.Format.NumberFormat.CellType as CellTypeBase;

        /// <summary>
        /// Whether the cell shows only its conditional-format visual: an icon set that hides the
        /// value, or a data bar that does.
        /// </summary>
        internal bool ShowCfOnly()
        {
            return (CellFormatInternal.IconSetRule != null && CellFormatInternal.IconSetRule.ShowIconOnly)
                || (CellFormatInternal.DatabarRule != null && !CellFormatInternal.DatabarRule.ShowValue);
        }

        /// <summary>
        /// Returns the line of one edge or diagonal of a border.
        /// </summary>
        internal static BorderLine GetBorder(Border border, BordersIndex index)
        {
            switch (index)
            {
                case BordersIndex.EdgeLeft:
                    return border.Left;
                case BordersIndex.EdgeTop:
                    return border.Top;
                case BordersIndex.EdgeRight:
                    return border.Right;
                case BordersIndex.EdgeBottom:
                    return border.Bottom;
                case BordersIndex.DiagonalDown:
                    return border.DiagonalDown ? border.Diagonal : BorderLine.NoLine;
                case BordersIndex.DiagonalUp:
                    return border.DiagonalUp ? border.Diagonal : BorderLine.NoLine;
                default:
                    return BorderLine.NoLine;
            }
        }
    }
}
