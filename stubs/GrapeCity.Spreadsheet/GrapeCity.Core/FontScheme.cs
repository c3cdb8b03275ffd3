// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Core
{
    /// <summary>The heading (major) and body (minor) fonts of a theme.</summary>
    public partial class FontScheme
    {
        public FontScheme(string major, string minor)
        {
            Major = new ThemeFontInfo(major);
            Minor = new ThemeFontInfo(minor);
        }

        public ThemeFontInfo Major { get; }

        public ThemeFontInfo Minor { get; }
    }
}
