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
        public VerticalAnchor VerticalAnchor { get; set; }

        public bool WrapText { get; set; }

        public TextOverflowType HorizontalOverflow { get; set; }

        public TextOverflowType VerticalOverflow { get; set; }

        public double InsetLeft { get; set; }

        public double InsetTop { get; set; }

        public double InsetRight { get; set; }

        public double InsetBottom { get; set; }
    }
}
