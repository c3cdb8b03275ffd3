// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Xml.Linq;

namespace GrapeCity.Spreadsheet
{
    /// <summary>A named style: a format and which of its parts it carries.</summary>
    internal sealed partial class Style : IStyle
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

        /// <summary>Kept out of style galleries.</summary>
        public bool Hidden { get; set; }

        internal void SetFormat(StyleFormat format)
        {
            Format = format;
        }

        /// <summary>The format the style holds, every part of it.</summary>
        public StyleFormat Format { get; private set; }

        /// <summary>
        /// The format the style gives cells, limited to the parts it includes. Applied, Normal gives the workbook's normal
        /// format with the parts it was given laid over it; given again to its cells after a change, only the parts it holds.
        /// </summary>
        internal StyleFormat IncludedFormat(bool applied)
        {
            var format = Format.Clone();
            if (applied && BuiltIn && Name == "Normal")
            {
                var normal = _styles.NormalStyle;
                Styles.Composite(ref normal, ref format);
                format = normal;
            }
            var empty = new StyleFormat();
            if (!IncludeNumber)
            {
                format.NumberFormat = empty.NumberFormat;
            }
            if (!IncludeFont)
            {
                format.Font = empty.Font;
            }
            if (!IncludeAlignment)
            {
                format.Alignment = empty.Alignment;
            }
            if (!IncludeBorder)
            {
                format.Border = empty.Border;
            }
            if (!IncludePatterns)
            {
                format.Fill = empty.Fill;
            }
            if (!IncludeProtection)
            {
                format.Protection = empty.Protection;
            }
            return format;
        }

        public IFont Font
        {
            get { return new FormatParts(this.Format); }
        }

        public IBorders Borders
        {
            get { return new FormatParts(this.Format); }
        }

        public IInterior Interior
        {
            get { return new FormatParts(this.Format); }
        }

        public string NumberFormat
        {
            set { Format.NumberFormat = new NumberFormat(value); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            set { var a = Format.Alignment; a.HAlignment = value; Format.Alignment = a; }
        }

        public VerticalAlignment VerticalAlignment
        {
            set { var a = Format.Alignment; a.VAlignment = value; Format.Alignment = a; }
        }

        public bool Locked
        {
            set { Format.Protection = new Protection(value, Format.Protection.Hidden); }
        }

        public bool IncludeNumber { get; set; }

        public bool IncludeFont { get; set; }

        public bool IncludeAlignment { get; set; }

        public bool IncludeBorder { get; set; }

        public bool IncludePatterns { get; set; }

        public bool IncludeProtection { get; set; }

        /// <summary>The custom style as the workbook's extension part keeps it: its name, the parts it includes and its format.</summary>
        internal XElement ToXml()
        {
            return new XElement("cellStyle", new XAttribute("name", Name), new XAttribute("includeNumber", IncludeNumber), new XAttribute("includeFont", IncludeFont),
                new XAttribute("includeAlignment", IncludeAlignment), new XAttribute("includeBorder", IncludeBorder), new XAttribute("includePatterns", IncludePatterns),
                new XAttribute("includeProtection", IncludeProtection),
                TableStyleElement.FieldsToXml("numberFormat", Format.NumberFormat), TableStyleElement.FieldsToXml("font", Format.Font), TableStyleElement.FieldsToXml("fill", Format.Fill),
                TableStyleElement.FieldsToXml("border", Format.Border), TableStyleElement.FieldsToXml("alignment", Format.Alignment), TableStyleElement.FieldsToXml("protection", Format.Protection));
        }

        public void Delete()
        {
            _styles.Remove(this);
        }
    }
}
