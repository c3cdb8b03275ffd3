// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>The format a picture of a shape is made in.</summary>
    public enum CopyPictureFormat
    {
        Picture,
    }
}
