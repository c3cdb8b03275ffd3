// Stands in for the spreadsheet engine's chart renderer, which is not rebuilt: a plain picture of
// a chart drawn into the surface the view's factory makes.
using System;
using System.Collections.Generic;
using GrapeCity.Core;
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet.Drawing;

namespace GrapeCity.Spreadsheet.Charts
{
    public partial class ChartObject
    {
        /// <summary>The accents of the colourful colour styles (10 to 13), in turn; one with fewer than six repeats them at 60% luminance.</summary>
        private static readonly int[][] ColorfulAccents =
        {
            new[] { 0, 1, 2, 3, 4, 5 },
            new[] { 1, 3, 5 },
            new[] { 2, 4, 0 },
            new[] { 5, 4, 3 },
        };

        /// <summary>The luminance steps of the monochromatic colour styles (14 to 26), from dark to light.</summary>
        private static readonly double[] MonochromaticSteps = { 0.5, 0.65, 0.8, 1.0 };

        /// <summary>
        /// Draws the chart plainly into a picture of the given size that the sheet's factory makes
        /// (null when the factory makes none): a white frame with a grey rim, the title when it is
        /// shown (the only series' name, or "Chart Title"), and the values of the shown series as
        /// columns side by side, or as a line for line, scatter and radar types, over one scale
        /// that takes in zero, in the colours of the chart's colour style. No axes, gridlines,
        /// labels, legend or chart styles are drawn.
        /// </summary>
        internal IDrawingVisual Draw(IShape frame, Size size, double zoom)
        {
            Worksheet sheet = WorksheetDrawing.Worksheet;
            IDrawingVisual picture = sheet.Factory.CreateDrawingVisual((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height),
                CopyPictureFormat.Picture, true, frame);
            if (picture == null)
            {
                return null;
            }
            picture.DrawRectangle(new Brush(0xFFFFFFFF), new Pen(new Brush(0xFFD9D9D9), 1), new Rectangle(0, 0, size.Width, size.Height));
            double margin = 10 * zoom;
            double top = margin;
            if (ChartTitle != null)
            {
                string title = _series.Count == 1 && !string.IsNullOrEmpty(_series[0].Name) ? _series[0].Name : "Chart Title";
                picture.DrawText(title, 14 * zoom, new Brush(0xFF595959), new Rectangle(0, top, size.Width, top + 20 * zoom));
                top += 24 * zoom;
            }
            var plot = new Rectangle(margin, top, Math.Max(margin, size.Width - margin), Math.Max(top, size.Height - margin));

            var values = new List<double[]>();
            int points = 0;
            double min = 0;
            double max = 0;
            foreach (Series s in _series)
            {
                double[] v = s.Visible ? ReadValues(sheet, s.Values) : new double[0];
                values.Add(v);
                points = Math.Max(points, v.Length);
                foreach (double d in v)
                {
                    min = Math.Min(min, d);
                    max = Math.Max(max, d);
                }
            }
            if (points == 0)
            {
                return picture;
            }
            double range = max > min ? max - min : 1;
            double step = plot.Width / points;
            double zero = plot.Bottom - (0 - min) / range * plot.Height;
            int columns = _series.FindAll(s => !IsLine(s.ChartType)).Count;
            int column = 0;
            for (int i = 0; i < _series.Count; i++)
            {
                double[] v = values[i];
                var color = new Brush(SeriesArgb(i));
                if (IsLine(_series[i].ChartType))
                {
                    var line = new Point[v.Length];
                    for (int p = 0; p < v.Length; p++)
                    {
                        line[p] = new Point(plot.Left + step * (p + 0.5), plot.Bottom - (v[p] - min) / range * plot.Height);
                    }
                    picture.DrawLines(new Pen(color, 2 * zoom), line);
                    continue;
                }
                double width = step * 0.8 / columns;
                for (int p = 0; p < v.Length; p++)
                {
                    double x = plot.Left + step * (p + 0.1) + width * column;
                    double y = plot.Bottom - (v[p] - min) / range * plot.Height;
                    picture.DrawRectangle(color, null, new Rectangle(x, Math.Min(y, zero), x + width, Math.Max(y, zero)));
                }
                column++;
            }
            return picture;
        }

        /// <summary>
        /// The colour of the series at the index in the chart's colour style, through the
        /// workbook's theme: a colourful style takes its accents in turn; a monochromatic one takes
        /// one colour (accents 1 to 6 for 14 to 19, the text colour for 20, accents 1 to 6 for 21 to
        /// 26) in four luminance steps, dark to light up to 20 and light to dark after.
        /// </summary>
        internal uint SeriesArgb(int index)
        {
            SchemeColor color;
            if (ChartColor >= 14 && ChartColor <= 26)
            {
                int palette = ChartColor - 14;
                ThemeColors baseColor = palette == 6 ? ThemeColors.Text1 : ThemeColors.Accent1 + (palette < 6 ? palette : palette - 7);
                int step = index % MonochromaticSteps.Length;
                color = new SchemeColor(baseColor, ColorTransformType.LumMod, MonochromaticSteps[palette <= 6 ? step : MonochromaticSteps.Length - 1 - step]);
            }
            else
            {
                int[] accents = ColorfulAccents[ChartColor >= 10 && ChartColor <= 13 ? ChartColor - 10 : 0];
                int turn = index % (accents.Length == 6 ? 6 : accents.Length * 2);
                color = new SchemeColor(ThemeColors.Accent1 + accents[turn % accents.Length], ColorTransformType.LumMod, turn < accents.Length ? 1.0 : 0.6);
            }
            Worksheet sheet = WorksheetDrawing.Worksheet;
            Color argb = sheet.WorkbookSet == null ? color.ToColor() : sheet.WorkbookSet.ColorManager.ToArgbColor(sheet.Workbook, color);
            return unchecked((uint)argb.ToArgb());
        }

        /// <summary>The numbers in a series' cells (a date as its serial number); anything else counts as 0.</summary>
        private static double[] ReadValues(Worksheet sheet, Reference cells)
        {
            if (cells.IsEmpty())
            {
                return new double[0];
            }
            var values = new List<double>();
            for (int r = cells.Row; r <= cells.Row2; r++)
            {
                for (int c = cells.Column; c <= cells.Column2; c++)
                {
                    object value = sheet.GetValue(r, c);
                    values.Add(value is DateTime date ? date.ToOADate()
                        : value is string || !(value is IConvertible) ? 0 : Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            return values.ToArray();
        }

        /// <summary>Line, scatter and radar series are drawn as lines, the others as columns.</summary>
        private static bool IsLine(ChartType type)
        {
            return type >= ChartType.Line && type <= ChartType.Line3D
                || type >= ChartType.XYScatter && type <= ChartType.XYScatterLinesNoMarkers
                || type >= ChartType.Radar && type <= ChartType.RadarFilled;
        }
    }
}
