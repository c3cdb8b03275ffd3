using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// How a border line style is drawn and how it competes with others. Weight decides which of
    /// two lines on a shared edge wins; Thickness is the room the line takes in layout (0 to 3
    /// pixels); DrawingThickness is the pen width; the dash arrays are in pen widths.
    /// </summary>
    internal sealed class BorderLineData
    {
        internal BorderLineData(int weight, int thickness, double drawingThickness, double[] middleDash, double[] farDash = null, double strokeDashOffset = 0)
        {
            Weight = weight;
            Thickness = thickness;
            DrawingThickness = drawingThickness;
            MiddleDash = Freeze(middleDash);
            FarDash = Freeze(farDash ?? middleDash);
            StrokeDashOffset = strokeDashOffset;
        }

        private static DoubleCollection Freeze(double[] dashes)
        {
            var collection = dashes == null ? new DoubleCollection() : new DoubleCollection(dashes);
            collection.Freeze();
            return collection;
        }

        internal int Weight { get; }

        internal int Thickness { get; }

        internal double DrawingThickness { get; }

        /// <summary>
        /// The dashes of the main stroke (the inner stroke of a slanted line); empty for solid.
        /// </summary>
        internal DoubleCollection MiddleDash { get; }

        /// <summary>
        /// The dashes of the outer stroke of a slanted line.
        /// </summary>
        internal DoubleCollection FarDash { get; }

        internal double StrokeDashOffset { get; }
    }

    /// <summary>
    /// The drawing data of every border line style, ranked by weight from the empty line to the
    /// double line, the strongest.
    /// </summary>
    internal static class BorderLineStyleDatas
    {
        internal static readonly BorderLineData Empty = new BorderLineData(0, 0, 0, null);
        internal static readonly BorderLineData GridLine = new BorderLineData(1, 1, 1, null);
        internal static readonly BorderLineData Hair = new BorderLineData(2, 1, 1, new double[] { 1, 1 });
        internal static readonly BorderLineData Dotted = new BorderLineData(3, 1, 1, new double[] { 2, 2 });
        internal static readonly BorderLineData DashDotDot = new BorderLineData(4, 1, 1, new double[] { 9, 3, 3, 3, 3, 3 });
        internal static readonly BorderLineData DashDot = new BorderLineData(5, 1, 1, new double[] { 9, 3, 3, 3 });
        internal static readonly BorderLineData Dashed = new BorderLineData(6, 1, 1, new double[] { 3, 1 });
        internal static readonly BorderLineData Thin = new BorderLineData(7, 1, 1, null);
        internal static readonly BorderLineData MediumDashDotDot = new BorderLineData(8, 2, 2, new double[] { 4.5, 1.5, 1.5, 1.5, 1.5, 1.5 });
        internal static readonly BorderLineData SlantedDashDot = new BorderLineData(9, 2, 2, new double[] { 10, 1, 2, 1 }, new double[] { 10, 1, 2, 1 });
        internal static readonly BorderLineData MediumDashDot = new BorderLineData(10, 2, 2, new double[] { 4.5, 1.5, 1.5, 1.5 });
        internal static readonly BorderLineData MediumDashed = new BorderLineData(11, 2, 2, new double[] { 4.5, 1.5 });
        internal static readonly BorderLineData Medium = new BorderLineData(12, 2, 2, null);
        internal static readonly BorderLineData Thick = new BorderLineData(13, 3, 3, null);
        internal static readonly BorderLineData Double = new BorderLineData(14, 3, 1, null);
    }
}
