using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Spreadsheet.IO.Exchangeable;
using GrapeCity.Spreadsheet.IO.OpenXml;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// The base of every cell type of the control: how a cell paints its background and content,
    /// how big its content wants to be, which editor edits it and what the editor's value is.
    /// The defaults paint like <see cref="UniversalCellType"/>. In saved files a cell type is the
    /// workbook styles' extension of its <see cref="UniqueKey"/>, written and read by its own
    /// <see cref="Export"/> and <see cref="Import"/>.
    /// </summary>
    public abstract class CellTypeBase : ICellType, GrapeCity.CalcEngine.ICloneable<ICellType>, IExtension<Styles>
    {
        /// <summary>
        /// Returned instead of an edit command when the edit must not happen (for example when the
        /// data validation rejected the value).
        /// </summary>
        public static readonly Command CancelCommand = new CancelEditCommand();

        protected CellTypeBase()
        {
        }

        /// <summary>
        /// Paints the background of a cell; null when the cell has none.
        /// </summary>
        public virtual UIElement PaintBackground(PaintingContext paintingContext, int row, int column, CellData cellData)
        {
            return UniversalCellType.FromWorkbook(paintingContext.Workbook).PaintBackground(paintingContext, row, column, cellData, true);
        }

        /// <summary>
        /// Paints the content of a cell; null when there is nothing to show.
        /// </summary>
        public virtual UIElement PaintContent(PaintingContext paintingContext, int row, int column, CellData cellData)
        {
            return UniversalCellType.FromWorkbook(paintingContext.Workbook).PaintContent(paintingContext, row, column, cellData);
        }

        /// <summary>
        /// Creates the editor of a cell; null when the cell type has no editor of its own, in which
        /// case the control edits it as text.
        /// </summary>
        public virtual FrameworkElement GetEditingElement(PaintingContext paintingContext, int row, int column, CellData paintingData, EventArgs triggerArgs)
        {
            return null;
        }

        /// <summary>
        /// Reads what the editor holds.
        /// </summary>
        public virtual EditingData GetEditingValue(Worksheet worksheet, int row, int column, FrameworkElement editor)
        {
            if (editor is System.Windows.Controls.TextBox textBox)
            {
                return GetEditingValue(worksheet, row, column, textBox.Text);
            }
            return EditingData.Empty;
        }

        /// <summary>
        /// Reads text typed into the cell (or picked for it): a formula when it starts with "=",
        /// otherwise the value it parses to, with the number format it implies in a General cell;
        /// a cell formatted as Text takes the text as typed.
        /// </summary>
        internal EditingData GetEditingValue(Worksheet worksheet, int row, int column, string text)
        {
            if (text.Length > 1 && text[0] == '=')
            {
                return EditingData.FromFormula(text);
            }
            object value = Parse(text);
            int numberFormatId = 0;
            if (value != null && row >= 0 && column >= 0 && worksheet.GetNumberFormat(row, column).FormatCode == "@")
            {
                // A cell formatted as Text keeps what is typed, as text.
                value = text;
            }
            else if (value is string && row >= 0 && column >= 0)
            {
                // In a cell formatted as a percentage, a date or an amount, text that format
                // reads is kept as its value.
                NumberFormat format = worksheet.GetNumberFormat(row, column);
                string code = format.FormatCode;
                IFormatter formatter = format.GetFormatter(worksheet.WorkbookSet.Culture);
                if (!formatter.IsGeneral() && (code == null || code.IndexOf('@') < 0))
                {
                    value = formatter.ParseText(text);
                }
                else if (formatter.IsGeneral() && this is UniversalCellType)
                {
                    // A General cell keeps a date, a time or a percentage as its value, and takes
                    // the format that shows it as typed; other text stays text.
                    object typed = formatter.ParseText(text);
                    numberFormatId = TypedNumberFormatId(typed, text, worksheet.WorkbookSet.Culture);
                    if (numberFormatId != 0)
                    {
                        value = typed;
                    }
                }
            }
            EditingData data = EditingData.FromValue(value);
            data.NumberFormatId = numberFormatId;
            return data;
        }

        /// <summary>
        /// The built-in number format that shows a value read from typed text as typed: a short date
        /// (with the time when it has one), h:mm or h:mm:ss for a time, 0% or 0.00% for a percentage;
        /// 0 for anything else.
        /// </summary>
        private static int TypedNumberFormatId(object value, string text, CultureInfo culture)
        {
            if (value is DateTime date)
            {
                return date.TimeOfDay == TimeSpan.Zero ? 14 : 22;
            }
            if (value is TimeSpan time)
            {
                return time.Seconds == 0 ? 20 : 21;
            }
            if (value is double && text.Trim().EndsWith("%", StringComparison.Ordinal))
            {
                return text.Contains(culture.NumberFormat.PercentDecimalSeparator) ? 10 : 9;
            }
            return 0;
        }

        /// <summary>
        /// Turns typed text into a cell value: a number when the text reads as one in the current
        /// culture, a boolean for TRUE or FALSE, null for nothing, otherwise the text itself.
        /// </summary>
        public virtual object Parse(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }
            // NaN, Infinity and a number past a double's range (1E+309) stay text: no cell holds them.
            if (double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double number) && double.IsFinite(number))
            {
                return number;
            }
            if (string.Equals(s, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(s, bool.FalseString, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return s;
        }

        /// <summary>
        /// The width in pixels the content of a cell wants for the given height.
        /// </summary>
        protected internal virtual int GetPreferredWidth(PaintingContext paintingContext, object cellValue, ref CfExecutedResult cellFormat, double height)
        {
            return UniversalCellType.FromWorkbook(paintingContext.Workbook).GetPreferredWidth(paintingContext, cellValue, ref cellFormat, height);
        }

        /// <summary>
        /// The height in pixels the content of a cell wants for the given width.
        /// </summary>
        protected internal virtual int GetPreferredHeight(PaintingContext paintingContext, object cellValue, ref CfExecutedResult cellFormat, double width)
        {
            return UniversalCellType.FromWorkbook(paintingContext.Workbook).GetPreferredHeight(paintingContext, cellValue, ref cellFormat, width);
        }

        /// <summary>
        /// Whether the element that has focus belongs to the editor.
        /// </summary>
        protected internal virtual bool ContainsFocus(FrameworkElement editor, IInputElement element)
        {
            DependencyObject current = element as DependencyObject;
            while (current != null)
            {
                if (ReferenceEquals(current, editor))
                {
                    return true;
                }
                current = System.Windows.Media.VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current);
            }
            return false;
        }

        /// <summary>
        /// The command for a key the cell type reserves, or null when it does not reserve the key.
        /// </summary>
        protected internal virtual ICellTypeCommand ProcessReversedKey(KeyEventArgs e, IInputElement inputElement)
        {
            return null;
        }

        /// <summary>
        /// Whether the formula bar may edit the cell's text (a cell type with a value of its own,
        /// such as a check box, says no).
        /// </summary>
        protected internal virtual bool IsFormulaEditorSupported()
        {
            return true;
        }

        /// <summary>
        /// The key that stands for this cell type in saved files.
        /// </summary>
        protected abstract Guid UniqueKey { get; }

        protected abstract ICellType Clone();

        /// <summary>
        /// Whether the cell type has settings to save.
        /// </summary>
        protected virtual bool IsRequiredExport()
        {
            return false;
        }

        protected virtual void Import(XmlReader reader, ImportContext context)
        {
            reader.Skip();
        }

        protected virtual void Export(XmlWriter writer, ExportContext context)
        {
        }

        /// <summary>
        /// The formatter that turns values into display text; null to use the cell's number format.
        /// </summary>
        protected virtual IFormatter GetFormatter(CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// The number format the cell type stands for.
        /// </summary>
        protected virtual NumberFormat ToNumberFormat()
        {
            return NumberFormat.General;
        }

        ICellType GrapeCity.CalcEngine.ICloneable<ICellType>.Clone()
        {
            return Clone();
        }

        #region IExtension<Styles>

        Guid IExtension<Styles>.Key => UniqueKey;

        void IExtension<Styles>.Attach(Styles owner)
        {
        }

        bool IExtension<Styles>.IsRequiredExport(ExportContext context, Guid key)
        {
            return IsRequiredExport();
        }

        void IExtension<Styles>.ExportExtensionData(XmlWriter writer, ExportContext context, IExtensibleObject<Styles> extensibleObject, Guid key)
        {
            Export(writer, context);
        }

        void IExtension<Styles>.ImportExtensionData(XmlReader reader, GrapeCity.IO.Packaging.PackagePart packagePart, ImportContext context, IExtensibleObject<Styles> extensibleObject, Guid key)
        {
            Import(reader, context);
        }

        #endregion

        /// <summary>
        /// Makes the command that puts an edit into a cell: the formula when the edit has one,
        /// otherwise the value with the number format the typing implied. A value the data validation rejects for a retry gives
        /// <see cref="CancelCommand"/> (editing goes on); one cancelled in its box gives null (the
        /// edit is dropped and the cell stays as it was).
        /// </summary>
        internal static Command GetEditingCommand(Worksheet worksheet, int row, int column, bool arrayFormula, ref EditingData data)
        {
            if (worksheet.DataValidations != null)
            {
                var result = SpreadsheetHelper.ValidateCell(worksheet, row, column, ref data);
                if (result == MessageBoxResult.No)
                {
                    return CancelCommand;
                }
                if (result == MessageBoxResult.Cancel)
                {
                    return null;
                }
            }
            if (data.IsFormula)
            {
                return new CellEditCommand(worksheet, row, column, data.Formula, true, arrayFormula);
            }
            return new CellEditCommand(worksheet, row, column, data.Value, false, false) { NumberFormatId = data.NumberFormatId };
        }

        /// <summary>
        /// The command that stands for "no edit"; it changes nothing, so there is nothing to undo.
        /// </summary>
        private sealed class CancelEditCommand : Command
        {
            internal CancelEditCommand()
                : base(null)
            {
            }

            protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
            {
            }

            protected override void SaveUndoStateCore()
            {
            }

            public override CommandResult Undo(bool fireEvent = true)
            {
                return CommandResult.Succeed;
            }
        }
    }
}
