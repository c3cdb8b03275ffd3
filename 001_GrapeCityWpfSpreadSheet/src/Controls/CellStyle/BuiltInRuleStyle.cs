using GrapeCity.Spreadsheet;
using GcColor = GrapeCity.Spreadsheet.Color;

namespace GrapeCity.Wpf.SpreadSheet.Controls.CellStyle
{
    /// <summary>
    /// A preset format of the conditional-format rule dialogs ("Light Red Fill with Dark Red
    /// Text" and the like), or the Custom Format entry whose format the user makes.
    /// </summary>
    internal class BuiltInRuleStyle
    {
        internal BuiltInRuleStyle(string text, StyleFormat format, bool isCustom)
        {
            Text = text;
            Format = format;
            IsCustom = isCustom;
        }

        public string Text { get; private set; }

        public StyleFormat Format { get; internal set; }

        public bool IsCustom { get; private set; }

        /// <summary>
        /// A format of a font colour over a solid fill; an empty colour leaves that part out.
        /// </summary>
        internal static StyleFormat Create(GcColor fontColor, GcColor fillColor)
        {
            StyleFormat format = StyleFormat.Empty;
            if (!fontColor.IsEmpty())
            {
                Font font = format.Font;
                font.Color = fontColor;
                format.Font = font;
            }
            if (!fillColor.IsEmpty())
            {
                format.Fill = new Fill(PatternType.Solid, GcColor.Empty, fillColor);
            }
            return format;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
