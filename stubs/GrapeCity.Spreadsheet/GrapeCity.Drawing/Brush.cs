// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Drawing
{
    /// <summary>A solid paint, as an ARGB value; Empty paints nothing.</summary>
    public partial class Brush
    {
        public static readonly Brush Empty = new Brush(0);

        public Brush(uint argb)
        {
            Argb = argb;
        }

        /// <summary>Alpha in the top byte, then red, green and blue.</summary>
        public uint Argb { get; }
    }
}
