// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Drawing
{
    /// <summary>What a line ends in, and how big that end is.</summary>
    public partial struct LineEnd
    {
        public ArrowheadStyle Type { get; }

        public ArrowheadWidth Width { get; }

        public ArrowheadLength Length { get; }
    }
}
