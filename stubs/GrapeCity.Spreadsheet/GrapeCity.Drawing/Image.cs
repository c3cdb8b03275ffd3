// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System.IO;

namespace GrapeCity.Drawing
{
    /// <summary>A picture, as the stream of its file.</summary>
    public partial class Image
    {
        public Stream Data { get; }
    }
}
