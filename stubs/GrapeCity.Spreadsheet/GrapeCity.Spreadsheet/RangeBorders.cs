// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    internal sealed partial class RangeBorders : IBorders
    {
        private readonly CellRange _range;

        internal RangeBorders(CellRange range)
        {
            _range = range;
        }

        public BorderLine this[BordersIndex index]
        {
            get { return XlStyles.ToBorder(_range.FirstStyle.Border)[index]; }
            set { _range.SetStyle(style => XlStyles.Apply(index, value, style.Border)); }
        }

        public void ApplyBorder(Border border)
        {
            _range.SetStyle(style => XlStyles.Apply(border, style.Border));
        }
    }
}
