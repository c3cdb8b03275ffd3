// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.Spreadsheet;

namespace GrapeCity.Core
{
    /// <summary>A document theme: its fonts and its colors.</summary>
    public partial class Theme
    {
        public Theme()
        {
            FontScheme = new FontScheme("Calibri Light", "Calibri");
            Colors = (int[])Color.ThemePalette.Clone();
        }

        public string Name { get; set; } = "Office Theme";

        public FontScheme FontScheme { get; private set; }

        /// <summary>RGB values of the theme colors, in ThemeColors order.</summary>
        public int[] Colors { get; private set; }

        /// <summary>Replaces a theme font of the format by the face the theme names for it.</summary>
        public void GetRenderFont(Workbook workbook, ref StyleFormat format)
        {
            var font = format.Font;
            switch (font.ThemeFont)
            {
                case ThemeFont.Major:
                    font.Name = FontScheme.Major.Name;
                    break;
                case ThemeFont.Minor:
                    font.Name = FontScheme.Minor.Name;
                    break;
                default:
                    return;
            }
            format = format.Clone();
            format.Font = font;
        }

        public Theme Clone()
        {
            return new Theme
            {
                Name = Name,
                FontScheme = new FontScheme(FontScheme.Major.Name, FontScheme.Minor.Name),
                Colors = (int[])Colors.Clone(),
            };
        }
    }
}
