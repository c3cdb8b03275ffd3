// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>
    /// The quick layouts of each chart family, numbered from 1 in the order the chart design
    /// ribbon lists them. A layout names the elements a chart shows; applying it shows those and
    /// hides the others the chart model keeps (title, legend, data labels, axis titles,
    /// gridlines, series/drop/high-low lines). Elements the model does not keep (data table,
    /// axis lines, trendlines, sizes of the second pie) are left as they are.
    /// Codes: T title; L:R/T/B legend side; D[:position] data labels of every series; DS: those
    /// of the last series only; DC: those of the last category only; HT/VT horizontal/vertical
    /// axis title; G/g major/minor gridlines of the value axis; HG/Hg, VG/Vg those of the
    /// horizontal/vertical axis; SL, DL, HL series, drop and high-low lines.
    /// </summary>
    internal static class ChartLayouts
    {
        private static readonly string[] Column =
        {
            "T L:R G", "T L:T D:OutsideEnd", "T L:B G", "L:B D:OutsideEnd", "T VT G", "T VT DC:OutsideEnd G",
            "L:R HT VT G g", "T HT VT", "T L:R HT VT G", "T L:R DS:InsideEnd G", "L:R G",
        };

        private static readonly string[] Bar =
        {
            "T L:R G", "T L:T D:OutsideEnd", "T L:B G", "L:B D:OutsideEnd", "T G", "T HT DC:OutsideEnd G",
            "L:R HT VT G g", "T L:R HT VT G", "T L:R DS:InsideEnd G", "L:R G",
        };

        private static readonly string[] ColumnStacked =
        {
            "T L:R G", "T L:T D:Center", "T L:B G", "L:B D:Center", "T VT G", "T HT VT DC:Center G",
            "L:R HT VT G g", "T L:R HT VT SL G", "T L:R DS:InsideEnd G", "L:R G",
        };

        private static readonly string[] BarStacked =
        {
            "T L:R G", "T L:T D:Center", "T L:B G", "L:B D:Center", "T G", "T HT VT DC:Center G",
            "L:R HT VT G g", "T L:R HT VT SL G", "T L:R DS:InsideEnd G", "L:R G",
        };

        private static readonly string[] Column3DStacked =
        {
            "T L:R G", "T L:T D:Center", "T L:B G", "L:B D:Center", "T VT G", "T HT VT DC:Center G", "L:R HT VT G g", "L:R G",
        };

        private static readonly string[] Bar3DStacked =
        {
            "T L:R G", "T L:T D:Center", "T L:B G", "L:B D:Center", "T G", "T HT VT DC:Center G", "L:R HT VT G g", "L:R G",
        };

        private static readonly string[] Column3D =
        {
            "T L:R G", "T L:T D:OutsideEnd", "T L:B G", "L:B D:OutsideEnd", "T VT G", "T VT DC:OutsideEnd G",
            "L:R HT VT G g", "T HT VT", "T L:R HT VT G", "L:R G",
        };

        private static readonly string[] Bar3D =
        {
            "T L:R G", "T L:T D:OutsideEnd", "T L:B G", "L:B D:OutsideEnd", "T G", "T HT DC:OutsideEnd G",
            "L:R HT VT G g", "T L:R HT VT G", "L:R G",
        };

        private static readonly string[] Line =
        {
            "T L:R VT G", "T L:T D:Right", "T L:B G", "L:B", "T VT G", "T VT DC:Right G",
            "L:R HT VT G DL", "T L:B D:Center", "T L:R D:Right G", "T L:R HT VT G HL", null, "L:R G",
        };

        private static readonly string[] Pie =
        {
            "T D:BestFit", "T L:T D:BestFit", "L:B", "D:BestFit", "T D:BestFit", "T L:R D:BestFit", "L:R",
        };

        private static readonly string[] PieOfPie =
        {
            "T D:BestFit", "T L:T D:BestFit", "L:B", "D:BestFit", "T D:BestFit", "T L:R D:BestFit", "T D:BestFit", "T D:BestFit", "L:R",
        };

        private static readonly string[] Area =
        {
            "T L:R VT G", "T L:T G", "T L:B G", "L:B D", "T G", "T L:R HT VT G g", "T L:R G DL", "L:R G",
        };

        private static readonly string[] Scatter =
        {
            "T L:R HT VT VG", "T L:T D:Right", "L:R HT VT HG Hg VG Vg", "L:B", "T L:R HT VT D:Right VG", "T L:R HT VT D:Right VG",
            "T L:R D:Right HG VG", "T L:B HG VG", "T L:R HT VT VG Vg", "L:R HT VT HG Hg VG Vg", "L:R VG",
        };

        private static readonly string[] Stock =
        {
            "T G", "D:Right", "T G", "T G", "HT VT G g", "T HT VT DS:Right G", "L:R G",
        };

        private static readonly string[] Radar = { "T L:R G", "T L:T D G", "T L:T D G g", "L:R G g" };

        private static readonly string[] Treemap = { "T L:T D", "T D", "L:B", "D", "T D", "T L:R D", "L:R" };

        private static readonly string[] Sunburst = { "T D", "T D", "T L:T D", "L:B", "D", "T L:R D" };

        private static readonly string[] Histogram = { "T G", "T D:OutsideEnd", "T D:InsideEnd" };

        private static readonly string[] Pareto = { "T G", "T D:InsideBase HT", "T D:OutsideEnd" };

        private static readonly string[] BoxWhisker = { "T G", "D:Right", "T G", "T HT VT G g", "L:R G" };

        private static readonly string[] Waterfall = { "T L:T D:OutsideEnd", "T L:T HT VT G", "T D:OutsideEnd", "T L:B", "L:T HT VT D:OutsideEnd" };

        private static readonly string[] Funnel = { "T D:Center", "T VT", "T D:Center", "T VT" };

        /// <summary>
        /// Gives the chart the elements of its family's layout (a combo chart counts as the type
        /// of its first series). A number the family has no layout for changes nothing.
        /// </summary>
        public static void Apply(ChartObject chart, int layout)
        {
            ChartType type = chart.ChartType;
            if (type == ChartType.Combo && chart.SeriesList.Count > 0)
            {
                type = chart.SeriesList[0].ChartType;
            }
            string[] family = FamilyOf(type);
            if (layout < 1 || layout > family.Length || family[layout - 1] == null)
            {
                return;
            }
            var codes = new HashSet<string>(family[layout - 1].Split(' '));
            bool horizontal = IsHorizontal(type);
            AxisType across = horizontal ? AxisType.Value : AxisType.Category;
            AxisType upward = horizontal ? AxisType.Category : AxisType.Value;

            chart.ChartTitle = codes.Contains("T") ? new ChartTitle() : null;
            chart.Legend = codes.Contains("L:R") ? new Legend { Position = LegendPosition.Right }
                : codes.Contains("L:T") ? new Legend { Position = LegendPosition.Top }
                : codes.Contains("L:B") ? new Legend { Position = LegendPosition.Bottom }
                : null;
            ApplyDataLabels(chart, codes);
            foreach (AxisGroup group in new[] { AxisGroup.Primary, AxisGroup.Secondary })
            {
                foreach (AxisType axis in new[] { AxisType.Category, AxisType.Value, AxisType.Depth })
                {
                    bool primary = group == AxisGroup.Primary;
                    chart.SetAxisTitle(axis, group, primary && ((axis == across && codes.Contains("HT")) || (axis == upward && codes.Contains("VT"))));
                    chart.SetGridlines(axis, group, true, primary && (Has(codes, axis, across, "G", "HG", "VG")));
                    chart.SetGridlines(axis, group, false, primary && (Has(codes, axis, across, "g", "Hg", "Vg")));
                }
            }
            chart.Lines = new[] { codes.Contains("SL"), codes.Contains("DL"), codes.Contains("HL") };
        }

        /// <summary>Whether the layout gives the axis gridlines: the value axis by valueCode, or the axis across or upward by its own code.</summary>
        private static bool Has(HashSet<string> codes, AxisType axis, AxisType across, string valueCode, string acrossCode, string upwardCode)
        {
            return (axis == AxisType.Value && codes.Contains(valueCode))
                || (axis != AxisType.Depth && codes.Contains(axis == across ? acrossCode : upwardCode));
        }

        private static void ApplyDataLabels(ChartObject chart, HashSet<string> codes)
        {
            string all = Find(codes, "D");
            string lastSeries = Find(codes, "DS");
            string lastCategory = Find(codes, "DC");
            List<Series> series = chart.SeriesList;
            for (int i = 0; i < series.Count; i++)
            {
                DataLabels labels = series[i].DataLabels;
                labels.Reset();
                labels.Visible = all != null || (lastSeries != null && i == series.Count - 1);
                labels.Position = Position(all ?? lastSeries ?? lastCategory);
                if (lastCategory != null && series[i].Points.Count > 0)
                {
                    DataLabel label = labels[series[i].Points.Count - 1];
                    label.OwnVisible = true;
                    label.Position = Position(lastCategory);
                }
            }
        }

        /// <summary>The code's position ("" when it has none), or null when the layout has no such code.</summary>
        private static string Find(HashSet<string> codes, string code)
        {
            foreach (string c in codes)
            {
                if (c == code)
                {
                    return string.Empty;
                }
                if (c.StartsWith(code + ":", StringComparison.Ordinal))
                {
                    return c.Substring(code.Length + 1);
                }
            }
            return null;
        }

        private static DataLabelPosition Position(string name)
        {
            DataLabelPosition position;
            return Enum.TryParse(name, out position) ? position : DataLabelPosition.NotSet;
        }

        /// <summary>Bar charts lie on their side: their value axis runs across.</summary>
        private static bool IsHorizontal(ChartType type)
        {
            return type != ChartType.BarOfPie && type.ToString().Contains("Bar");
        }

        private static string[] FamilyOf(ChartType type)
        {
            switch (type)
            {
                case ChartType.ColumnStacked:
                case ChartType.ColumnStacked100:
                    return ColumnStacked;
                case ChartType.Column3D:
                case ChartType.Column3DClustered:
                case ChartType.ConeCol:
                case ChartType.ConeColClustered:
                case ChartType.CylinderCol:
                case ChartType.CylinderColClustered:
                case ChartType.PyramidCol:
                case ChartType.PyramidColClustered:
                    return Column3D;
                case ChartType.Column3DStacked:
                case ChartType.Column3DStacked100:
                case ChartType.ConeColStacked:
                case ChartType.ConeColStacked100:
                case ChartType.CylinderColStacked:
                case ChartType.CylinderColStacked100:
                case ChartType.PyramidColStacked:
                case ChartType.PyramidColStacked100:
                    return Column3DStacked;
                case ChartType.BarClustered:
                    return Bar;
                case ChartType.BarStacked:
                case ChartType.BarStacked100:
                    return BarStacked;
                case ChartType.Bar3DClustered:
                case ChartType.ConeBarClustered:
                case ChartType.CylinderBarClustered:
                case ChartType.PyramidBarClustered:
                    return Bar3D;
                case ChartType.Bar3DStacked:
                case ChartType.Bar3DStacked100:
                case ChartType.ConeBarStacked:
                case ChartType.ConeBarStacked100:
                case ChartType.CylinderBarStacked:
                case ChartType.CylinderBarStacked100:
                case ChartType.PyramidBarStacked:
                case ChartType.PyramidBarStacked100:
                    return Bar3DStacked;
                case ChartType.Line3D:
                case ChartType.Line:
                case ChartType.LineMarkers:
                case ChartType.LineMarkersStacked:
                case ChartType.LineMarkersStacked100:
                case ChartType.LineStacked:
                case ChartType.LineStacked100:
                    return Line;
                case ChartType.Pie3D:
                case ChartType.Pie3DExploded:
                case ChartType.Pie:
                case ChartType.PieExploded:
                case ChartType.Doughnut:
                case ChartType.DoughnutExploded:
                    return Pie;
                case ChartType.PieOfPie:
                case ChartType.BarOfPie:
                    return PieOfPie;
                case ChartType.Area3D:
                case ChartType.Area3DStacked100:
                case ChartType.Area:
                case ChartType.AreaStacked:
                case ChartType.AreaStacked100:
                    return Area;
                case ChartType.Bubble:
                case ChartType.Bubble3DEffect:
                case ChartType.XYScatter:
                case ChartType.XYScatterLines:
                case ChartType.XYScatterLinesNoMarkers:
                case ChartType.XYScatterSmooth:
                case ChartType.XYScatterSmoothNoMarkers:
                    return Scatter;
                case ChartType.StockHLC:
                case ChartType.StockOHLC:
                case ChartType.StockVHLC:
                case ChartType.StockVOHLC:
                    return Stock;
                case ChartType.Radar:
                case ChartType.RadarFilled:
                case ChartType.RadarMarkers:
                    return Radar;
                case ChartType.Treemap:
                    return Treemap;
                case ChartType.Sunburst:
                    return Sunburst;
                case ChartType.Histogram:
                    return Histogram;
                case ChartType.Pareto:
                    return Pareto;
                case ChartType.BoxWhisker:
                    return BoxWhisker;
                case ChartType.Waterfall:
                    return Waterfall;
                case ChartType.Funnel:
                    return Funnel;
                default:
                    return Column;
            }
        }
    }
}
