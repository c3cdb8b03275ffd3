/*
 * Defines a cell type that shows and edits a cell as a check box. PaintContent and
 * GetEditingElement both build a CheckBoxEditElement through CreateElement, which maps the cell
 * value to a check state with IsCheckedValue; GetEditingValue turns the element's state back into
 * a cell value. The captions and the three-state flag live in fields that Clone copies, Export
 * writes as attributes of a cct element and Import reads back from attributes. IsRequiredExport is
 * false only for an instance with no captions and three-state off.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Xml;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using OpenXmlHelper = GrapeCity.Spreadsheet.IO.OpenXml.OpenXmlHelper;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Shows the cell's value as a check box, which is also its editor: clicking it writes true or
    /// false (or, three-state, nothing) into the cell.
    /// </summary>
    public class CheckBoxCellType : CellTypeBase
    {
        /// <summary>
        /// The fixed identity returned by UniqueKey; all instances share it.
        /// </summary>
        internal static readonly Guid CheckBoxCellTypeKey = new Guid("4ae0e398-831e-4108-b085-757823d6cb64");

        private object content;

        private object trueContent;

        private object falseContent;

        private object indeterminateContent;

        private bool isThreeState;

        public CheckBoxCellType()
        {
        }

        /// <summary>
        /// Copy constructor used by Clone; the caption objects are shared by reference, not
        /// duplicated.
        /// </summary>
        private CheckBoxCellType(CheckBoxCellType source)
        {
            this.content = source.content;
            this.trueContent = source.trueContent;
            this.falseContent = source.falseContent;
            this.indeterminateContent = source.indeterminateContent;
            this.isThreeState = source.isThreeState;
        }

        /// <summary>
        /// The caption shown for a state that has no caption of its own.
        /// </summary>
        public object Content
        {
            get
            {
                return this.content;
            }
            set
            {
                this.content = value;
            }
        }

        public object TrueContent
        {
            get
            {
                return this.trueContent;
            }
            set
            {
                this.trueContent = value;
            }
        }

        public object FalseContent
        {
            get
            {
                return this.falseContent;
            }
            set
            {
                this.falseContent = value;
            }
        }

        public object IndeterminateContent
        {
            get
            {
                return this.indeterminateContent;
            }
            set
            {
                this.indeterminateContent = value;
            }
        }

        /// <summary>
        /// Whether a click also passes through the indeterminate state (an empty cell).
        /// </summary>
        public bool IsThreeState
        {
            get
            {
                return this.isThreeState;
            }
            set
            {
                this.isThreeState = value;
            }
        }

        /// <summary>
        /// The check state a cell value stands for: a boolean as it is; a number checked unless it
        /// is zero; the text TRUE or FALSE (any case) or a number written as text likewise; null
        /// (indeterminate) for nothing and for anything else.
        /// </summary>
        internal static bool? IsCheckedValue(object value)
        {
            // Text is tried as TRUE or FALSE before it is tried as a number, and is parsed with
            // the current culture, while non-string numbers convert with the invariant culture.
            // For example, " 1,000 " is trimmed and, under a culture with comma thousands
            // separators, parses to 1000 and gives true; "0" gives false; "yes" gives null.
            if (value == null)
            {
                return null;
            }
            if (value is bool)
            {
                return (bool)value;
            }
            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (string.Equals(text, bool.FalseString, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                double number;
                if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number))
                {
                    return number != 0d;
                }
                return null;
            }
            // DateTime and char are IConvertible but are kept out, so they fall through to null.
            // Other convertible values are checked unless they convert to zero: 0m gives false and
            // 2 gives true. A value that fails to convert gives null.
            if (value is IConvertible && !(value is DateTime) && !(value is char))
            {
                try
                {
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0d;
                }
                catch (FormatException)
                {
                    return null;
                }
                catch (InvalidCastException)
                {
                    return null;
                }
            }
            return null;
        }

        protected override Guid UniqueKey
        {
            get
            {
                return CheckBoxCellTypeKey;
            }
        }

        protected override ICellType Clone()
        {
            return new CheckBoxCellType(this);
        }

        /// <summary>
        /// The captions are saved as their text, and three-state only when it is on.
        /// </summary>
        protected override bool IsRequiredExport()
        {
            // False only for a default instance, which has no captions and is two-state.
            return this.content != null || this.trueContent != null || this.falseContent != null
                || this.indeterminateContent != null || this.isThreeState;
        }

        protected override void Import(XmlReader reader, ImportContext context)
        {
            // Attributes are read in any order; unknown names are ignored, and missing ones keep
            // their current values.
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "Content":
                            this.content = reader.Value;
                            break;
                        case "TrueContent":
                            this.trueContent = reader.Value;
                            break;
                        case "FalseContent":
                            this.falseContent = reader.Value;
                            break;
                        case "IndeterminateContent":
                            this.indeterminateContent = reader.Value;
                            break;
                        case "IsThreeState":
                            this.isThreeState = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                    }
                }
                while (reader.MoveToNextAttribute());
            }
            OpenXmlHelper.IgnoreReadingElement(reader);
        }

        protected override void Export(XmlWriter writer, ExportContext context)
        {
            writer.WriteStartElement("cct");
            WriteContent(writer, "Content", this.content);
            WriteContent(writer, "TrueContent", this.trueContent);
            WriteContent(writer, "FalseContent", this.falseContent);
            WriteContent(writer, "IndeterminateContent", this.indeterminateContent);
            if (this.isThreeState)
            {
                // Three-state is written only when it is on, as "1"; on import its absence leaves
                // the default false.
                writer.WriteAttributeString("IsThreeState", "1");
            }
            writer.WriteEndElement();
        }

        private static void WriteContent(XmlWriter writer, string name, object value)
        {
            if (value != null)
            {
                // Captions are stored through ToString, so a non-string caption comes back from
                // Import as its text.
                writer.WriteAttributeString(name, value.ToString());
            }
        }

        /// <summary>
        /// The check box is the cell's value, not text, so the formula bar does not edit it.
        /// </summary>
        protected internal override bool IsFormulaEditorSupported()
        {
            return false;
        }

        public override UIElement PaintContent(PaintingContext paintingContext, int row, int column, CellData cellData)
        {
            // Display and editing build their elements the same way from the cell value.
            return this.CreateElement((cellData == null) ? null : cellData.Value);
        }

        public override FrameworkElement GetEditingElement(PaintingContext paintingContext, int row, int column, CellData paintingData, EventArgs triggerArgs)
        {
            return this.CreateElement((paintingData == null) ? null : paintingData.Value);
        }

        /// <summary>
        /// An indeterminate check box empties the cell; in two-state mode it stands for false.
        /// </summary>
        public override EditingData GetEditingValue(Worksheet worksheet, int row, int column, FrameworkElement editor)
        {
            CheckBoxEditElement element = editor as CheckBoxEditElement;
            if (element == null)
            {
                // Editors of any other type are left to the base class.
                return base.GetEditingValue(worksheet, row, column, editor);
            }
            bool? isChecked = element.IsChecked;
            if (!isChecked.HasValue)
            {
                return this.isThreeState ? EditingData.Empty : EditingData.FromValue(false);
            }
            return EditingData.FromValue(isChecked.Value);
        }

        private CheckBoxEditElement CreateElement(object value)
        {
            CheckBoxEditElement element = new CheckBoxEditElement();
            element.IsThreeState = this.isThreeState;
            element.DefaultContent = this.content;
            element.TrueContent = this.trueContent;
            element.FalseContent = this.falseContent;
            element.IndeterminateContent = this.indeterminateContent;
            // For example, a cell holding "abc" maps to null: a three-state box shows it as
            // indeterminate, and a two-state box shows it unchecked.
            bool? isChecked = IsCheckedValue(value);
            // In two-state mode a cell with no check value shows unchecked.
            if (!isChecked.HasValue && !this.isThreeState)
            {
                isChecked = false;
            }
            element.IsChecked = isChecked;
            element.CheckState = isChecked;
            // The element is marked not dirty once its initial state is set, and UpdateContent
            // runs last, after the captions and state are in place.
            element.IsDirty = false;
            element.UpdateContent();
            return element;
        }
    }
}
