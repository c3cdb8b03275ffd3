using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Turns the paints of shapes and charts into WPF brushes.
    /// </summary>
    public sealed class ShapeBrushConverter
    {
        internal ShapeBrushConverter()
        {
        }

        /// <summary>
        /// A frozen solid brush of the paint's ARGB colour; null for no paint (null, Empty or a
        /// group's fill), so that nothing is drawn.
        /// </summary>
        internal Brush ConvertCore(GrapeCity.Drawing.Brush brush)
        {
            if (brush == null || ReferenceEquals(brush, GrapeCity.Drawing.Brush.Empty) || ReferenceEquals(brush, GrapeCity.Drawing.Brush.Group))
            {
                return null;
            }
            uint argb = brush.Argb;
            var result = new SolidColorBrush(Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
            result.Freeze();
            return result;
        }
    }
}
