using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Literal text of a date display format; it shows its text with or without a date.
    /// </summary>
    public class DateLiteralDisplayField : DateDisplayField
    {
        public DateLiteralDisplayField()
        {
        }

        public DateLiteralDisplayField(string text)
        {
            Text = text;
        }

        internal override string FormatDate(DateTime? date)
        {
            return Text ?? string.Empty;
        }
    }
}
