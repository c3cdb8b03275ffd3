// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A named style: a format and which of its parts it carries.</summary>
    public partial class Style : IStyle, IFont, IBorders, IInterior
    {
        private readonly Styles _styles;

        internal Style(Styles styles, string name, bool builtIn, StyleFormat format)
        {
            _styles = styles;
            Name = name;
            BuiltIn = builtIn;
            Format = format ?? new StyleFormat();
            IncludeNumber = IncludeFont = IncludeAlignment = IncludeBorder = IncludePatterns = IncludeProtection = true;
        }

        public string Name { get; }

        public bool BuiltIn { get; }

        /// <summary>The format the style gives, limited to the parts it includes.</summary>
        public StyleFormat Format { get; private set; }

        public IFont Font
        {
            get { return this; }
        }

        public IBorders Borders
        {
            get { return this; }
        }

        public IInterior Interior
        {
            get { return this; }
        }

        public string NumberFormat
        {
            get { return Format.NumberFormat.FormatCode ?? "General"; }
            set { Format.NumberFormat = new NumberFormat(value); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return Format.Alignment.HAlignment; }
            set { var a = Format.Alignment; a.HAlignment = value; Format.Alignment = a; }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return Format.Alignment.VAlignment; }
            set { var a = Format.Alignment; a.VAlignment = value; Format.Alignment = a; }
        }

        public bool Locked
        {
            get { return Format.Protection.IsEmpty() || Format.Protection.Locked; }
            set { Format.Protection = new Protection(value, Format.Protection.Hidden); }
        }

        public bool IncludeNumber { get; set; }

        public bool IncludeFont { get; set; }

        public bool IncludeAlignment { get; set; }

        public bool IncludeBorder { get; set; }

        public bool IncludePatterns { get; set; }

        public bool IncludeProtection { get; set; }

        public void Delete()
        {
            _styles.Remove(this);
        }

        #region IFont
        private void SetFont(Font font)
        {
            Format.Font = Format.Font.Merge(font);
        }

        string IFont.Name
        {
            get { return Format.Font.Name; }
            set { SetFont(new Font { Name = value }); }
        }

        double IFont.Size
        {
            get { return Format.Font.Size; }
            set { SetFont(new Font { Size = value }); }
        }

        bool IFont.Bold
        {
            get { return Format.Font.Bold; }
            set { SetFont(new Font { Bold = value }); }
        }

        bool IFont.Italic
        {
            get { return Format.Font.Italic; }
            set { SetFont(new Font { Italic = value }); }
        }

        bool IFont.Strikethrough
        {
            get { return Format.Font.Strikethrough; }
            set { SetFont(new Font { Strikethrough = value }); }
        }

        UnderlineStyle IFont.Underline
        {
            get { return Format.Font.Underline; }
            set { SetFont(new Font { Underline = value }); }
        }

        Color IFont.Color
        {
            get { return Format.Font.Color; }
            set { SetFont(new Font { Color = value }); }
        }

        VerticalTextAlignment IFont.VerticalAlign
        {
            get { return Format.Font.VerticalAlign; }
            set { SetFont(new Font { VerticalAlign = value }); }
        }

        bool IFont.Superscript
        {
            get { return Format.Font.Superscript; }
        }

        bool IFont.Subscript
        {
            get { return Format.Font.Subscript; }
        }

        ThemeFont IFont.ThemeFont
        {
            get { return Format.Font.ThemeFont; }
        }

        FontStyle IFont.Style
        {
            get { return Format.Font.Style; }
        }

        void IFont.ApplyFont(Font font)
        {
            Format.Font = font.IsEmpty() ? GrapeCity.Spreadsheet.Font.Empty : Format.Font.Merge(font);
        }
        #endregion

        #region IBorders
        BorderLine IBorders.this[BordersIndex index]
        {
            get { return Format.Border[index]; }
            set { var b = Format.Border; b[index] = value; Format.Border = b; }
        }

        void IBorders.ApplyBorder(Border border)
        {
            Format.Border = border;
        }
        #endregion

        #region IInterior
        PatternType IInterior.Pattern
        {
            get { return Format.Fill.PatternType; }
        }

        Color IInterior.Color
        {
            get { return Format.Fill.BackgroundColor; }
        }

        Color IInterior.PatternColor
        {
            get { return Format.Fill.PatternColor; }
        }

        GradientFillEffect IInterior.Gradient
        {
            get { return Format.Fill.GradientEffect; }
        }

        void IInterior.ApplyInterior(Fill fill)
        {
            Format.Fill = fill;
        }
        #endregion
    }
}
