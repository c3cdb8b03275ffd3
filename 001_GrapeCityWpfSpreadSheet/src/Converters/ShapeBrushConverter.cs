using System.Collections.Generic;
using System.Windows.Media;
using DrawingBrush = GrapeCity.Drawing.Brush;

namespace GrapeCity.Wpf.SpreadSheet.Converters
{
    /// <summary>
    /// Turns the engine's shape and chart brushes into WPF brushes, one frozen brush per colour,
    /// shared by every caller asking for that colour (as the legend swatches of a chart's series).
    /// </summary>
    public sealed class ShapeBrushConverter
    {
        private readonly Dictionary<uint, Brush> _brushes = new Dictionary<uint, Brush>();

        /// <summary>
        /// The WPF brush of an engine brush; null when it paints nothing of its own (none, Empty,
        /// or the fill of the group the shape is in).
        /// </summary>
        public Brush ConvertCore(DrawingBrush brush)
        {
            if (brush == null || ReferenceEquals(brush, DrawingBrush.Empty) || ReferenceEquals(brush, DrawingBrush.Group))
            {
                return null;
            }
            uint argb = brush.Argb;
            if (!_brushes.TryGetValue(argb, out Brush converted))
            {
                var solid = new SolidColorBrush(Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
                solid.Freeze();
                _brushes[argb] = converted = solid;
            }
            return converted;
        }
    }
}
