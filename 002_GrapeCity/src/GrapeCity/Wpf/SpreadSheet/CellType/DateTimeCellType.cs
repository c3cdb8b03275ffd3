using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Edits the cell's date in a date-time editor with a drop-down calendar; the cell shows its
    /// value through its number format like any other cell.
    /// </summary>
    public class DateTimeCellType : CellTypeBase
    {
        internal static readonly Guid DateTimeCellTypeKey = new Guid("fc85bde4-34e3-403f-b340-fddf0b30308f");

        public DateTimeCellType()
        {
        }

        protected override Guid UniqueKey
        {
            get
            {
                return DateTimeCellTypeKey;
            }
        }

        protected override ICellType Clone()
        {
            return new DateTimeCellType();
        }

        /// <summary>
        /// Typed text and Backspace start the editor empty, so the key replaces the cell content;
        /// other triggers load the cell's date.
        /// </summary>
        public override FrameworkElement GetEditingElement(PaintingContext paintingContext, int row, int column, CellData paintingData, EventArgs triggerArgs)
        {
            GcDateTime editor = new GcDateTime();
            bool keepValue = !(triggerArgs is TextCompositionEventArgs);
            KeyEventArgs keyArgs = triggerArgs as KeyEventArgs;
            if (keyArgs != null && keyArgs.Key == Key.Back)
            {
                keepValue = false;
            }
            editor.Value = keepValue ? ToDateTime((paintingData == null) ? null : paintingData.Value) : null;
            return editor;
        }

        /// <summary>
        /// The editor's date as the cell value; no date empties the cell.
        /// </summary>
        public override EditingData GetEditingValue(Worksheet worksheet, int row, int column, FrameworkElement editor)
        {
            GcDateTime dateTime = editor as GcDateTime;
            if (dateTime == null)
            {
                return base.GetEditingValue(worksheet, row, column, editor);
            }
            DateTime? value = dateTime.Value;
            if (!value.HasValue)
            {
                return EditingData.Empty;
            }
            return EditingData.FromValue(value.Value);
        }

        /// <summary>
        /// The date a cell value stands for: a date as it is, a number as a serial date (days since
        /// 30 December 1899, the fraction being the time of day), text when it reads as a date in
        /// the current culture; null otherwise and for numbers outside the serial date range.
        /// </summary>
        internal static DateTime? ToDateTime(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            string text = value as string;
            if (text != null)
            {
                DateTime parsed;
                if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out parsed))
                {
                    return parsed;
                }
                return null;
            }
            if (value is double || value is float || value is decimal || value is int || value is long)
            {
                double serial = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // DateTime.FromOADate accepts serials from year 100 to 9999.
                if (double.IsNaN(serial) || serial <= -657435d || serial >= 2958466d)
                {
                    return null;
                }
                return DateTime.FromOADate(serial);
            }
            return null;
        }
    }
}
