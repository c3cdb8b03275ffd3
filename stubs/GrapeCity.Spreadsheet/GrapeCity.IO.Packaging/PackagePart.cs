// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.IO.Packaging
{
    /// <summary>A part of a workbook package (an entry of the .xlsx zip), named by its URI inside the package.</summary>
    public partial class PackagePart
    {
        public PackagePart(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }
}
