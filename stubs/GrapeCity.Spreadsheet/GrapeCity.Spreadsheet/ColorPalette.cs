// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    internal sealed partial class ColorPalette : IColorPalette
    {
        private readonly int[] _rgb;

        internal ColorPalette(int[] rgb)
        {
            _rgb = rgb;
        }

        public int Count
        {
            get { return _rgb.Length; }
        }

        public Color this[int index]
        {
            get { return Color.FromArgb(unchecked((int)0xFF000000) | _rgb[index]); }
            set { _rgb[index] = value.ToArgb() & 0xFFFFFF; }
        }
    }
}
