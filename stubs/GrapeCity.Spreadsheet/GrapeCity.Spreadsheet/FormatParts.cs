// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The font, borders and fill of a StyleFormat, seen as the objects ranges give.</summary>
    internal sealed partial class FormatParts : IFont, IBorders, IInterior
    {
        private readonly StyleFormat _format;

        internal FormatParts(StyleFormat format)
        {
            _format = format;
        }

        #region IFont
        private void SetFont(Font font)
        {
            _format.Font = _format.Font.Merge(font);
        }

        string IFont.Name
        {
            get { return _format.Font.Name; }
            set { SetFont(new Font { Name = value }); }
        }

        double IFont.Size
        {
            get { return _format.Font.Size; }
            set { SetFont(new Font { Size = value }); }
        }

        bool IFont.Bold
        {
            get { return _format.Font.Bold; }
            set { SetFont(new Font { Bold = value }); }
        }

        bool IFont.Italic
        {
            get { return _format.Font.Italic; }
            set { SetFont(new Font { Italic = value }); }
        }

        bool IFont.Strikethrough
        {
            set { SetFont(new Font { Strikethrough = value }); }
        }

        UnderlineStyle IFont.Underline
        {
            get { return _format.Font.Underline; }
            set { SetFont(new Font { Underline = value }); }
        }

        Color IFont.Color
        {
            set { SetFont(new Font { Color = value }); }
        }

        bool IFont.Superscript
        {
            get { return _format.Font.Superscript; }
            set { SetFont(new Font { VerticalAlign = value ? VerticalTextAlignment.Superscript : VerticalTextAlignment.Baseline }); }
        }

        bool IFont.Subscript
        {
            get { return _format.Font.Subscript; }
            set { SetFont(new Font { VerticalAlign = value ? VerticalTextAlignment.Subscript : VerticalTextAlignment.Baseline }); }
        }

        void IFont.ApplyFont(Font font)
        {
            _format.Font = font.IsEmpty() ? GrapeCity.Spreadsheet.Font.Empty : _format.Font.Merge(font);
        }
        #endregion

        #region IBorders
        IBorder IBorders.this[BordersIndex index]
        {
            get
            {
                return new BorderEdge(() => _format.Border[index], line =>
                {
                    var border = _format.Border;
                    border[index] = line;
                    _format.Border = border;
                });
            }
        }

        void IBorders.ApplyBorder(Border border)
        {
            _format.Border = border;
        }
        #endregion

        #region IInterior
        GradientFillEffect IInterior.Gradient
        {
            get { return _format.Fill.GradientEffect; }
        }

        void IInterior.ApplyInterior(Fill fill)
        {
            _format.Fill = fill;
        }
        #endregion
    }
}
