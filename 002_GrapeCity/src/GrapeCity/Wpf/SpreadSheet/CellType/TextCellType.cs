/*
 * Holds the settings of a text cell type, copies them onto a new GcTextBox each time a cell is
 * edited, and turns the editor's text back into the cell value. The fields' initial values are the
 * defaults that IsRequiredExport and Export compare against to decide what to save, so a default
 * changed in one place must change in all three. Import reads the same attribute names back. Clone
 * copies every field through the private constructor. A saved type is a "tct" element with one
 * attribute per changed setting and an optional InputScope child handled by FieldSetSerializer.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using OpenXmlHelper = GrapeCity.Spreadsheet.IO.OpenXml.OpenXmlHelper;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Edits the cell's text in a text editor that filters what may be typed, limits its length
    /// and sets the input method; the value stays text.
    /// </summary>
    public class TextCellType : CellTypeBase
    {
        /// <summary>
        /// Returned by UniqueKey; every instance and every clone share this one value.
        /// </summary>
        internal static readonly Guid TextCellTypeKey = new Guid("a5a6186d-41ae-46df-8b8e-b34d1f3f790e");

        private string format;

        private int maxLength;

        /// <summary>
        /// Its default is the enum's zero value, which Export and IsRequiredExport treat as nothing
        /// to save.
        /// </summary>
        private LengthUnit maxLengthUnit;

        private bool showRecommendedValue;

        private string recommendedValue;

        private bool exitOnLastChar;

        private bool multiline;

        private bool autoWordSelection;

        private bool isReadOnly;

        /// <summary>
        /// AutoConvert defaults to true, so Export writes it only when it is false.
        /// </summary>
        private bool autoConvert = true;

        private bool acceptsReturn;

        private TextWrapping textWrapping = TextWrapping.NoWrap;

        private CrLfMode acceptsCrLf = CrLfMode.NoControl;

        private EditMode editMode = EditMode.Insert;

        /// <summary>
        /// 0.4 is compared exactly when saving, so any other value, NaN included, is written.
        /// </summary>
        private double selectionOpacity = 0.4;

        private TextTrimming textTrimming = TextTrimming.None;

        private string watermarkNull;

        private string watermarkDisplayNull;

        private bool isInputMethodEnabled = true;

        private InputMethodState imeState = InputMethodState.DoNotCare;

        /// <summary>
        /// Null leaves the editor's own input scope in place.
        /// </summary>
        private InputScope inputScope;

        private ImeConversionModeValues imeConversionMode = ImeConversionModeValues.DoNotCare;

        private ImeSentenceModeValues imeSentenceMode = ImeSentenceModeValues.DoNotCare;

        public TextCellType()
        {
        }

        private TextCellType(TextCellType source)
        {
            this.format = source.format;
            this.maxLength = source.maxLength;
            this.maxLengthUnit = source.maxLengthUnit;
            this.showRecommendedValue = source.showRecommendedValue;
            this.recommendedValue = source.recommendedValue;
            this.exitOnLastChar = source.exitOnLastChar;
            this.multiline = source.multiline;
            this.autoWordSelection = source.autoWordSelection;
            this.isReadOnly = source.isReadOnly;
            this.autoConvert = source.autoConvert;
            this.acceptsReturn = source.acceptsReturn;
            this.textWrapping = source.textWrapping;
            this.acceptsCrLf = source.acceptsCrLf;
            this.editMode = source.editMode;
            this.selectionOpacity = source.selectionOpacity;
            this.textTrimming = source.textTrimming;
            this.watermarkNull = source.watermarkNull;
            this.watermarkDisplayNull = source.watermarkDisplayNull;
            this.isInputMethodEnabled = source.isInputMethodEnabled;
            this.imeState = source.imeState;
            // The InputScope is shared by reference, so the clone and the source hold the same
            // object and a change to its Names shows in both.
            this.inputScope = source.inputScope;
            this.imeConversionMode = source.imeConversionMode;
            this.imeSentenceMode = source.imeSentenceMode;
        }

        /// <summary>
        /// The characters the editor accepts (the editor's format string); null or empty accepts any.
        /// </summary>
        public string Format
        {
            get
            {
                return this.format;
            }
            set
            {
                this.format = value;
            }
        }

        /// <summary>
        /// The longest text the editor accepts, counted in MaxLengthUnit; 0 for no limit.
        /// </summary>
        public int MaxLength
        {
            get
            {
                return this.maxLength;
            }
            set
            {
                this.maxLength = value;
            }
        }

        public LengthUnit MaxLengthUnit
        {
            get
            {
                return this.maxLengthUnit;
            }
            set
            {
                this.maxLengthUnit = value;
            }
        }

        public bool ShowRecommendedValue
        {
            get
            {
                return this.showRecommendedValue;
            }
            set
            {
                this.showRecommendedValue = value;
            }
        }

        public string RecommendedValue
        {
            get
            {
                return this.recommendedValue;
            }
            set
            {
                this.recommendedValue = value;
            }
        }

        public bool ExitOnLastChar
        {
            get
            {
                return this.exitOnLastChar;
            }
            set
            {
                this.exitOnLastChar = value;
            }
        }

        public bool Multiline
        {
            get
            {
                return this.multiline;
            }
            set
            {
                this.multiline = value;
            }
        }

        public bool AutoWordSelection
        {
            get
            {
                return this.autoWordSelection;
            }
            set
            {
                this.autoWordSelection = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
            }
        }

        public bool AutoConvert
        {
            get
            {
                return this.autoConvert;
            }
            set
            {
                this.autoConvert = value;
            }
        }

        public bool AcceptsReturn
        {
            get
            {
                return this.acceptsReturn;
            }
            set
            {
                this.acceptsReturn = value;
            }
        }

        public TextWrapping TextWrapping
        {
            get
            {
                return this.textWrapping;
            }
            set
            {
                this.textWrapping = value;
            }
        }

        public CrLfMode AcceptsCrLf
        {
            get
            {
                return this.acceptsCrLf;
            }
            set
            {
                this.acceptsCrLf = value;
            }
        }

        public EditMode EditMode
        {
            get
            {
                return this.editMode;
            }
            set
            {
                this.editMode = value;
            }
        }

        /// <summary>
        /// The opacity of the selection highlight (0.4 like a text box); NaN leaves the editor's own.
        /// </summary>
        public double SelectionOpacity
        {
            get
            {
                return this.selectionOpacity;
            }
            set
            {
                this.selectionOpacity = value;
            }
        }

        public TextTrimming TextTrimming
        {
            get
            {
                return this.textTrimming;
            }
            set
            {
                this.textTrimming = value;
            }
        }

        /// <summary>
        /// Shown while the editor is empty and focused; null for none.
        /// </summary>
        public string WatermarkNull
        {
            get
            {
                return this.watermarkNull;
            }
            set
            {
                this.watermarkNull = value;
            }
        }

        /// <summary>
        /// Shown in an empty cell and in the empty editor without focus; null for none.
        /// </summary>
        public string WatermarkDisplayNull
        {
            get
            {
                return this.watermarkDisplayNull;
            }
            set
            {
                this.watermarkDisplayNull = value;
            }
        }

        public bool IsInputMethodEnabled
        {
            get
            {
                return this.isInputMethodEnabled;
            }
            set
            {
                this.isInputMethodEnabled = value;
            }
        }

        public InputMethodState ImeState
        {
            get
            {
                return this.imeState;
            }
            set
            {
                this.imeState = value;
            }
        }

        /// <summary>
        /// The object is stored as given, not copied; Export writes it only when it has at least
        /// one name.
        /// </summary>
        public InputScope InputScope
        {
            get
            {
                return this.inputScope;
            }
            set
            {
                this.inputScope = value;
            }
        }

        public ImeConversionModeValues ImeConversionMode
        {
            get
            {
                return this.imeConversionMode;
            }
            set
            {
                this.imeConversionMode = value;
            }
        }

        public ImeSentenceModeValues ImeSentenceMode
        {
            get
            {
                return this.imeSentenceMode;
            }
            set
            {
                this.imeSentenceMode = value;
            }
        }

        protected override Guid UniqueKey
        {
            get
            {
                return TextCellTypeKey;
            }
        }

        /// <summary>
        /// The clone's own properties can change without touching this instance, except that both
        /// share one InputScope.
        /// </summary>
        protected override ICellType Clone()
        {
            return new TextCellType(this);
        }

        /// <summary>
        /// Only settings that differ from a new text cell type are saved.
        /// </summary>
        protected override bool IsRequiredExport()
        {
            // Each test matches the condition Export uses for that attribute, so this is false
            // exactly when Export would write an empty tct element; e.g. a new instance whose
            // SelectionOpacity is set to 0.5 gives true.
            return this.format != null || this.maxLength != 0 || this.maxLengthUnit != 0 || this.showRecommendedValue
                || this.recommendedValue != null || this.exitOnLastChar || this.multiline || this.autoWordSelection
                || this.isReadOnly || !this.autoConvert || this.acceptsReturn || this.textWrapping != TextWrapping.NoWrap
                || this.acceptsCrLf != CrLfMode.NoControl || this.editMode != EditMode.Insert || this.selectionOpacity != 0.4
                || this.textTrimming != TextTrimming.None || this.watermarkNull != null || this.watermarkDisplayNull != null
                || !this.isInputMethodEnabled || this.imeState != InputMethodState.DoNotCare
                || this.imeConversionMode != ImeConversionModeValues.DoNotCare || this.imeSentenceMode != ImeSentenceModeValues.DoNotCare
                || (this.inputScope != null && this.inputScope.Names.Count > 0);
        }

        protected override void Import(XmlReader reader, ImportContext context)
        {
            // IsEmptyElement describes the element only while the reader is not on an attribute.
            bool isEmptyElement = reader.IsEmptyElement;
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    // Unknown attributes are ignored, and a setting with no attribute keeps the
                    // value it already had, which on a new instance is its default.
                    switch (reader.Name)
                    {
                        case "Format":
                            this.format = reader.Value;
                            break;
                        case "MaxLength":
                            // Numbers and enums are parsed with the invariant culture to match
                            // Export; enums are saved as their integer values.
                            this.maxLength = int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "MaxLengthUnit":
                            this.maxLengthUnit = (LengthUnit)int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "ShowRecommendedValue":
                            this.showRecommendedValue = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "RecommendedValue":
                            this.recommendedValue = reader.Value;
                            break;
                        case "ExitOnLastChar":
                            this.exitOnLastChar = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "Multiline":
                            this.multiline = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "AutoWordSelection":
                            this.autoWordSelection = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "IsReadOnly":
                            this.isReadOnly = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "AutoConvert":
                            this.autoConvert = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "AcceptsReturn":
                            this.acceptsReturn = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "TextWrapping":
                            this.textWrapping = (TextWrapping)int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "AcceptsCrLf":
                            this.acceptsCrLf = (CrLfMode)int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "EditMode":
                            this.editMode = (EditMode)int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "SelectionOpacity":
                            // Reads back the "R" text Export wrote, so "0.25" restores 0.25
                            // exactly and "NaN" gives NaN.
                            this.selectionOpacity = double.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "TextTrimming":
                            this.textTrimming = (TextTrimming)int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "WatermarkNull":
                            this.watermarkNull = reader.Value;
                            break;
                        case "WatermarkDisplayNull":
                            this.watermarkDisplayNull = reader.Value;
                            break;
                        case "IsInputMethodEnabled":
                            this.isInputMethodEnabled = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "ImeState":
                            this.imeState = (InputMethodState)int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "ImeConversionMode":
                            this.imeConversionMode = (ImeConversionModeValues)int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                        case "ImeSentenceMode":
                            this.imeSentenceMode = (ImeSentenceModeValues)int.Parse(reader.Value, CultureInfo.InvariantCulture);
                            break;
                    }
                }
                while (reader.MoveToNextAttribute());
                // Returns from the last attribute to the element so the Read below starts on its
                // content.
                reader.MoveToElement();
            }
            if (isEmptyElement)
            {
                return;
            }
            // ReadInputScope leaves the reader on the InputScope end tag, so the next Read moves
            // past it and the loop stops only at the tct element's own end.
            while (reader.Read() && reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (reader.Name == "InputScope")
                {
                    // An InputScope element with no names sets the field to null.
                    this.inputScope = FieldSetSerializer.ReadInputScope(reader);
                    continue;
                }
                OpenXmlHelper.IgnoreReadingElement(reader);
            }
        }

        protected override void Export(XmlWriter writer, ExportContext context)
        {
            // Each setting is written only when it differs from a new text cell type; numbers and
            // enums are written with the invariant culture.
            writer.WriteStartElement("tct");
            if (this.format != null)
            {
                writer.WriteAttributeString("Format", this.format);
            }
            if (this.maxLength != 0)
            {
                writer.WriteAttributeString("MaxLength", this.maxLength.ToString(CultureInfo.InvariantCulture));
            }
            // MaxLengthUnit is written only when it is not the enum's zero value, the same test
            // IsRequiredExport makes.
            WriteEnum(writer, "MaxLengthUnit", (int)this.maxLengthUnit, 0);
            WriteBoolean(writer, "ShowRecommendedValue", this.showRecommendedValue, false);
            if (this.recommendedValue != null)
            {
                writer.WriteAttributeString("RecommendedValue", this.recommendedValue);
            }
            WriteBoolean(writer, "ExitOnLastChar", this.exitOnLastChar, false);
            WriteBoolean(writer, "Multiline", this.multiline, false);
            WriteBoolean(writer, "AutoWordSelection", this.autoWordSelection, false);
            WriteBoolean(writer, "IsReadOnly", this.isReadOnly, false);
            // AutoConvert and IsInputMethodEnabled default to true, so they only ever appear as
            // "0".
            WriteBoolean(writer, "AutoConvert", this.autoConvert, true);
            WriteBoolean(writer, "AcceptsReturn", this.acceptsReturn, false);
            WriteEnum(writer, "TextWrapping", (int)this.textWrapping, (int)TextWrapping.NoWrap);
            WriteEnum(writer, "AcceptsCrLf", (int)this.acceptsCrLf, (int)CrLfMode.NoControl);
            WriteEnum(writer, "EditMode", (int)this.editMode, (int)EditMode.Insert);
            if (this.selectionOpacity != 0.4)
            {
                // The "R" format gives text that parses back to the same double; e.g. 0.25 is
                // written as "0.25".
                writer.WriteAttributeString("SelectionOpacity", this.selectionOpacity.ToString("R", CultureInfo.InvariantCulture));
            }
            WriteEnum(writer, "TextTrimming", (int)this.textTrimming, (int)TextTrimming.None);
            if (this.watermarkNull != null)
            {
                writer.WriteAttributeString("WatermarkNull", this.watermarkNull);
            }
            if (this.watermarkDisplayNull != null)
            {
                writer.WriteAttributeString("WatermarkDisplayNull", this.watermarkDisplayNull);
            }
            WriteBoolean(writer, "IsInputMethodEnabled", this.isInputMethodEnabled, true);
            WriteEnum(writer, "ImeState", (int)this.imeState, (int)InputMethodState.DoNotCare);
            WriteEnum(writer, "ImeConversionMode", (int)this.imeConversionMode, (int)ImeConversionModeValues.DoNotCare);
            WriteEnum(writer, "ImeSentenceMode", (int)this.imeSentenceMode, (int)ImeSentenceModeValues.DoNotCare);
            // A scope with no names is left out, since reading it back would give null anyway.
            if (this.inputScope != null && this.inputScope.Names.Count > 0)
            {
                FieldSetSerializer.WriteInputScope(writer, this.inputScope, "InputScope");
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes "1" or "0", the same form FieldSetSerializer uses for booleans.
        /// </summary>
        private static void WriteBoolean(XmlWriter writer, string name, bool value, bool defaultValue)
        {
            if (value != defaultValue)
            {
                writer.WriteAttributeString(name, value ? "1" : "0");
            }
        }

        /// <summary>
        /// Enums arrive already cast to int, so they are saved as numbers; e.g. a value of 2 with a
        /// default of 0 writes "2".
        /// </summary>
        private static void WriteEnum(XmlWriter writer, string name, int value, int defaultValue)
        {
            if (value != defaultValue)
            {
                writer.WriteAttributeString(name, value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Typed text and Backspace start the editor empty, so the key replaces the cell content;
        /// other triggers, and every trigger on a read-only cell, load the cell's text.
        /// </summary>
        public override FrameworkElement GetEditingElement(PaintingContext paintingContext, int row, int column, CellData paintingData, EventArgs triggerArgs)
        {
            // A new editor is built on each call and gets a snapshot of the current settings, so
            // later changes to this cell type do not reach an editor that is already open.
            GcTextBox editor = new GcTextBox();
            editor.Format = this.format;
            editor.MaxLength = this.maxLength;
            editor.MaxLengthUnit = this.maxLengthUnit;
            editor.ShowRecommendedValue = this.showRecommendedValue;
            editor.RecommendedValue = this.recommendedValue;
            editor.ExitOnLastChar = this.exitOnLastChar;
            editor.Multiline = this.multiline;
            editor.AutoWordSelection = this.autoWordSelection;
            editor.IsReadOnly = this.isReadOnly;
            editor.AutoConvert = this.autoConvert;
            editor.AcceptsReturn = this.acceptsReturn;
            editor.TextWrapping = this.textWrapping;
            editor.AcceptsCrLf = this.acceptsCrLf;
            editor.EditMode = this.editMode;
            editor.TextTrimming = this.textTrimming;
            editor.WatermarkNull = this.watermarkNull;
            editor.WatermarkDisplayNull = this.watermarkDisplayNull;
            if (!double.IsNaN(this.selectionOpacity))
            {
                editor.SelectionOpacity = this.selectionOpacity;
            }
            // The input method settings are attached properties set on the editor rather than
            // editor members.
            InputMethod.SetIsInputMethodEnabled(editor, this.isInputMethodEnabled);
            InputMethod.SetPreferredImeState(editor, this.imeState);
            InputMethod.SetPreferredImeConversionMode(editor, this.imeConversionMode);
            InputMethod.SetPreferredImeSentenceMode(editor, this.imeSentenceMode);
            // With no scope set, the editor keeps its own InputScope.
            if (this.inputScope != null)
            {
                editor.InputScope = this.inputScope;
            }
            // For example, a typed "a" arrives as TextCompositionEventArgs and starts an empty
            // editor, while any key other than Backspace, or trigger args of any other kind
            // including null, keeps the cell text.
            bool keepValue = !(triggerArgs is TextCompositionEventArgs);
            KeyEventArgs keyArgs = triggerArgs as KeyEventArgs;
            if (keyArgs != null && keyArgs.Key == Key.Back)
            {
                keepValue = false;
            }
            object value = (paintingData == null) ? null : paintingData.Value;
            // A null value or missing painting data gives empty text; any other value is shown
            // through its ToString, e.g. a number 5 shows as "5".
            editor.Text = ((keepValue || this.isReadOnly) && value != null) ? value.ToString() : string.Empty;
            return editor;
        }

        /// <summary>
        /// The editor's text, kept as text; empty text empties the cell.
        /// </summary>
        public override EditingData GetEditingValue(Worksheet worksheet, int row, int column, FrameworkElement editor)
        {
            // An editor of another type is handled by the base class.
            GcTextBox textBox = editor as GcTextBox;
            if (textBox == null)
            {
                return base.GetEditingValue(worksheet, row, column, editor);
            }
            string text = textBox.Text;
            // Null and empty text both empty the cell, but whitespace such as " " is kept as text.
            if (string.IsNullOrEmpty(text))
            {
                return EditingData.Empty;
            }
            return EditingData.FromValue(text);
        }

        /// <summary>
        /// Typed or pasted text stays text.
        /// </summary>
        public override object Parse(string s)
        {
            // No conversion is attempted: "007" stays the string "007" and does not become the
            // number 7, while null and "" give null.
            return string.IsNullOrEmpty(s) ? null : s;
        }
    }
}
