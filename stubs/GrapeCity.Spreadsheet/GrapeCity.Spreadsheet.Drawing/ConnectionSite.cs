// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>A point on a shape's outline that connectors can attach to, numbered from 0.</summary>
    public partial class ConnectionSite
    {
        public int Index { get; }

        /// <summary>Where the site is, relative to the shape's top-left corner.</summary>
        public GrapeCity.Drawing.Point Position { get; }
    }
}
