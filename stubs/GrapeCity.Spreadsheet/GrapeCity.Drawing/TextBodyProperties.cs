// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Spreadsheet.Drawing;

namespace GrapeCity.Drawing
{
    /// <summary>
    /// How text sits in its shape: the anchor, wrapping, what happens to text that does not fit,
    /// and the insets from the shape's edges in points (0.1 inch left and right, 0.05 inch top
    /// and bottom unless set).
    /// </summary>
    public partial class TextBodyProperties
    {
        public VerticalAnchor VerticalAnchor { get; }

        public bool WrapText { get; }

        public TextOverflowType HorizontalOverflow { get; }

        public TextOverflowType VerticalOverflow { get; }

        public double InsetLeft { get; }

        public double InsetTop { get; }

        public double InsetRight { get; }

        public double InsetBottom { get; }
    }
}
