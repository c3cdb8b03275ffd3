// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Globalization;
using GrapeCity.CalcEngine;
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet.Charts;

namespace GrapeCity.Spreadsheet.UI
{
    /// <summary>Helpers the chart dialogs and cell editing use.</summary>
    public static partial class UIHelper
    {
        /// <summary>The first accent colour of the default Office theme.</summary>
        private const uint Accent1 = 0xFF4472C4;

        /// <summary>
        /// The fill and the line a series is shown with in the legend: the colour the chart draws
        /// it in (its colour style's, the first accent for a series of no chart); line and
        /// scatter-with-lines series have a line and no fill, the others a fill and no line.
        /// </summary>
        public static (Brush, Pen) GetLegendEntryColor(ISeries series)
        {
            Series s = (Series)series;
            ChartObject chart = s.Owner;
            Brush brush = new Brush(chart == null ? Accent1 : chart.SeriesArgb(chart.SeriesList.IndexOf(s)));
            if (IsLine(s.ChartType))
            {
                return (Brush.Empty, new Pen(brush, 2.25));
            }
            return (brush, null);
        }

        /// <summary>Sets, in the per-series settings, the type and axis of the given series of a combo chart.</summary>
        public static void UpdateComboChartData(ChartCommand.SeriesChartTypeData[] settings, ISeries series, ChartType chartType, bool isSecondaryAxis)
        {
            Series s = (Series)series;
            int index = s.Owner == null ? -1 : s.Owner.SeriesList.IndexOf(s);
            foreach (ChartCommand.SeriesChartTypeData data in settings)
            {
                if (data.SeriesIndex == index)
                {
                    data.Type = chartType;
                    data.IsSecondaryAxis = isSecondaryAxis;
                }
            }
        }

        /// <summary>
        /// Whether a chart of the type can show that many series: the stock charts need exactly
        /// their price series (high-low-close 3, open-high-low-close and volume-high-low-close 4,
        /// volume-open-high-low-close 5); other types take any number.
        /// </summary>
        public static bool IsCompatibleSeriesCount(ChartType chartType, int count)
        {
            switch (chartType)
            {
                case ChartType.StockHLC:
                    return count == 3;
                case ChartType.StockOHLC:
                case ChartType.StockVHLC:
                    return count == 4;
                case ChartType.StockVOHLC:
                    return count == 5;
                default:
                    return true;
            }
        }

        /// <summary>The name of the known web colour nearest to the colour (by distance in red, green and blue).</summary>
        public static string GetClosestColorName(System.Drawing.Color color)
        {
            string best = string.Empty;
            double bestDistance = double.MaxValue;
            foreach (System.Drawing.KnownColor known in Enum.GetValues(typeof(System.Drawing.KnownColor)))
            {
                System.Drawing.Color candidate = System.Drawing.Color.FromKnownColor(known);
                if (candidate.IsSystemColor || candidate.A < 255)
                {
                    continue;
                }
                double dr = candidate.R - color.R;
                double dg = candidate.G - color.G;
                double db = candidate.B - color.B;
                double distance = dr * dr + dg * dg + db * db;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = candidate.Name;
                }
            }
            return best;
        }

        /// <summary>
        /// Reads typed text as a cell would take it: "=..." is a formula (expression, relative to
        /// the base cell), otherwise a number (with thousands separators, or a percent), TRUE or
        /// FALSE, a date, or else text (a leading apostrophe dropped). SystemInput reads numbers
        /// and dates by the system's culture, Auto by the given one or the workbook set's. False,
        /// with error 1, for a bare "=".
        /// </summary>
        public static bool ParseInput(Worksheet worksheet, string text, CultureInfo culture, int baseRow, int baseColumn, out IPrimitiveValue value, out Expression expression, out int error, ParseInputMode mode)
        {
            value = null;
            expression = null;
            error = 0;
            if (text != null && text.StartsWith("=", StringComparison.Ordinal))
            {
                if (text.Trim().Length == 1)
                {
                    error = 1;
                    return false;
                }
                expression = new Expression(text, baseRow, baseColumn);
                return true;
            }
            if (mode == ParseInputMode.SystemInput)
            {
                culture = CultureInfo.CurrentCulture;
            }
            else if (culture == null)
            {
                culture = worksheet?.WorkbookSet?.Culture ?? CultureInfo.CurrentCulture;
            }
            var result = new CellValue();
            value = result;
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            string trimmed = text.Trim();
            NumberStyles styles = NumberStyles.Float | NumberStyles.AllowThousands;
            double number;
            bool flag;
            DateTime date;
            if (double.TryParse(trimmed, styles, culture, out number))
            {
                result.SetValue(number);
            }
            else if (trimmed.EndsWith("%", StringComparison.Ordinal) && double.TryParse(trimmed.TrimEnd('%'), styles, culture, out number))
            {
                result.SetValue(number / 100);
            }
            else if (bool.TryParse(trimmed, out flag))
            {
                result.SetValue(flag);
            }
            else if (DateTime.TryParse(trimmed, culture, DateTimeStyles.None, out date))
            {
                result.SetValue(date);
            }
            else
            {
                result.SetValue(text.StartsWith("'", StringComparison.Ordinal) ? text.Substring(1) : text);
            }
            return true;
        }

        private static bool IsLine(ChartType type)
        {
            switch (type)
            {
                case ChartType.Line:
                case ChartType.LineStacked:
                case ChartType.LineStacked100:
                case ChartType.LineMarkers:
                case ChartType.LineMarkersStacked:
                case ChartType.LineMarkersStacked100:
                case ChartType.XYScatterLines:
                case ChartType.XYScatterLinesNoMarkers:
                case ChartType.XYScatterSmooth:
                case ChartType.XYScatterSmoothNoMarkers:
                case ChartType.Radar:
                case ChartType.RadarMarkers:
                    return true;
                default:
                    return false;
            }
        }
    }
}
