// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    internal sealed partial class RangeInterior : IInterior
    {
        private readonly CellRange _range;

        internal RangeInterior(CellRange range)
        {
            _range = range;
        }

        public GradientFillEffect Gradient
        {
            get { return ((Worksheet)_range.Worksheet).GetGradient(_range.Row, _range.Column); }
        }

        public void ApplyInterior(Fill fill)
        {
            _range.SetStyle(style => XlStyles.Apply(fill, style.Fill));
            if (!fill.IsEmpty())
            {
                foreach (CellRange area in _range.AreaRanges)
                {
                    ((Worksheet)_range.Worksheet).SetGradient(new Reference(area.Row, area.Column, area.Row2, area.Column2), fill.GradientEffect);
                }
            }
        }
    }
}
