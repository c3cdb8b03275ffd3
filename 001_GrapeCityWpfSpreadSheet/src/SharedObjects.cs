using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Converters;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using Color = GrapeCity.Spreadsheet.Color;
using WpfColor = System.Windows.Media.Color;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// What the painting code of one control shares: brushes made from sheet colours and fills (one
    /// frozen brush per colour or fill), and the border line layout engine. Clear drops the brushes,
    /// as when the workbook or its theme changes.
    /// </summary>
    public sealed class SharedObjects
    {
        private readonly Dictionary<Color, Brush> _colorBrushes = new Dictionary<Color, Brush>();
        private readonly Dictionary<Fill, Brush> _fillBrushes = new Dictionary<Fill, Brush>();
        private readonly BelnoRex _spread;
        private BorderLineLayoutEngine _borderLineLayoutEngine;

        internal SharedObjects(BelnoRex spread)
        {
            _spread = spread;
        }

        /// <summary>
        /// The workbook whose theme and palette resolve theme and indexed colours.
        /// </summary>
        private Workbook Workbook => _spread.WorkbookInternal;

        private readonly ShapeBrushConverter _shapeBrushConverter = new ShapeBrushConverter();

        /// <summary>
        /// Turns shape and chart paints into WPF brushes.
        /// </summary>
        internal ShapeBrushConverter ShapeBrushConverter => _shapeBrushConverter;

        internal BorderLineLayoutEngine BorderLineLayoutEngine => _borderLineLayoutEngine ?? (_borderLineLayoutEngine = new BorderLineLayoutEngine(_spread));

        /// <summary>
        /// Forgets every brush made so far.
        /// </summary>
        public void Clear()
        {
            _colorBrushes.Clear();
            _fillBrushes.Clear();
        }

        /// <summary>
        /// The WPF colour of a sheet colour; theme and indexed colours are resolved through the
        /// workbook first.
        /// </summary>
        internal WpfColor GetColor(Color color)
        {
            return GetColor(ref color);
        }

        /// <summary>
        /// The WPF colour of a sheet colour; theme and indexed colours are resolved through the
        /// workbook first.
        /// </summary>
        internal WpfColor GetColor(ref Color color)
        {
            Color argb = color;
            if (color.Type != ColorType.RGB && Workbook != null)
            {
                argb = Workbook.WorkbookSet.ColorManager.ToArgbColor(Workbook, color);
            }
            return WpfColor.FromArgb(argb.A, argb.R, argb.G, argb.B);
        }

        /// <summary>
        /// A frozen solid brush of a sheet colour, shared by every caller asking for that colour.
        /// </summary>
        internal Brush GetBrush(ref Color color)
        {
            if (!_colorBrushes.TryGetValue(color, out Brush brush))
            {
                var solid = new SolidColorBrush(GetColor(ref color));
                solid.Freeze();
                _colorBrushes[color] = brush = solid;
            }
            return brush;
        }

        /// <summary>
        /// A frozen brush of a fill, shared by every caller asking for that fill.
        /// </summary>
        internal Brush GetBrush(ref Fill fill)
        {
            if (!_fillBrushes.TryGetValue(fill, out Brush brush))
            {
                brush = RequireBrush(ref fill);
                if (brush.CanFreeze)
                {
                    brush.Freeze();
                }
                _fillBrushes[fill] = brush;
            }
            return brush;
        }

        /// <summary>
        /// A new brush of a fill that the caller owns: a solid fill is its colour; a gray pattern
        /// is a tile of pattern-coloured pixels over the background colour; a gradient runs
        /// through its stops.
        /// </summary>
        internal Brush RequireBrush(ref Fill fill)
        {
            if (fill.HasGradientEffect && fill.GradientEffect.Count > 0)
            {
                return CreateGradientBrush(fill.GradientEffect);
            }
            Color background = fill.BackgroundColor;
            Color pattern = fill.PatternColor;
            WpfColor back = background.IsEmpty() || background.IsAutoColor() ? Colors.White : GetColor(ref background);
            WpfColor fore = pattern.IsEmpty() || pattern.IsAutoColor() ? Colors.Black : GetColor(ref pattern);
            switch (fill.PatternType)
            {
                case PatternType.None:
                    return new SolidColorBrush(Colors.Transparent);
                case PatternType.Solid:
                    // A solid fill shows the pattern colour when it has one, else the background.
                    return new SolidColorBrush(pattern.IsEmpty() ? back : fore);
                default:
                    return CreatePatternBrush(fill.PatternType, fore, back);
            }
        }

        /// <summary>
        /// A linear gradient runs at its angle (0 left to right, 90 top to bottom); a path
        /// gradient grows from its rectangle (a corner or the centre) to the farthest corner.
        /// </summary>
        private Brush CreateGradientBrush(GradientFillEffect effect)
        {
            var stops = new GradientStopCollection();
            foreach (GrapeCity.Spreadsheet.GradientStop stop in effect.ColorStops)
            {
                stops.Add(new System.Windows.Media.GradientStop(GetColor(stop.Color), stop.Position));
            }
            if (effect.GradientType == GradientType.Path)
            {
                var origin = new Point((effect.Left + effect.Right) / 2, (effect.Top + effect.Bottom) / 2);
                double radius = Math.Max(Math.Max(origin.X, 1 - origin.X), Math.Max(origin.Y, 1 - origin.Y)) * Math.Sqrt(2);
                return new RadialGradientBrush(stops) { GradientOrigin = origin, Center = origin, RadiusX = radius, RadiusY = radius };
            }
            double angle = effect.Degree * Math.PI / 180;
            var direction = new Vector(Math.Cos(angle), Math.Sin(angle));
            return new LinearGradientBrush(stops, new Point(0.5 - direction.X / 2, 0.5 - direction.Y / 2), new Point(0.5 + direction.X / 2, 0.5 + direction.Y / 2));
        }

        /// <summary>
        /// Which pixels of a 4×4 tile (8×8 for Gray8 and Gray125) carry the pattern colour:
        /// Gray50 every other pixel, Gray75 three of four, Gray25 one of four, Gray125 one of
        /// eight, Gray8 one of sixteen.
        /// </summary>
        internal static bool IsPatternPixel(PatternType type, int x, int y)
        {
            switch (type)
            {
                case PatternType.Gray50:
                    return (x + y) % 2 == 0;
                case PatternType.Gray75:
                    return !(x % 2 == 0 && y % 2 == 0);
                case PatternType.Gray25:
                    return x % 2 == 0 && y % 2 == 0;
                case PatternType.Gray125:
                    return (x % 4 == 0 && y % 4 == 0) || (x % 4 == 2 && y % 4 == 2);
                case PatternType.Gray8:
                    return x % 4 == 0 && y % 4 == 0;
                default:
                    return true;
            }
        }

        private static Brush CreatePatternBrush(PatternType type, WpfColor fore, WpfColor back)
        {
            int size = type == PatternType.Gray8 || type == PatternType.Gray125 ? 8 : 4;
            var pixels = new GeometryGroup();
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    if (IsPatternPixel(type, x, y))
                    {
                        pixels.Children.Add(new RectangleGeometry(new Rect(x, y, 1, 1)));
                    }
                }
            }
            var drawing = new DrawingGroup();
            drawing.Children.Add(new GeometryDrawing(new SolidColorBrush(back), null, new RectangleGeometry(new Rect(0, 0, size, size))));
            drawing.Children.Add(new GeometryDrawing(new SolidColorBrush(fore), null, pixels));
            return new DrawingBrush(drawing)
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, size, size),
                ViewportUnits = BrushMappingMode.Absolute,
                Stretch = Stretch.None,
            };
        }

        /// <summary>
        /// The width in pixels a conditional-format icon takes before cell text: a square as high
        /// as the font's line plus a pixel of space on each side. isInLinearWidth gives it at 100%.
        /// </summary>
        internal int GetCfIconWidth(PaintingContext context, double fontSize, bool isInLinearWidth)
        {
            double zoom = isInLinearWidth ? 1d : context.ZoomScale;
            return (int)Math.Round(DrawingHelper.PointsToPixels(fontSize) * zoom, MidpointRounding.AwayFromZero) + 2;
        }

        /// <summary>
        /// The underline thickness of a run in pixels, at least one.
        /// </summary>
        internal static double GetUnderlineThicknessInPixels(TextRunProperties properties)
        {
            double thickness = properties.Typeface.UnderlineThickness * properties.FontRenderingEmSize;
            return Math.Max(1d, Math.Round(thickness, MidpointRounding.AwayFromZero));
        }
    }
}
