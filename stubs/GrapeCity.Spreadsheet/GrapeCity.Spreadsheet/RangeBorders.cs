// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    internal sealed partial class RangeBorders : IBorders
    {
        private readonly CellRange _range;

        internal RangeBorders(CellRange range)
        {
            _range = range;
        }

        public IBorder this[BordersIndex index]
        {
            get
            {
                return new BorderEdge(
                    () => XlStyles.ToBorder(_range.FirstStyle.Border)[index],
                    line => _range.SetStyle(style => XlStyles.Apply(index, line, style.Border)));
            }
        }

        public void ApplyBorder(Border border)
        {
            _range.SetStyle(style => XlStyles.Apply(border, style.Border));
        }
    }
}
