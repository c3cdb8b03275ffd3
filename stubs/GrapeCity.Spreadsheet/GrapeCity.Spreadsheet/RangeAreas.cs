// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The blocks of a range; a plain range is its one block.</summary>
    internal sealed partial class RangeAreas : IAreas
    {
        private readonly IRange[] _ranges;

        internal RangeAreas(IRange[] ranges)
        {
            _ranges = ranges;
        }

        public int Count
        {
            get { return _ranges.Length; }
        }

        public IRange this[int index]
        {
            get { return _ranges[index]; }
        }
    }
}
