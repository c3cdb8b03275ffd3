// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    internal sealed partial class RangeFont : IFont
    {
        private readonly CellRange _range;

        internal RangeFont(CellRange range)
        {
            _range = range;
        }

        private Font Current
        {
            get { return XlStyles.ToFont(_range.FirstStyle.Font); }
        }

        private void Set(Font font)
        {
            _range.SetStyle(style => XlStyles.Apply(font, style.Font));
        }

        public string Name
        {
            get { return Current.Name; }
            set { Set(new Font { Name = value }); }
        }

        public double Size
        {
            get { return Current.Size; }
            set { Set(new Font { Size = value }); }
        }

        public bool Bold
        {
            get { return Current.Bold; }
            set { Set(new Font { Bold = value }); }
        }

        public bool Italic
        {
            get { return Current.Italic; }
            set { Set(new Font { Italic = value }); }
        }

        public bool Strikethrough
        {
            set { Set(new Font { Strikethrough = value }); }
        }

        public UnderlineStyle Underline
        {
            get { return Current.Underline; }
            set { Set(new Font { Underline = value }); }
        }

        public Color Color
        {
            set { Set(new Font { Color = value }); }
        }

        public bool Superscript
        {
            get { return Current.Superscript; }
            set { Set(new Font { VerticalAlign = value ? VerticalTextAlignment.Superscript : VerticalTextAlignment.Baseline }); }
        }

        public bool Subscript
        {
            get { return Current.Subscript; }
            set { Set(new Font { VerticalAlign = value ? VerticalTextAlignment.Subscript : VerticalTextAlignment.Baseline }); }
        }

        public void ApplyFont(Font font)
        {
            Set(font);
        }
    }
}
