// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Drawing
{
    /// <summary>A solid paint, as an ARGB value; Empty paints nothing.</summary>
    public partial class Brush
    {
        public static readonly Brush Empty = new Brush(0);

        /// <summary>Stands for "the fill of the group the shape is in", not a paint of its own.</summary>
        public static readonly Brush Group = new Brush(0);

        public Brush(uint argb)
        {
            Argb = argb;
        }

        /// <summary>Alpha in the top byte, then red, green and blue.</summary>
        public uint Argb { get; }

        /// <summary>Whether the brush paints anything: it is neither Empty nor the group's fill, and not fully transparent.</summary>
        public bool Visible
        {
            get { return this != Empty && this != Group && (Argb >> 24) != 0; }
        }

        /// <summary>The brush's colour as a workbook colour.</summary>
        public GrapeCity.Spreadsheet.Color GetColor()
        {
            return GrapeCity.Spreadsheet.Color.FromArgb(unchecked((int)Argb));
        }
    }
}
