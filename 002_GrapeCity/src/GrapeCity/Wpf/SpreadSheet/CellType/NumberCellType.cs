using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Edits the cell's number in a number editor; the cell shows its value through its number
    /// format like any other cell.
    /// </summary>
    public class NumberCellType : CellTypeBase
    {
        internal static readonly Guid NumberCellTypeKey = new Guid("70b93442-fda3-459d-8f23-e7cbbabd9048");

        public NumberCellType()
        {
        }

        protected override Guid UniqueKey
        {
            get
            {
                return NumberCellTypeKey;
            }
        }

        protected override ICellType Clone()
        {
            return new NumberCellType();
        }

        /// <summary>
        /// Typed text and Backspace start the editor empty, so the key replaces the cell content;
        /// other triggers load the cell's number.
        /// </summary>
        public override FrameworkElement GetEditingElement(PaintingContext paintingContext, int row, int column, CellData paintingData, EventArgs triggerArgs)
        {
            GcNumber editor = new GcNumber();
            bool keepValue = !(triggerArgs is TextCompositionEventArgs);
            KeyEventArgs keyArgs = triggerArgs as KeyEventArgs;
            if (keyArgs != null && keyArgs.Key == Key.Back)
            {
                keepValue = false;
            }
            editor.Value = keepValue ? ToNumber((paintingData == null) ? null : paintingData.Value) : null;
            return editor;
        }

        /// <summary>
        /// The editor's number as a cell number; no number empties the cell.
        /// </summary>
        public override EditingData GetEditingValue(Worksheet worksheet, int row, int column, FrameworkElement editor)
        {
            GcNumber number = editor as GcNumber;
            if (number == null)
            {
                return base.GetEditingValue(worksheet, row, column, editor);
            }
            decimal? value = number.Value;
            if (!value.HasValue)
            {
                return EditingData.Empty;
            }
            return EditingData.FromValue((double)value.Value);
        }

        /// <summary>
        /// The number a cell value stands for: a number as it is (null when out of the editor's
        /// range), a boolean as 1 or 0, text when it reads as a number in the current culture;
        /// null otherwise.
        /// </summary>
        internal static decimal? ToNumber(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is bool)
            {
                return ((bool)value) ? 1m : 0m;
            }
            string text = value as string;
            if (text != null)
            {
                decimal parsed;
                if (decimal.TryParse(text, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out parsed))
                {
                    return parsed;
                }
                return null;
            }
            if (value is double || value is float)
            {
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(number) || double.IsInfinity(number) || Math.Abs(number) > (double)decimal.MaxValue)
                {
                    return null;
                }
                return (decimal)number;
            }
            if (value is decimal || value is int || value is long || value is short || value is byte
                || value is uint || value is ulong || value is ushort || value is sbyte)
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            return null;
        }
    }
}
