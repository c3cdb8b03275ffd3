// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The blocks of a range; a plain range is its one block.</summary>
    internal sealed partial class RangeAreas : IAreas
    {
        private readonly IRange _range;

        internal RangeAreas(IRange range)
        {
            _range = range;
        }

        public int Count
        {
            get { return 1; }
        }

        public IRange this[int index]
        {
            get
            {
                if (index != 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                return _range;
            }
        }
    }
}
