// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.Core;

namespace GrapeCity.Spreadsheet
{
    /// <summary>Resolves theme, indexed and automatic colors to plain ARGB colors for a workbook.</summary>
    public partial class ColorManager
    {
        internal ColorManager()
        {
        }

        public Color ToArgbColor(IWorkbook workbook, Color color)
        {
            int rgb;
            switch (color.Type)
            {
                case ColorType.Theme:
                    var colors = (workbook as Workbook)?.Theme.Colors ?? Color.ThemePalette;
                    rgb = color.Index >= 0 && color.Index < colors.Length ? colors[color.Index] : 0;
                    break;
                case ColorType.Indexed:
                    var palette = (workbook as Workbook)?.Palette ?? Color.Palette;
                    rgb = color.Index >= 0 && color.Index < palette.Length ? palette[color.Index] : 0;
                    break;
                case ColorType.Auto:
                    rgb = 0;
                    break;
                default:
                    return Color.FromArgb(color.ToArgb());
            }
            var resolved = Color.FromArgb(unchecked((int)0xFF000000) | rgb);
            resolved.Tint = color.Tint;
            return Color.FromArgb(resolved.ToArgb());
        }

        public Color ToArgbColor(IWorkbook workbook, SchemeColor color)
        {
            return ToArgbColor(workbook, color.ToColor());
        }
    }
}
