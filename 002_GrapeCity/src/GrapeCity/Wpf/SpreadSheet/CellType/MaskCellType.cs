/*
 * Defines a spreadsheet cell type that shows and edits cell values through a masked editor built
 * from literal, pattern and enumeration fields. Settings are stored by name through
 * GetValue/SetValue and are copied onto three kinds of element. A cached MaskEditElement turns
 * values into display text and parses typed text. A cached InternalTextChanged control measures
 * preferred sizes, while PaintContent creates a fresh InternalTextChanged to paint each cell. A
 * MaskInlineEditor is created for each edit session. PrepareDisplayElement, PrepareEditElement and
 * UpdateFormatElement each hand their element a clone of the FieldSet, so those controls work on
 * copies rather than on the cell type's own fields. The type also serves as its own IFormatter,
 * and it reads and writes its settings as XML attributes and child elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System.Linq;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using OpenXmlHelper = GrapeCity.Spreadsheet.IO.OpenXml.OpenXmlHelper;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Acts as both the cell type and its formatter. GetFormatter returns this instance, so
    /// formatting and display rendering share the same cached MaskEditElement.
    /// </summary>
    public class MaskCellType : FieldsEditorBaseCellType, IFormatter
    {
        
        
        /// <summary>
        /// Maps setting names to the GcMask dependency properties that ApplyValues copies onto an
        /// element. The static constructor fills it once, and every instance shares it. It is used
        /// for display elements and inline editors.
        /// </summary>
        private static Dictionary<string, DependencyProperty> editorPropertyMap;
        
        /// <summary>
        /// Smaller map for elements that only render text. Of the settings, only the prompt
        /// character, the literal display mode and auto-convert are copied to the format element.
        /// </summary>
        private static Dictionary<string, DependencyProperty> formatPropertyMap;
        
        /// <summary>
        /// Created on first use by GetFormatElement and kept for the lifetime of this cell type.
        /// </summary>
        private ElementFactory<MaskEditElement> formatElementFactory;
        
        /// <summary>
        /// Handle to the MaskEditElement shared by RenderValueText and TextToValue.
        /// GetFormatElement replaces it when it is null or no longer usable.
        /// </summary>
        private ElementHandle<MaskEditElement> formatElementHandle;
        
        /// <summary>
        /// Factory for the element that MeasurePreferredSize lays out. It is separate from the
        /// format element because measuring needs the full control template.
        /// </summary>
        private ElementFactory<InternalTextChanged> displayElementFactory;
        
        /// <summary>
        /// Cached measuring element. It is replaced only when the handle is null or no longer
        /// usable, and it is otherwise reused across every width and height request.
        /// </summary>
        private ElementHandle<InternalTextChanged> displayElementHandle;
        /// <summary>
        /// PromptChar, ShowLiterals and AutoConvert appear in both maps, so formatted text and
        /// edited text follow the same rules. Dictionary.Add throws on a duplicate key, so a name
        /// can appear only once in each map.
        /// </summary>
        static MaskCellType()
        {
            editorPropertyMap = new Dictionary<string, DependencyProperty>();
            formatPropertyMap = new Dictionary<string, DependencyProperty>();
            formatPropertyMap.Add("PromptChar", GcMask.PromptCharProperty);
            formatPropertyMap.Add("ShowLiterals", GcMask.ShowLiteralsProperty);
            formatPropertyMap.Add("AutoConvert", GcMask.AutoConvertProperty);
            editorPropertyMap.Add("AutoConvert", GcMask.AutoConvertProperty);
            editorPropertyMap.Add("RecommendedValue", GcMask.RecommendedValueProperty);
            editorPropertyMap.Add("ShowRecommendedValue", GcMask.ShowRecommendedValueProperty);
            editorPropertyMap.Add("PromptChar", GcMask.PromptCharProperty);
            editorPropertyMap.Add("ShowLiterals", GcMask.ShowLiteralsProperty);
            editorPropertyMap.Add("TabAction", GcMask.TabActionProperty);
            editorPropertyMap.Add("ExitOnLastChar", GcMask.ExitOnLastCharProperty);
        }
        
        /// <summary>
        /// Used by Clone. The source is passed to the base constructor, and then FieldSet is
        /// replaced with a new set whose fields are rebuilt one at a time. This way, editing the
        /// copy's fields does not change the source. Unlike CloneField, this path also copies
        /// current state such as Text, IsDropDownOpen and AllowDropDownOpen.
        /// </summary>
        private protected MaskCellType(MaskCellType source) : 
                base(source)
        {
            this.FieldSet = new MaskFieldSet();
            // Fields are appended in source order, so a field index in the copy refers to the same
            // field as in the source. ConfigureEditActivation and GetDefaultFieldRange depend on
            // that order.
            for (int index = 0; (index < source.FieldSet.Fields.Count); index = (index + 1))
            {
                MaskField field = source.FieldSet.Fields[index];
                MaskLiteralField literalField = (field as MaskLiteralField);
                if ((literalField != null))
                {
                    this.FieldSet.Fields.Add(new MaskLiteralField(literalField.Text));
                }
                MaskPatternField patternField = (field as MaskPatternField);
                MaskEnumerationField enumField;
                if ((patternField != null))
                {
                    // Pattern, minimum length and maximum length go through the constructor.
                    // AutoConvert, PromptChar and the current Text are copied afterwards.
                    MaskPatternField patternCopy = new MaskPatternField(patternField.Pattern, patternField.MinLength, patternField.MaxLength);
                    patternCopy.AutoConvert = patternField.AutoConvert;
                    patternCopy.PromptChar = patternField.PromptChar;
                    patternCopy.Text = patternField.Text;
                    this.FieldSet.Fields.Add(patternCopy);
                }
                enumField = (field as MaskEnumerationField);
                if ((enumField != null))
                {
                    // The list built from _initialItems is replaced a few lines below by new
                    // StringItem objects holding the same values. As a result, the copy does not
                    // share item instances with the source.
                    MaskEnumerationField enumCopy = new MaskEnumerationField(enumField._initialItems);
                    enumCopy.AllowDropDownOpen = enumField.AllowDropDownOpen;
                    enumCopy.AutoConvert = enumField.AutoConvert;
                    enumCopy.AutoOpenDropDown = enumField.AutoOpenDropDown;
                    enumCopy.IsDropDownOpen = enumField.IsDropDownOpen;
                    enumCopy.Items = new System.Collections.ObjectModel.ObservableCollection<StringItem>();
                    for (int itemIndex = 0; (itemIndex < enumField.Items.Count()); itemIndex = (itemIndex + 1))
                    {
                        enumCopy.Items.Add(new StringItem(enumField.Items[itemIndex].Value));
                    }
                    enumCopy.PromptChar = enumField.PromptChar;
                    enumCopy.SpinIncrement = enumField.SpinIncrement;
                    enumCopy.Text = enumField.Text;
                    this.FieldSet.Fields.Add(enumCopy);
                }
            }
        }
        
        /// <summary>
        /// Starts with an empty field set, so FieldSet is non-null on a new instance. It can still
        /// become null later through the setter or through copying settings.
        /// </summary>
        public MaskCellType()
        {
            this.FieldSet = new MaskFieldSet();
        }
        
        /// <summary>
        /// Each setting is stored by name. The getter returns the shown default while nothing is
        /// stored. Export writes a setting only when IsValueSet reports it, so defaults are not
        /// persisted.
        /// </summary>
        public bool AutoConvert
        {
            get
            {
                return ((bool)(this.GetValue("AutoConvert", true)));
            }
            set
            {
                this.SetValue("AutoConvert", value);
            }
        }
        
        /// <summary>
        /// The default of -1 means no field is preferred, and GetDefaultFieldRange then targets the
        /// first non-literal field. The setter passes values to ValueValidator.CheckMinimum with a
        /// minimum of -1 before storing them.
        /// </summary>
        public int DefaultActiveFieldIndex
        {
            get
            {
                return ((int)(this.GetValue("DefaultActiveFieldIndex", -1)));
            }
            set
            {
                ValueValidator.CheckMinimum(value, -1, "DefaultActiveFieldIndex");
                this.SetValue("DefaultActiveFieldIndex", value);
            }
        }
        
        /// <summary>
        /// All forces a full selection when editing starts. Field makes SelectActiveField and the
        /// inline editor's Select cover only the active field. None and Field keep the caret at the
        /// default field when typing starts an edit.
        /// </summary>
        public HighlightText HighlightText
        {
            get
            {
                return ((HighlightText)(this.GetValue("HighlightText", HighlightText.None)));
            }
            set
            {
                ValueValidator.CheckEnumValue(typeof(HighlightText), value, "HighlightText");
                this.SetValue("HighlightText", value);
            }
        }
        
        /// <summary>
        /// Defaults to an underscore. Import takes only the first character of the attribute text.
        /// </summary>
        public char PromptChar
        {
            get
            {
                return ((char)(this.GetValue("PromptChar", '_')));
            }
            set
            {
                this.SetValue("PromptChar", value);
            }
        }
        
        /// <summary>
        /// The value goes through ValueValidator.CheckEnumValue before it is stored. It is one of
        /// the three settings also applied to the format element, so it affects rendered text as
        /// well as editing.
        /// </summary>
        public ShowLiterals ShowLiterals
        {
            get
            {
                return ((ShowLiterals)(this.GetValue("ShowLiterals", ShowLiterals.Always)));
            }
            set
            {
                ValueValidator.CheckEnumValue(typeof(ShowLiterals), value, "ShowLiterals");
                this.SetValue("ShowLiterals", value);
            }
        }
        
        /// <summary>
        /// Stored and forwarded to the editor through the editor property map; this class does not
        /// read it itself.
        /// </summary>
        public bool ExitOnLastChar
        {
            get
            {
                return ((bool)(this.GetValue("ExitOnLastChar", false)));
            }
            set
            {
                this.SetValue("ExitOnLastChar", value);
            }
        }
        
        /// <summary>
        /// When this is TabAction.Field, ProcessReversedKey lets the editor keep the Tab key
        /// instead of letting the grid move to another cell.
        /// </summary>
        public TabAction TabAction
        {
            get
            {
                return ((TabAction)(this.GetValue("TabAction", TabAction.Control)));
            }
            set
            {
                ValueValidator.CheckEnumValue(typeof(TabAction), value, "TabAction");
                this.SetValue("TabAction", value);
            }
        }
        
        /// <summary>
        /// Defaults to an empty string. It is applied only to display elements and inline editors,
        /// not to the format element.
        /// </summary>
        public string RecommendedValue
        {
            get
            {
                return ((string)(this.GetValue("RecommendedValue", "")));
            }
            set
            {
                // The value is first assigned to a throwaway MaskEditElement. If that element's
                // setter throws for the value, SetValue is never reached and the stored setting
                // stays unchanged.
                MaskEditElement probe = new MaskEditElement();
                probe.RecommendedValue = value;
                this.SetValue("RecommendedValue", value);
            }
        }
        
        /// <summary>
        /// Besides being forwarded to the editor, this setting lets ProcessReversedKey pass
        /// Ctrl+Enter to the editor when the editor's ShowRecommendedValue is true.
        /// </summary>
        public bool ShowRecommendedValue
        {
            get
            {
                return ((bool)(this.GetValue("ShowRecommendedValue", false)));
            }
            set
            {
                this.SetValue("ShowRecommendedValue", value);
            }
        }
        
        /// <summary>
        /// Applied as-is to display elements and inline editors. The default null leaves the
        /// control's own spin button style in place.
        /// </summary>
        public System.Windows.Style SpinButtonStyle
        {
            get
            {
                return ((System.Windows.Style)(this.GetValue("SpinButtonStyle", ((System.Windows.Style)(null)))));
            }
            set
            {
                this.SetValue("SpinButtonStyle", value);
            }
        }
        
        /// <summary>
        /// Selects which side of the mask is the cell value: the editor's Text when true, its Value
        /// when false. RenderValueText, TextToValue, SetEditValue and the inline editor's GetValue
        /// and IFormulaEditor.Text all branch on this flag.
        /// </summary>
        public bool UseTextAsValue
        {
            get
            {
                return ((bool)(this.GetValue("UseTextAsValue", false)));
            }
            set
            {
                this.SetValue("UseTextAsValue", value);
            }
        }
        
        /// <summary>
        /// The default is NotShow. ToButtonVisibility converts it with false for display elements
        /// and true for editors. MeasurePreferredSize adds spin button size only when it is exactly
        /// Visible.
        /// </summary>
        public CellButtonVisibility SpinButtonVisibility
        {
            get
            {
                return ((CellButtonVisibility)(this.GetValue("SpinButtonVisibility", CellButtonVisibility.NotShow)));
            }
            set
            {
                ValueValidator.CheckEnumValue(typeof(CellButtonVisibility), value, "SpinButtonVisibility");
                this.SetValue("SpinButtonVisibility", value);
            }
        }
        
        /// <summary>
        /// Unlike the enum settings with validators, the IME settings are stored without a
        /// ValueValidator check.
        /// </summary>
        public System.Windows.Input.InputMethodState ImeState
        {
            get
            {
                return ((System.Windows.Input.InputMethodState)(this.GetValue("ImeState", System.Windows.Input.InputMethodState.DoNotCare)));
            }
            set
            {
                this.SetValue("ImeState", value);
            }
        }
        
        public System.Windows.Input.ImeConversionModeValues ImeConversionMode
        {
            get
            {
                return ((System.Windows.Input.ImeConversionModeValues)(this.GetValue("ImeConversionMode", ImeConversionModeValues.DoNotCare)));
            }
            set
            {
                this.SetValue("ImeConversionMode", value);
            }
        }
        
        public bool IsInputMethodEnabled
        {
            get
            {
                return ((bool)(this.GetValue("IsInputMethodEnabled", true)));
            }
            set
            {
                this.SetValue("IsInputMethodEnabled", value);
            }
        }
        
        public System.Windows.Input.InputScope InputScope
        {
            get
            {
                return ((System.Windows.Input.InputScope)(this.GetValue("InputScope", ((System.Windows.Input.InputScope)(null)))));
            }
            set
            {
                this.SetValue("InputScope", value);
            }
        }
        
        public System.Windows.Input.ImeSentenceModeValues ImeSentenceMode
        {
            get
            {
                return ((System.Windows.Input.ImeSentenceModeValues)(this.GetValue("ImeSentenceMode", ImeSentenceModeValues.DoNotCare)));
            }
            set
            {
                this.SetValue("ImeSentenceMode", value);
            }
        }
        
        /// <summary>
        /// Holds the mask definition. ConfigureEditActivation and GetDefaultFieldRange read this
        /// set directly, while the elements get clones made by CloneFieldSet.
        /// </summary>
        public MaskFieldSet FieldSet
        {
            get
            {
                return ((MaskFieldSet)(this.GetValue("FieldSet", ((MaskFieldSet)(null)))));
            }
            set
            {
                this.SetValue("FieldSet", value);
            }
        }
        
        /// <summary>
        /// Tells the base cell type that this type edits through fields, so the base uses its
        /// field-editing behaviour.
        /// </summary>
        internal override bool UsesFieldEditing
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Returns the shared format element, creating the factory on first call. When a new handle
        /// has to be created, UpdateFormatElement runs straight away, so the fresh element has the
        /// current field set and settings before anyone reads it.
        /// </summary>
        private MaskEditElement GetFormatElement()
        {
            if ((this.formatElementFactory == null))
            {
                this.formatElementFactory = ElementCreator.CreateFactory<MaskEditElement>();
            }
            if (((this.formatElementHandle == null) 
                        || (this.formatElementHandle.IsUsable == false)))
            {
                this.formatElementHandle = this.formatElementFactory._vo();
                this.UpdateFormatElement();
            }
            var _effective = this.formatElementHandle.Element;
            return _effective;
        }
        
        /// <summary>
        /// Pushes the current FieldSet (as a clone) and the format-map settings onto the cached
        /// format element. It does nothing while there is no usable handle, because
        /// GetFormatElement will configure the next one it creates.
        /// </summary>
        private void UpdateFormatElement()
        {
            if (((this.formatElementHandle != null) 
                        && (this.formatElementHandle.IsUsable == true)))
            {
                var _effective = this.formatElementHandle.Element;
                _effective.FieldSet = MaskCellType.CloneFieldSet(this.FieldSet);
                this.ApplyValues(formatPropertyMap, _effective);
                this.ApplyInputMethodSettings(_effective);
            }
        }
        
        /// <summary>
        /// Assigns the value's string form to the shared element's Text or Value, depending on
        /// UseTextAsValue, and reads DisplayText back. The mask therefore supplies literals and
        /// prompt characters. A null value is assigned as null, and the element keeps that content
        /// until the next render or parse.
        /// </summary>
        internal override string RenderValueText(object value, bool useColor, out System.Windows.Media.Brush foreground)
        {
            var _effective = this.GetFormatElement();
            if (this.UseTextAsValue)
            {
                _effective.Text = ((value == null) 
                            ? null : value.ToString());
            }
            else
            {
                _effective.Value = ((value == null) 
                            ? null : value.ToString());
            }
            // The element's own foreground is requested only when useColor is true. FormatValue
            // passes false, so formatted results never carry a brush.
            foreground = ((useColor == true) 
                        ? this.GetOwnForeground(_effective) : null);
            return @_effective.DisplayText;
        }
        
        /// <summary>
        /// Parses user text by typing it into the shared format element rather than assigning it.
        /// textIsValid is true when no exception occurs, and the result is the element's Text or
        /// Value, depending on UseTextAsValue. Parse calls this and discards the validity flag.
        /// </summary>
        protected internal override object TextToValue(string text, out bool textIsValid)
        {
            MaskEditElement _effective = this.GetFormatElement();
            try
            {
                // Selecting everything and then replacing the selection sends the text through the
                // element's input path, which applies the field rules. Assigning Value directly
                // would skip that.
                _effective.SelectAll();
                _effective.SelectedText = text;
                textIsValid = true;
                if (this.UseTextAsValue) { return _effective.Text; }
                return _effective.Value;
            }
            catch
            {
                // Any exception from the element makes the text invalid, and the method returns
                // null instead of rethrowing.
                textIsValid = false;
                return null;
            }
            finally
            {
                // Clearing the shared element in finally means the next render or parse starts
                // from empty text, whether the parse succeeded or threw.
                _effective.Text = "";
            }
        }
        
        /// <summary>
        /// Each edit session gets a new MaskInlineEditor, which captures UseTextAsValue at
        /// construction. Changing the setting afterwards does not affect an editor that already
        /// exists.
        /// </summary>
        protected override System.Windows.FrameworkElement GenerateEditElement()
        {
            MaskCellType.MaskInlineEditor editor = new MaskCellType.MaskInlineEditor(this.UseTextAsValue);
            return editor;
        }
        
        /// <summary>
        /// The cached format element is refreshed before the base handles the event, so text
        /// rendered after a settings change uses the new fields and settings.
        /// </summary>
        internal override void OnEditEventRaised(System.EventArgs e)
        {
            this.UpdateFormatElement();
            base.OnEditEventRaised(e);
        }
        
        /// <summary>
        /// Returns null for a null source. Otherwise it builds a new set with each field cloned in
        /// order.
        /// </summary>
        internal static MaskFieldSet CloneFieldSet(MaskFieldSet source)
        {
            if ((source is null))
            {
                return null;
            }
            var _effective = new MaskFieldSet();
            for (int index = 0; (index <= (source.Fields.Count - 1)); index++)
            {
                _effective.Fields.Add(MaskCellType.CloneField(source.Fields[index]));
            }
            return _effective;
        }
        
        /// <summary>
        /// Copies only locally set property values through CopyLocalValue, so properties the source
        /// left at their defaults stay unset on the copy. Text, AllowDropDownOpen and
        /// IsDropDownOpen are not copied here. That is why ConfigureEditActivation copies
        /// AllowDropDownOpen separately.
        /// </summary>
        internal static MaskField CloneField(MaskField source)
        {
            if ((source is MaskLiteralField))
            {
                MaskLiteralField _effective = new MaskLiteralField();
                BuiltinCellTypeBase.CopyLocalValue(source, _effective, MaskLiteralField.TextProperty);
                return _effective;
            }
            if ((source is MaskEnumerationField))
            {
                MaskEnumerationField _effective = new MaskEnumerationField();
                BuiltinCellTypeBase.CopyLocalValue(source, _effective, MaskEnumerationField.AutoConvertProperty);
                BuiltinCellTypeBase.CopyLocalValue(source, _effective, MaskEnumerationField.AutoOpenDropDownProperty);
                BuiltinCellTypeBase.CopyLocalValue(source, _effective, MaskEnumerationField.SpinIncrementProperty);
                if (((source as MaskEnumerationField).Items != null))
                {
                    // The new ObservableCollection copies the item references, so the clone and
                    // the source hold the same StringItem objects inside separate collections.
                    _effective.Items = new System.Collections.ObjectModel.ObservableCollection<StringItem>((source as MaskEnumerationField).Items);
                }
                BuiltinCellTypeBase.CopyLocalValue(source, _effective, MaskEnumerationField.PromptCharProperty);
                return _effective;
            }
            if ((source is MaskPatternField))
            {
                MaskPatternField _effective = new MaskPatternField();
                BuiltinCellTypeBase.CopyLocalValue(source, _effective, MaskPatternField.AutoConvertProperty);
                BuiltinCellTypeBase.CopyLocalValue(source, _effective, MaskPatternField.MaxLengthProperty);
                BuiltinCellTypeBase.CopyLocalValue(source, _effective, MaskPatternField.MinLengthProperty);
                BuiltinCellTypeBase.CopyLocalValue(source, _effective, MaskPatternField.PatternProperty);
                BuiltinCellTypeBase.CopyLocalValue(source, _effective, MaskPatternField.PromptCharProperty);
                return _effective;
            }
            // Any field type other than the three handled ones ends here with a plain Exception.
            throw new System.Exception();
        }
        
        /// <summary>
        /// Display elements receive both maps. The settings the maps share point at the same
        /// properties, so applying the editor map second leaves them unchanged. Spin buttons are
        /// converted with the display flag false, unlike the editor path, which passes true.
        /// </summary>
        internal override void PrepareDisplayElement(System.Windows.FrameworkElement element)
        {
            MaskCellType.InternalTextChanged _effective = (element as MaskCellType.InternalTextChanged);
            if ((_effective != null))
            {
                _effective.FieldSet = MaskCellType.CloneFieldSet(this.FieldSet);
                this.ApplyValues(formatPropertyMap, _effective);
                this.ApplyValues(editorPropertyMap, _effective);
                _effective.SpinButtonVisibility = EditBaseCellType.ToButtonVisibility(this.SpinButtonVisibility, false);
                _effective.SpinButtonStyle = this.SpinButtonStyle;
            }
            base.PrepareDisplayElement(element);
        }
        
        /// <summary>
        /// The editor gets the editor-map settings first and then its own clone of the field set.
        /// The loop afterwards only touches pattern fields whose AutoConvert differs from the
        /// editor's AutoConvert.
        /// </summary>
        internal override void PrepareEditElement(System.Windows.FrameworkElement element)
        {
            MaskCellType.MaskInlineEditor _effective = (element as MaskCellType.MaskInlineEditor);
            if ((_effective != null))
            {
                this.ApplyValues(editorPropertyMap, element);
                _effective.FieldSet = MaskCellType.CloneFieldSet(this.FieldSet);
                for (int index = 0; index < _effective.FieldSet.Fields.Count; index++)
                {
                    MaskPatternField _effectiveValue = (_effective.FieldSet.Fields[index] as MaskPatternField);
                    if (((_effectiveValue != null) 
                                && (_effectiveValue.AutoConvert != _effective.AutoConvert)))
                    {
                        // For each such field, the local value is recorded, AutoConvert is
                        // flipped, and then the field is restored. It is either cleared again or
                        // flipped back, as the comments below say. The property therefore ends as
                        // it began, and only the change passes themselves have any lasting effect.
                        object _originalValue = _effectiveValue.ReadLocalValue(MaskPatternField.AutoConvertProperty);
                        _effectiveValue.AutoConvert = (_effectiveValue.AutoConvert != true);
                        if ((_originalValue == System.Windows.DependencyProperty.UnsetValue))
                        {
                            // 로컬로 설정한 값이 없으면, 다시 원래 클리어함. 
                            _effectiveValue.ClearValue(MaskPatternField.AutoConvertProperty);
                        }
                        // 로컬로 설정한 값이 있으면 원래대로 나두자. 
                        else
                        {
                            _effectiveValue.AutoConvert = (_effectiveValue.AutoConvert != true);
                        }
                    }
                }
            }
            base.PrepareEditElement(element);
        }
        
        /// <summary>
        /// Adjusts the edit request before the base applies it, then configures the editor for the
        /// session: spin buttons, drop-down state, highlight mode and, for spin requests, one spin
        /// step.
        /// </summary>
        internal override void ConfigureEditActivation(System.Windows.FrameworkElement element, EditRequest request)
        {
            // check autoselect options 
            if ((this.HighlightText == HighlightText.All))
            {
                request.CaretPosition = EditCaretPosition.SelectAll;
            }
            // With a preferred field set, a double-click that asks for the mouse position is
            // turned into an End caret request. InsertEditText treats End as the cue to select the
            // default field.
            if (((this.DefaultActiveFieldIndex >= 0) 
                        && (request.CaretPosition == EditCaretPosition.MouseLocation)))
            {
                request.CaretPosition = EditCaretPosition.End;
            }
            base.ConfigureEditActivation(element, request);
            MaskCellType.MaskInlineEditor _effective = (element as MaskCellType.MaskInlineEditor);
            if ((_effective != null))
            {
                // The active field is read after base.ConfigureEditActivation, so the drop-down
                // check below compares against the field the base left active.
                MaskField _effectiveValue = _effective.ActiveField;
                _effective.SpinButtonVisibility = EditBaseCellType.ToButtonVisibility(this.SpinButtonVisibility, true);
                _effective.SpinButtonStyle = this.SpinButtonStyle;
                // Fields are paired by index only when both sets have the same count. If the
                // counts differ, AllowDropDownOpen is not copied and no drop-down is opened
                // automatically.
                if ((this.FieldSet.Fields.Count == _effective.FieldSet.Fields.Count))
                {
                    for (int index = 0; (index < this.FieldSet.Fields.Count); index++)
                    {
                        MaskEnumerationField _effectiveEnumerationField = (_effective.FieldSet.Fields[index] as MaskEnumerationField);
                        MaskEnumerationField _effectiveEnumerationField2 = (this.FieldSet.Fields[index] as MaskEnumerationField);
                        if (((_effectiveEnumerationField != null) 
                                    && (_effectiveEnumerationField2 != null)))
                        {
                            _effectiveEnumerationField.AllowDropDownOpen = _effectiveEnumerationField2.AllowDropDownOpen;
                            // A drop-down opens only on the active field, and only when that field
                            // both allows drop-downs and auto-opens them.
                            if (((object.ReferenceEquals(_effectiveEnumerationField, _effectiveValue) 
                                            && (_effectiveEnumerationField.AllowDropDownOpen && _effectiveEnumerationField.AutoOpenDropDown))))
                            {
                                _effectiveEnumerationField.IsDropDownOpen = true;
                            }
                        }
                    }
                }
                _effective.HighlightMode = this.HighlightText;
                // For this request kind, IsChecked picks the direction: SpinUp when true, SpinDown
                // otherwise. The editor is then marked dirty so the spun value counts as an edit.
                if ((request.Kind == EditRequestKind._byw))
                {
                    if (request.IsChecked)
                    {
                        ((IAllowSpinElement)_effective).SpinUp();
                    }
                    else
                    {
                        ((IAllowSpinElement)_effective).SpinDown();
                    }
                    _effective.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Places typed text into a freshly opened editor. With Field or None highlighting and an
        /// End caret, the text replaces the default field's span. Otherwise, with All highlighting
        /// or a SelectAll caret, it replaces the whole cleared content. In any remaining case, it
        /// is inserted at the current selection.
        /// </summary>
        internal override void InsertEditText(System.Windows.FrameworkElement element, string text, EditCaretPosition caretPosition)
        {
            try
            {
                MaskCellType.MaskInlineEditor _effective = (element as MaskCellType.MaskInlineEditor);
                int _effectiveValue;
                int _effectiveValue2;
                this.GetDefaultFieldRange(_effective, out _effectiveValue, out _effectiveValue2);
                if ((((this.HighlightText == HighlightText.Field) 
                                || (this.HighlightText == HighlightText.None)) 
                            && (caretPosition == EditCaretPosition.End)))
                {
                    _effective.Select(_effectiveValue, _effectiveValue2);
                }
                else
                {
                    if (((this.HighlightText == HighlightText.All) 
                                || (caretPosition == EditCaretPosition.SelectAll)))
                    {
                        // Clear empties the editor, so the inserted text becomes the whole content
                        // rather than replacing only a selection.
                        _effective.Clear();
                    }
                }
                _effective.SelectedText = text;
                // Marked dirty so the typed character counts as a change even if the mask does not
                // alter the text.
                _effective.IsDirty = true;
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Computes the character start and length of the preferred field in the editor's text.
        /// Literal fields do not count toward the field index, but their text still moves start
        /// forward. Example: with fields "abc", "-", "12" and DefaultActiveFieldIndex 1, the target
        /// field "12" begins at 3+1=4 and has length 2, giving (4, 2).
        /// </summary>
        private void GetDefaultFieldRange(MaskCellType.MaskInlineEditor editor, out int start, out int length)
        {
            start = 0;
            length = 0;
            int _effectiveValue = ((this.DefaultActiveFieldIndex >= 0) 
                        ? this.DefaultActiveFieldIndex : 0);
            // The emptiness check uses the cell type's FieldSet, while the walk below uses the
            // editor's cloned set. When the check fails, the range stays (0, 0).
            if (((this.FieldSet != null) 
                        && (this.FieldSet.Fields.Count > 0)))
            {
                int fieldIndex = -1;
                // get to previous field 
                int previousLength = 0;
                // <-- field 만큼 증가 
                for (int index = 0; (index < editor.FieldSet.Fields.Count); index = (index + 1))
                {
                    // start is advanced by the previous field's length at the top of each pass. It
                    // therefore always holds the offset of the field being examined.
                    start = (start + previousLength);
                    MaskField _effective = editor.FieldSet.Fields[index];
                    // The field index counts only non-literal fields, starting from -1, so the
                    // first pattern or enumeration field becomes index 0.
                    if ((_effective is MaskLiteralField == false))
                    {
                        fieldIndex++;
                    }
                    if ((fieldIndex == _effectiveValue))
                    {
                        // get focused field 
                        length = _effective.Text.Length;
                        return;
                    }
                    // previous field
                    previousLength = _effective.Text.Length;
                }
            }
        }
        
        /// <summary>
        /// With selectAll, the whole text is selected. Otherwise the default field's range from
        /// GetDefaultFieldRange is used: fully selected in Field highlight mode, or as a bare caret
        /// at the field's start in other modes.
        /// </summary>
        internal override void SelectActiveField(System.Windows.FrameworkElement element, bool selectAll)
        {
            MaskCellType.MaskInlineEditor _effective = (element as MaskCellType.MaskInlineEditor);
            if ((selectAll == true))
            {
                _effective.SelectAll();
                return;
            }
            int _effectiveValue;
            int _effectiveValue2;
            this.GetDefaultFieldRange(_effective, out _effectiveValue, out _effectiveValue2);
            if ((this.HighlightText == HighlightText.Field))
            {
                _effective.Select(_effectiveValue, _effectiveValue2);
                return;
            }
            ;
            // no text selected but placing cursor to appopriate position 
            _effective.Select(_effectiveValue, 0);
        }
        
        /// <summary>
        /// Loads a cell value into the editor as Text or Value, depending on UseTextAsValue. A null
        /// value is assigned as null.
        /// </summary>
        protected internal override void SetEditValue(System.Windows.FrameworkElement editElement, object value)
        {
            if (this.UseTextAsValue)
            {
                (editElement as MaskCellType.MaskInlineEditor).Text = ((value == null) 
                            ? null : value.ToString());
            }
            else
            {
                (editElement as MaskCellType.MaskInlineEditor).Value = ((value == null) 
                            ? null : value.ToString());
            }
            base.SetEditValue(editElement, value);
            // After the base has run, the editor's field text is refreshed. For MaskInlineEditor,
            // ResetEditState is overridden to do nothing, so only RefreshFieldText has an effect
            // there.
            GcMask mask = (editElement as GcMask);
            if ((mask != null))
            {
                mask.RefreshFieldText();
                mask.ResetEditState();
            }
        }
        
        /// <summary>
        /// Uses the copy constructor, so the clone gets its own field objects.
        /// </summary>
        protected override ICellType Clone()
        {
            return new MaskCellType(this);
        }
        
        /// <summary>
        /// Display elements are InternalTextChanged controls, which PrepareDisplayElement
        /// recognises by type.
        /// </summary>
        protected override System.Windows.FrameworkElement GenerateDisplayElement()
        {
            return new MaskCellType.InternalTextChanged();
        }
        
        /// <summary>
        /// Background painting is delegated to the workbook's UniversalCellType, so this type only
        /// paints content.
        /// </summary>
        public override System.Windows.UIElement PaintBackground(PaintingContext paintingContext, int row, int column, CellData cellData)
        {
            return UniversalCellType.FromWorkbook(paintingContext.Workbook).PaintBackground(paintingContext, row, column, cellData, true);
        }
        
        /// <summary>
        /// Returns the cached measuring element, creating the factory and handle on demand. Unlike
        /// GetFormatElement, it does not configure the element here; MeasurePreferredSize calls
        /// PrepareDisplayElement each time.
        /// </summary>
        private InternalTextChanged GetMeasureElement()
        {
            if ((this.displayElementFactory == null))
            {
                this.displayElementFactory = ElementCreator.CreateFactory<InternalTextChanged>();
            }
            if (((this.displayElementHandle == null) 
                        || (this.displayElementHandle.IsUsable == false)))
            {
                this.displayElementHandle = this.displayElementFactory._vo();
            }
            return this.displayElementHandle.Element;
        }
        
        /// <summary>
        /// Width measurement puts no limit on width and uses the given height as the constraint.
        /// </summary>
        protected internal override int GetPreferredWidth(PaintingContext paintingContext, object cellValue, ref CfExecutedResult cellFormat, double height)
        {
            return this.MeasurePreferredSize(true, paintingContext, cellValue, ref cellFormat, height);
        }
        
        /// <summary>
        /// Height measurement uses the given width as the constraint and puts no limit on height.
        /// </summary>
        protected internal override int GetPreferredHeight(PaintingContext paintingContext, object cellValue, ref CfExecutedResult cellFormat, double width)
        {
            return this.MeasurePreferredSize(false, paintingContext, cellValue, ref cellFormat, width);
        }
        
        /// <summary>
        /// Lays out the cached display element with the cell's value and style and returns a
        /// whole-pixel size. Example: with a grid line width of 1, a presenter 40.3 wide and a
        /// visible spin panel 17 wide, the width is 1+41+17 = 59. If the font was scaled at zoom 2,
        /// that becomes 29.5 and rounds up to 30.
        /// </summary>
        private int MeasurePreferredSize(bool measureWidth, PaintingContext paintingContext, object cellValue, ref CfExecutedResult cellFormat, double constraint)
        {
            bool scaled = EditBaseCellType.ScaleFontSize(paintingContext, ref cellFormat);
            CellData data = CellData.Create(cellValue, cellFormat);
            InternalTextChanged element = this.GetMeasureElement();
            this.PrepareDisplayElement(element);
            Style _effective = EditBaseCellType.CreateCellStyle(false, this.DisplayElementStyle, data, paintingContext, TextAlignment.Right);
            element.Style = _effective;
            // The first time the element is measured it has no parent. It is then placed in a
            // hover decorator and given its display TextBlock before ApplyTemplate, because
            // OnApplyTemplate puts that TextBlock into the fields presenter.
            if ((element.Parent == null))
            {
                HoverBackgroundDecorator _effectiveValue = new HoverBackgroundDecorator(paintingContext.HoverCellBackground);
                _effectiveValue.Child = element;
                System.Windows.Controls.TextBlock _effectiveValue2 = new System.Windows.Controls.TextBlock();
                _effectiveValue2.IsHitTestVisible = false;
                _effectiveValue2.Focusable = false;
                _effectiveValue2.Background = System.Windows.Media.Brushes.Transparent;
                element.displayText = _effectiveValue2;
                element.ApplyTemplate();
            }
            element.SpinButtonVisibility = EditBaseCellType.ToButtonVisibility(this.SpinButtonVisibility, false);
            // The size starts at the grid line width, so the returned size also covers a cell
            // border line.
            double size = BuiltinCellTypeBase.GridLineWidth;
            System.Windows.Size available = ((measureWidth == true) 
                        ? new System.Windows.Size(double.PositiveInfinity, constraint) : new System.Windows.Size(constraint, double.PositiveInfinity));
            System.Windows.Controls.TextBlock textBlock = element.displayText;
            textBlock.Style = _effective;
            // The text comes from ValueToText on the cell data's value, so the measurement
            // reflects the same text as painting. The brush is ignored here.
            textBlock.Text = this.ValueToText(data.Value, out System.Windows.Media.Brush foreground);
            GrapeCity.Wpf.SpreadSheet.CellType.Editors.FieldsPresenter presenter = element.fieldsPresenter;
            presenter.Measure(available);
            // Only the fields presenter is measured for the text. Its desired width or height,
            // rounded up, is added on top of the grid line width.
            size = (size + Math.Ceiling(((measureWidth == true) 
                                    ? presenter.DesiredSize.Width : presenter.DesiredSize.Height)));
            if (((element.spinButtonPanel != null) 
                        && (this.SpinButtonVisibility == CellButtonVisibility.Visible)))
            {
                element.spinButtonPanel.Visibility = Visibility.Visible;
                element.spinButtonPanel.Measure(available);
                if (measureWidth)
                {
                    size = (size + Math.Ceiling(element.spinButtonPanel.DesiredSize.Width));
                }
                else
                {
                    // For height, the spin panel only raises the result when it is taller than the
                    // text. For width, its width is added beside the text.
                    size = Math.Max(size, element.spinButtonPanel.DesiredSize.Height);
                }
            }
            // When ScaleFontSize reported a scaled font, the measured size is converted back to
            // unzoomed units by dividing by ZoomScale.
            if (scaled)
            {
                size = (size / paintingContext.ZoomScale);
            }
            return ((int)(Math.Ceiling(size)));
        }
        
        /// <summary>
        /// Builds a fresh display tree for each painted cell: a hover decorator holding an
        /// InternalTextChanged whose fields presenter shows a non-interactive TextBlock with the
        /// formatted text. The same style is set on all three. The display text uses left alignment
        /// here, while measuring builds its style with right alignment.
        /// </summary>
        public override System.Windows.UIElement PaintContent(PaintingContext paintingContext, int row, int column, CellData cellData)
        {
            HoverBackgroundDecorator _effectiveValue = new HoverBackgroundDecorator(paintingContext.HoverCellBackground);
            InternalTextChanged _effective = (this.CreateDisplayElement() as InternalTextChanged);
            System.Windows.Controls.TextBlock _effectiveValue2 = new System.Windows.Controls.TextBlock();
            _effectiveValue2.IsHitTestVisible = false;
            _effectiveValue2.Focusable = false;
            System.Windows.Media.Brush _effectiveValue3;
            _effectiveValue2.Text = this.ValueToText(cellData.Value, out _effectiveValue3);
            // A foreground from ValueToText overrides the style's colour only when one is
            // returned.
            if ((_effectiveValue3 != null))
            {
                _effectiveValue2.Foreground = _effectiveValue3;
            }
            _effectiveValue2.TextTrimming = this.TextTrimming;
            Style _effectiveValue4 = EditBaseCellType.CreateCellStyle(false, this.DisplayElementStyle, cellData, paintingContext, TextAlignment.Left);
            _effectiveValue.Style = _effectiveValue4;
            _effective.Style = _effectiveValue4;
            _effectiveValue2.Style = _effectiveValue4;
            _effectiveValue2.Background = System.Windows.Media.Brushes.Transparent;
            _effectiveValue.Child = _effective;
            // The TextBlock is attached before the element is returned and laid out, so
            // OnApplyTemplate finds it when the template is applied.
            _effective.displayText = _effectiveValue2;
            return _effectiveValue;
        }
        
        /// <summary>
        /// ForceUpdateBinding first completes any pending text input, so the value read includes
        /// the last typed characters. An empty string result becomes EditingData.Empty rather than
        /// an empty-string value.
        /// </summary>
        public override EditingData GetEditingValue(Worksheet worksheet, int row, int column, System.Windows.FrameworkElement editor)
        {
            ((IEditElementInternal)(editor)).ForceUpdateBinding(true);
            object _effective = ((IEditElement)(editor)).GetValue();
            string _effectiveValue = (_effective as string);
            if (((_effectiveValue != null) 
                        && (_effectiveValue.Length == 0)))
            {
                return EditingData.Empty;
            }
            return EditingData.FromValue(_effective);
        }
        
        /// <summary>
        /// Turns the event that started editing into an edit request. A click inside a spin button
        /// becomes a flag request. A double-click keeps the mouse caret position. Anything else
        /// becomes a plain request with no special behaviour.
        /// </summary>
        private EditRequest CreateEditRequest(System.EventArgs triggerArgs)
        {
            System.Windows.Input.MouseEventArgs _effective = (triggerArgs as System.Windows.Input.MouseEventArgs);
            if ((_effective != null))
            {
                System.Windows.FrameworkElement _effectiveValue = (_effective.OriginalSource as System.Windows.FrameworkElement);
                SpinButton _effectiveValue2 = TreeHelper.FindVisualParrent<SpinButton>(_effectiveValue);
                DropDownButton _effectiveValue3 = TreeHelper.FindVisualParrent<DropDownButton>(_effectiveValue);
                if ((_effectiveValue2 != null))
                {
                    // The flag is true when the clicked spin button sits in grid row 0 of its
                    // parent and false for any other row.
                    return EditRequest.FromFlag((((int)(_effectiveValue2.GetValue(Grid.RowProperty))) == 0));
                }
                // Double-clicked 
                System.Windows.Input.MouseButtonEventArgs _effectiveValue4 = (triggerArgs as System.Windows.Input.MouseButtonEventArgs);
                // Only a click count of two or more counts, so a single click on the cell outside
                // the spin buttons falls through to FromNone.
                if (((_effectiveValue4 != null) 
                            && (_effectiveValue4.ClickCount >= 2)))
                {
                    EditRequest _effectiveValue5 = EditRequest.FromMouseDown(_effectiveValue4);
                    _effectiveValue5.CaretPosition = EditCaretPosition.MouseLocation;
                    return _effectiveValue5;
                }
            }
            return EditRequest.FromNone();
        }
        
        /// <summary>
        /// Creates, fills and styles a new inline editor for the cell. The editor starts with the
        /// cell's value unless editing was started by Backspace or by text input, in which case it
        /// starts empty so the input replaces the content. A read-only cell always loads its value.
        /// </summary>
        public override System.Windows.FrameworkElement GetEditingElement(PaintingContext paintingContext, int row, int column, CellData paintingData, System.EventArgs triggerArgs)
        {
            bool _effectiveValue = true;
            System.Windows.Input.KeyEventArgs _effective = (triggerArgs as System.Windows.Input.KeyEventArgs);
            if ((_effective != null))
            {
                if ((_effective.Key == System.Windows.Input.Key.Back))
                {
                    _effectiveValue = false;
                }
            }
            else
            {
                if ((triggerArgs is System.Windows.Input.TextCompositionEventArgs))
                {
                    _effectiveValue = false;
                }
            }

            var _effective2 = (this.CreateEditElement() as MaskCellType.MaskInlineEditor);
            if ((this.IsReadOnly || _effectiveValue))
            {
                this.SetEditValue(_effective2, paintingData.Value);
            }
            else
            {
                this.SetEditValue(_effective2, null);
            }
            EditRequest _effectiveValue2 = this.CreateEditRequest(triggerArgs);
            // Navigation keys are handed to the editor before ConfigureEditActivation runs with
            // this request.
            _effectiveValue2.NavigationKeys = ProcessNavigationKeys.Editor;
            this.ConfigureEditActivation(_effective2, _effectiveValue2);
            Style _effective3 = EditBaseCellType.CreateCellStyle(true, this.EditElementStyle, paintingData, paintingContext, TextAlignment.Left);
            _effective2.Style = _effective3;
            // When the style sets text decorations, each setter whose value is a
            // TextDecorationCollection is also set on the editor directly. Any such setter in the
            // style is applied, not only the one for this property.
            if (EditBaseCellType.StyleSetsProperty(_effective3, System.Windows.Documents.Inline.TextDecorationsProperty))
            {
                foreach (var _effectiveSetter in _effective3.Setters.OfType<Setter>())
                {
                    if ((_effectiveSetter.Value is System.Windows.TextDecorationCollection))
                    {
                        _effective2.SetValue(System.Windows.Documents.Inline.TextDecorationsProperty, _effectiveSetter.Value);
                    }
                }
            }
            return _effective2;
        }
        
        /// <summary>
        /// The formatter reports the current culture and a format code from FormatCodeBuilder. It
        /// has a single section and answers false to every number, date and currency query.
        /// </summary>
        CultureInfo IFormatter.Culture
        {
            get
            {
                return System.Globalization.CultureInfo.CurrentCulture;
            }
        }
        
        string IFormatter.FormatCode
        {
            get
            {
                return FormatCodeBuilder.GetFormatCode(this);
            }
        }
        
        int IFormatter.SectionCount
        {
            get
            {
                return 1;
            }
        }
        
        bool IFormatter.IsExportCustomizable()
        {
            return false;
        }
        
        FormatResult IFormatter.Format(System.DateTime value, FormatOptions options)
        {
            return this.FormatValue(value, options);
        }
        
        /// <summary>
        /// With the ForConvertToText flag set, the value's plain ToString is returned (empty for
        /// null), with no masking. Otherwise the value is rendered through RenderValueText without
        /// colour. Every overload of Format comes here, boxing its value as needed.
        /// </summary>
        private FormatResult FormatValue(object value, FormatOptions options)
        {
            // The options are tested as a bit mask, so ForConvertToText wins whatever other flags
            // are combined with it.
            if ((((int)(options)) 
                        & ((int)(FormatOptions.ForConvertToText))) > 0)
            {
                return FormatResult.Create((value == null) 
                                ? "" : value.ToString(), DisplayValueStyle.Normal, FormatColorEnum.Automatic);
            }
            return FormatResult.Create(this.RenderValueText(value, false, out System.Windows.Media.Brush foreground), DisplayValueStyle.Normal, FormatColorEnum.Automatic);
        }
        
        bool IFormatter.IsGeneral()
        {
            return false;
        }
        
        bool IFormatter.IsFormattedWithDBNum()
        {
            return false;
        }
        
        bool IFormatter.IsDateGeneral()
        {
            return false;
        }
        
        bool IFormatter.ContainsDateFormat()
        {
            return false;
        }
        
        bool IFormatter.ContainsTimeFormat()
        {
            return false;
        }
        
        bool IFormatter.ContainsPercentage(int sectionIndex)
        {
            return false;
        }
        
        bool IFormatter.ContainsDateTimeFormat()
        {
            return false;
        }
        
        bool IFormatter.ContainsCurrencyFormat(int sectionIndex)
        {
            return false;
        }
        
        bool IFormatter.ContainsNumberFormat(int sectionIndex)
        {
            return false;
        }
        
        bool IFormatter.ContainsScientificFormat(int sectionIndex)
        {
            return false;
        }
        
        int IFormatter.GetDecimalPartLength(int sectionIndex)
        {
            return 0;
        }
        
        /// <summary>
        /// Text parsing through the formatter interface always yields null. Typed text is parsed by
        /// TextToValue instead.
        /// </summary>
        object IFormatter.ParseText(string text)
        {
            return null;
        }
        
        bool IFormatter.ContainsGroupSeparator(int sectionIndex)
        {
            return false;
        }
        
        bool IFormatter.ContainsFraction()
        {
            return false;
        }
        
        bool IFormatter.IsFormattedColorForNegativeValues()
        {
            return false;
        }
        
        bool IFormatter.IsFormattedAsNumeric(double value)
        {
            return false;
        }
        
        bool IFormatter.IsFormattedAsText(double value)
        {
            return false;
        }
        
        bool IFormatter.IsFormattedAsText(object value)
        {
            return false;
        }
        
        bool IFormatter.IsFormattedWithParenthesesForPositiveValues()
        {
            return false;
        }
        
        FormatResult IFormatter.Format(System.TimeSpan value, FormatOptions options)
        {
            return this.FormatValue(value, options);
        }
        
        FormatResult IFormatter.Format(double value, FormatOptions options)
        {
            return this.FormatValue(value, options);
        }
        
        FormatResult IFormatter.Format(string value, FormatOptions options)
        {
            return this.FormatValue(value, options);
        }
        
        FormatResult IFormatter.Format(bool value, FormatOptions options)
        {
            return this.FormatValue(value, options);
        }
        
        FormatResult IFormatter.Format(object value, FormatOptions options)
        {
            return this.FormatValue(value, options);
        }
        
        /// <summary>
        /// Reports that the text cannot be parsed as a number in any mode.
        /// </summary>
        bool IFormatter.Parse(string text, NumberFormatConvertMode mode)
        {
            return false;
        }
        
        /// <summary>
        /// The culture is ignored; the cell type itself is the formatter.
        /// </summary>
        protected override IFormatter GetFormatter(CultureInfo culture)
        {
            return this;
        }
        
        /// <summary>
        /// Exported number formatting is always General, since the mask is not expressible as a
        /// number format.
        /// </summary>
        protected override NumberFormat ToNumberFormat()
        {
            return NumberFormat.General;
        }
        
        /// <summary>
        /// Always reports that the element does not hold focus within the editor, whatever is
        /// passed.
        /// </summary>
        protected internal override bool ContainsFocus(System.Windows.FrameworkElement editor, System.Windows.IInputElement element)
        {
            return false;
        }
        
        protected override System.Guid UniqueKey
        {
            get
            {
                return BuiltinCellTypeBase.MaskCellTypeKey;
            }
        }
        
        /// <summary>
        /// Export is needed when there is a field set or when unknown attributes were kept from an
        /// earlier import.
        /// </summary>
        protected override bool IsRequiredExport()
        {
            return ((this.FieldSet != null) 
                        || (this.GetUnknownAttributes() != null));
        }
        
        /// <summary>
        /// Reads the settings written by Export: attributes first, then FieldSet and InputScope
        /// child elements. Other attributes are kept through ReadAttribute, and other child
        /// elements are skipped.
        /// </summary>
        protected override void Import(System.Xml.XmlReader reader, ImportContext context)
        {
            // IsEmptyElement must be read before moving to the attributes, because on an attribute
            // node it no longer describes the element.
            bool _effective = reader.IsEmptyElement;
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    string _effectiveValue = reader.Name;
                    switch (_effectiveValue)
                    {
                        case "AutoConvert":
                            this.AutoConvert = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "DefaultActiveFieldIndex":
                            // Numeric and enum attributes are parsed as integers and then passed
                            // through the property setters, so their validators check the imported
                            // values.
                            this.DefaultActiveFieldIndex = int.Parse(reader.Value);
                            break;
                        case "ExitOnLastChar":
                            this.ExitOnLastChar = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "HighlightText":
                            this.HighlightText = (HighlightText)(int.Parse(reader.Value));
                            break;
                        case "ImeConversionMode":
                            this.ImeConversionMode = (System.Windows.Input.ImeConversionModeValues)(int.Parse(reader.Value));
                            break;
                        case "ImeSentenceMode":
                            this.ImeSentenceMode = (System.Windows.Input.ImeSentenceModeValues)(int.Parse(reader.Value));
                            break;
                        case "ImeState":
                            this.ImeState = (System.Windows.Input.InputMethodState)(int.Parse(reader.Value));
                            break;
                        case "IsInputMethodEnabled":
                            this.IsInputMethodEnabled = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "PromptChar":
                            // Only the first character is used; an empty attribute value throws.
                            this.PromptChar = reader.Value[0];
                            break;
                        case "RecommendedValue":
                            this.RecommendedValue = reader.Value;
                            break;
                        case "ShowLiterals":
                            this.ShowLiterals = (ShowLiterals)(int.Parse(reader.Value));
                            break;
                        case "ShowRecommendedValue":
                            this.ShowRecommendedValue = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        case "SpinButtonVisibility":
                            this.SpinButtonVisibility = (CellButtonVisibility)(int.Parse(reader.Value));
                            break;
                        case "TabAction":
                            this.TabAction = (TabAction)(int.Parse(reader.Value));
                            break;
                        case "UseTextAsValue":
                            this.UseTextAsValue = OpenXmlHelper.ReadAttributeAsBoolean(reader);
                            break;
                        default:
                            // Unrecognised attributes go to ReadAttribute, which lets
                            // GetUnknownAttributes and WriteAttributes carry them through a round
                            // trip.
                            this.ReadAttribute(reader);
                            break;
                    }
                }
                while (reader.MoveToNextAttribute());
            }
            // For a non-empty element, child nodes are read until the matching end element, which
            // ends the method.
            if ((_effective == false))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case System.Xml.XmlNodeType.EndElement:
                            return;
                        case System.Xml.XmlNodeType.Element:
                            switch (reader.Name)
                            {
                                case "FieldSet":
                                    MaskFieldSet _effectiveValue = this.FieldSet;
                                    if ((_effectiveValue == null))
                                    {
                                        // A null FieldSet is replaced by a new set first, so
                                        // FieldSetSerializer always fills a non-null set.
                                        this.FieldSet = (_effectiveValue = new MaskFieldSet());
                                    }
                                    FieldSetSerializer.ReadFieldSet(reader, this.FieldSet);
                                    // continue skips IgnoreReadingElement, because the serializer
                                    // call has already consumed the element.
                                    continue;
                                case "InputScope":
                                    this.InputScope = FieldSetSerializer.ReadInputScope(reader);
                                    continue;
                            }
                            // Any other child element is skipped whole.
                            OpenXmlHelper.IgnoreReadingElement(reader);
                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Writes an "mct" element. Unknown attributes kept from import are written first, then
        /// each setting that has been set explicitly. Booleans are written as "1"/"0" and enums as
        /// invariant integers, which is the form Import reads.
        /// </summary>
        protected override void Export(System.Xml.XmlWriter writer, ExportContext context)
        {
            writer.WriteStartElement("mct");
            this.WriteAttributes(writer);
            if (this.IsValueSet("AutoConvert"))
            {
                writer.WriteAttributeString("AutoConvert", ((this.AutoConvert == true) 
                                ? "1" : "0"));
            }
            if (this.IsValueSet("DefaultActiveFieldIndex"))
            {
                writer.WriteAttributeString("DefaultActiveFieldIndex", this.DefaultActiveFieldIndex.ToString(CultureInfo.InvariantCulture));
            }
            if (this.IsValueSet("ExitOnLastChar"))
            {
                writer.WriteAttributeString("ExitOnLastChar", ((this.ExitOnLastChar == true) 
                                ? "1" : "0"));
            }
            if (this.IsValueSet("HighlightText"))
            {
                writer.WriteAttributeString("HighlightText", ((int)(this.HighlightText)).ToString(CultureInfo.InvariantCulture));
            }
            if (this.IsValueSet("ImeConversionMode"))
            {
                writer.WriteAttributeString("ImeConversionMode", ((int)(this.ImeConversionMode)).ToString(CultureInfo.InvariantCulture));
            }
            if (this.IsValueSet("ImeSentenceMode"))
            {
                writer.WriteAttributeString("ImeSentenceMode", ((int)(this.ImeSentenceMode)).ToString(CultureInfo.InvariantCulture));
            }
            if (this.IsValueSet("ImeState"))
            {
                writer.WriteAttributeString("ImeState", ((int)(this.ImeState)).ToString(CultureInfo.InvariantCulture));
            }
            if (this.IsValueSet("IsInputMethodEnabled"))
            {
                writer.WriteAttributeString("IsInputMethodEnabled", ((this.IsInputMethodEnabled == true) 
                                ? "1" : "0"));
            }
            if (this.IsValueSet("PromptChar"))
            {
                writer.WriteAttributeString("PromptChar", this.PromptChar.ToString(CultureInfo.InvariantCulture));
            }
            if (this.IsValueSet("RecommendedValue"))
            {
                writer.WriteAttributeString("RecommendedValue", this.RecommendedValue.ToString(CultureInfo.InvariantCulture));
            }
            if (this.IsValueSet("ShowLiterals"))
            {
                writer.WriteAttributeString("ShowLiterals", ((int)(this.ShowLiterals)).ToString(CultureInfo.InvariantCulture));
            }
            if (this.IsValueSet("ShowRecommendedValue"))
            {
                writer.WriteAttributeString("ShowRecommendedValue", ((this.ShowRecommendedValue == true) 
                                ? "1" : "0"));
            }
            if (this.IsValueSet("SpinButtonVisibility"))
            {
                writer.WriteAttributeString("SpinButtonVisibility", ((int)(this.SpinButtonVisibility)).ToString(CultureInfo.InvariantCulture));
            }
            if (this.IsValueSet("TabAction"))
            {
                writer.WriteAttributeString("TabAction", ((int)(this.TabAction)).ToString(CultureInfo.InvariantCulture));
            }
            if (this.IsValueSet("UseTextAsValue"))
            {
                writer.WriteAttributeString("UseTextAsValue", ((this.UseTextAsValue == true) 
                                ? "1" : "0"));
            }
            // The field set is written only when it has been set and reports a field collection.
            if ((this.IsValueSet("FieldSet") && this.FieldSet.HasFieldCollection))
            {
                FieldSetSerializer.WriteFieldSet(writer, this.FieldSet, "FieldSet");
            }
            if (this.IsValueSet("InputScope"))
            {
                FieldSetSerializer.WriteInputScope(writer, this.InputScope, "InputScope");
            }
            writer.WriteEndElement();
        }
        
        /// <summary>
        /// Decides which reserved keys stay with the editor instead of going to the grid. Tab stays
        /// when TabAction is Field. Ctrl+Enter stays while the editor shows a recommended value.
        /// Any key stays while a field's drop-down is open.
        /// </summary>
        protected internal override ICellTypeCommand ProcessReversedKey(System.Windows.Input.KeyEventArgs e, System.Windows.IInputElement inputElement)
        {
            if (((e.Key == System.Windows.Input.Key.Tab) 
                        && (this.TabAction == TabAction.Field)))
            {
                return BuiltinCellTypeBase.ReservedKeyCommands.LeaveToEditor;
            }
            MaskCellType.MaskInlineEditor _effective = (inputElement as MaskCellType.MaskInlineEditor);
            if ((_effective != null))
            {
                if ((_effective.ShowRecommendedValue == true) 
                            && (e.Key == System.Windows.Input.Key.Enter) 
                            && System.Windows.Input.Keyboard.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Control))
                {
                    return BuiltinCellTypeBase.ReservedKeyCommands.LeaveToEditor;
                }
                if ((_effective.IsDropDownOpen == true))
                {
                    return BuiltinCellTypeBase.ReservedKeyCommands.LeaveToEditor;
                }
            }
            return base.ProcessReversedKey(e, inputElement);
        }
        
        /// <summary>
        /// Parses through the format element and ignores whether the text was valid, so invalid
        /// text yields null.
        /// </summary>
        public override object Parse(string s)
        {
            bool ok;
            return TextToValue(s, out ok);
        }
        
        /// <summary>
        /// Display-only mask control used for painting and measuring. It has no border and no input
        /// container, and its fields presenter shows a plain TextBlock instead of editable fields.
        /// Hover highlight support is turned off, and the Highlight and Clear callbacks do nothing.
        /// </summary>
        internal class InternalTextChanged : GcMask, IBackgroundHoverSupport
        {
            internal System.Windows.Controls.TextBlock displayText;
            internal FieldsPresenter fieldsPresenter;
            internal System.Windows.Controls.Panel spinButtonPanel;
            private IBackgroundHoverManager hoverManager;

            internal override bool SupportsHoverHighlight
            {
                get
                {
                    return false;
                }
            }
            
            public InternalTextChanged()
            {
                this.BorderThickness = new Thickness(0);
            }
            
            /// <summary>
            /// Returning null leaves the display control without an input container, so it is never
            /// an edit surface.
            /// </summary>
            internal override InputContainer GetInputContainer()
            {
                return null;
            }
            
            /// <summary>
            /// Wires template parts. displayText must already be set, because the fields
            /// presenter's content is replaced with it. The spin panel reference is kept for
            /// MeasurePreferredSize.
            /// </summary>
            public override void OnApplyTemplate()
            {
                base.OnApplyTemplate();
                this.fieldsPresenter = this.GetTemplateChild(FieldsPresenterPartName) as FieldsPresenter;
                // The margin is part of the measured text size that MeasurePreferredSize adds up.
                this.fieldsPresenter.Margin = new Thickness(3, 1, 3, 1);
                this.fieldsPresenter.Content = this.displayText;
                this.spinButtonPanel = (this.GetTemplateChild("SpinButtonPanel") as System.Windows.Controls.Panel);
            }

            IBackgroundHoverManager IBackgroundHoverSupport.HoverManager
            {
                get
                {
                    return this.hoverManager;
                }
                set
                {
                    this.hoverManager = value;
                }
            }
            
            void IBackgroundHoverSupport.Highlight()
            {
            }
            
            void IBackgroundHoverSupport.Clear()
            {
            }
            
            /// <summary>
            /// When the pointer is over a drop-down or spin button inside this control, the hover
            /// manager highlights this element and the event is marked handled. This relies on
            /// HoverManager having been assigned.
            /// </summary>
            protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
            {
                base.OnMouseMove(e);
                // The hit test uses the pointer position relative to this control, and the parent
                // search starts from the visual that was hit.
                HitTestResult _effective = VisualTreeHelper.HitTest(this, e.GetPosition(this));
                DropDownButton _effectiveValue = (TreeHelper.FindVisualParrent<DropDownButton>(_effective.VisualHit) as DropDownButton);
                if ((_effectiveValue != null))
                {
                    if ((TreeHelper.IsBelongTo(this, _effectiveValue) == true))
                    {
                        this.hoverManager.Highlight(this);
                        e.Handled = true;
                    }
                }
                else
                {
                    SpinButton _effectiveValue2 = TreeHelper.FindVisualParrent<SpinButton>(_effective.VisualHit);
                    if (((_effectiveValue2 != null) 
                                && (TreeHelper.IsBelongTo(this, _effectiveValue2) == true)))
                    {
                        this.hoverManager.Highlight(this);
                        e.Handled = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Editing control for one edit session. It keeps the text-or-value choice and a dirty
        /// flag, forwards text changes to formula-editor listeners, and answers the formula-editor
        /// interface with fixed values, since this editor does not support formulas.
        /// </summary>
        internal class MaskInlineEditor : GcMask, ITextEditor, IEditElement, IAllowSpinElement, IFormulaEditor, IEditElementInternal
        {
            private bool useTextAsValue;
            
            private HighlightText highlightMode;

            private System.Windows.Input.MouseEventArgs mouseEventArgs;

            private System.Windows.Input.TouchEventArgs touchEventArgs;

            private ProcessNavigationKeys processNavigationKeys;

            private bool isDirty;

            internal HighlightText HighlightMode
            {
                get
                {
                    return this.highlightMode;
                }
                set
                {
                    this.highlightMode = value;
                }
            }
            
            /// <summary>
            /// Performs the license check before any other setup.
            /// </summary>
            public MaskInlineEditor(bool useTextAsValue) : 
                    base(null)
            {
                GrapeCity.Common.SpreadLicenseHelper.CheckLicense(this, this.GetType());
                this.useTextAsValue = useTextAsValue;
                // The handler is registered with handledEventsToo set to true, so the dirty state
                // is reported even when another handler has already marked TextChanged as handled.
                this.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new System.Windows.RoutedEventHandler(this.OnTextChangedRouted), true);
                // F2 is bound to ApplicationCommands.NotACommand, a command that performs no
                // action.
                this.InputBindings.Add(new System.Windows.Input.InputBinding(System.Windows.Input.ApplicationCommands.NotACommand, new KeyGesture(System.Windows.Input.Key.F2)));
                // An implicit style in the editor's resources gives every SpinButton inside it an
                // arrow cursor.
                System.Windows.Style _effective = new System.Windows.Style(typeof(GrapeCity.Wpf.SpreadSheet.CellType.Editors.SpinButton));
                _effective.Setters.Add(new System.Windows.Setter(System.Windows.FrameworkElement.CursorProperty, System.Windows.Input.Cursors.Arrow));
                this.Resources.Add(typeof(SpinButton), _effective);
            }
            
            /// <summary>
            /// Backing event for IFormulaEditor.TextChanged, raised from OnTextChanged.
            /// </summary>
            private event EventHandler EditorTextChanged;
            
           
            event EventHandler IFormulaEditor.TextChanged
            {
                add
                {
                    this.EditorTextChanged += value;
                }
                remove
                {
                    this.EditorTextChanged -= value;
                }
            }

            /// <summary>
            /// Subscriptions to KeyDown, FormulaChanged and Clicked through IFormulaEditor are
            /// accepted but never stored, so those handlers are never called.
            /// </summary>
            event EventHandler<KeyEventArgs> IFormulaEditor.OnKeyDown
            {
                add
                {
                }
                remove
                {
                }
            }
            
            /// <summary>
            /// Sealed as a no-op, so SetEditValue's call to ResetEditState leaves this editor's
            /// state as it is.
            /// </summary>
            internal sealed override void ResetEditState()
            {
            }
            
            protected override void OnKeyDown(KeyEventArgs e)
            {
                base.OnKeyDown(e);
            }

            System.Windows.Input.MouseEventArgs ITextEditor.MouseEventArgs
            {
                get
                {
                    return this.mouseEventArgs;
                }
                set
                {
                    this.mouseEventArgs = value;
                }
            }
            
            System.Windows.Input.TouchEventArgs ITextEditor.TouchEventArgs
            {
                get
                {
                    return this.touchEventArgs;
                }
                set
                {
                    this.touchEventArgs = value;
                }
            }
            
            /// <summary>
            /// Setting the keys also applies them to the control through ApplyNavigationKeys.
            /// </summary>
            ProcessNavigationKeys ITextEditor.ProcessNavigationKeys
            {
                get
                {
                    return this.processNavigationKeys;
                }
                set
                {
                    this.processNavigationKeys = value;
                    FieldsEditorBaseCellType.ApplyNavigationKeys(this, value);
                }
            }
            
            /// <summary>
            /// After layout, a stored mouse event is translated into a caret position once and then
            /// cleared. A stored touch event is translated on every arrange, because it is not
            /// cleared here.
            /// </summary>
            protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
            {
                System.Windows.Size _effective = base.ArrangeOverride(finalSize);
                if ((((ITextEditor)(this)).MouseEventArgs != null))
                {
                    TextEditorMouseHelper.TryTranslatePointToTextBox(this, this.mouseEventArgs);
                    this.mouseEventArgs = null;
                }
                else
                {
                    if ((((ITextEditor)(this)).TouchEventArgs != null))
                    {
                        TextEditorMouseHelper.TryTranslatePointToTextBox(this, ((ITextEditor)(this)).TouchEventArgs);
                    }
                }
                return _effective;
            }
            
            /// <summary>
            /// Focus given to this control is forwarded to its inner input host.
            /// </summary>
            public override void OnApplyTemplate()
            {
                base.OnApplyTemplate();
                EditHostBinder.ForwardFocusToEditHost(this, this.TemplateInputContainer);
            }
            
            bool ITextEditor.CanGetCharacterIndexFromPoint
            {
                get
                {
                    return false;
                }
            }
            
            bool ITextEditor.CanGetLineIndexFromCharacterIndex
            {
                get
                {
                    return true;
                }
            }
            
            /// <summary>
            /// The editor reports CanGetCharacterIndexFromPoint as false, and this method and
            /// GetRectFromCharacterIndex throw NotSupportedException. Callers must check the
            /// capability flags first.
            /// </summary>
            int ITextEditor.GetCharacterIndexFromPoint(System.Windows.Point point, bool snapToText)
            {
                throw new NotSupportedException();
            }
            
            int ITextEditor.LineCount
            {
                get
                {
                    return 1;
                }
            }

            int ITextEditor.GetLineIndexFromCharacterIndex(int charIndex)
            {
                return 0;
            }
            
            System.Windows.Rect ITextEditor.GetRectFromCharacterIndex(int charIndex, bool trailingEdge)
            {
                throw new NotSupportedException();
            }
            
            /// <summary>
            /// Maps the horizontal content alignment to a text alignment. Stretch and any other
            /// value map to Left.
            /// </summary>
            System.Windows.TextAlignment ITextEditor.TextAlignment
            {
                get
                {
                    switch (base.HorizontalContentAlignment)
                    {
                        case System.Windows.HorizontalAlignment.Center:
                            return System.Windows.TextAlignment.Center;
                        case System.Windows.HorizontalAlignment.Right:
                            return System.Windows.TextAlignment.Right;
                        case System.Windows.HorizontalAlignment.Left:
                        default:
                            return System.Windows.TextAlignment.Left;
                    }
                }
            }
            
            /// <summary>
            /// The requested range is selected first. In Field mode, the selection is then widened
            /// to the whole active field by adding up the text lengths of the fields before it.
            /// Example: with fields "ab", "/", "cd" and the third active, the selection becomes (3,
            /// 2).
            /// </summary>
            void ITextEditor.Select(int start, int length)
            {
                base.Select(start, length);
                if ((this.HighlightMode == HighlightText.Field))
                {
                    start = 0;
                    if ((this.ActiveField != null))
                    {
                        for (int index = 0; (index < this.FieldSet.Fields.Count); index = (index + 1))
                        {
                            MaskField _effective = this.FieldSet.Fields[index];
                            if ((object.ReferenceEquals(_effective, this.ActiveField) == true))
                            {
                                base.Select(start, _effective.Text.Length);
                            }
                            else
                            {
                                start = (start + _effective.Text.Length);
                            }
                        }
                    }
                }
            }
            
            DependencyProperty ITextEditor.CaretBrushDependenceProperty
            {
                get
                {
                    return EditBase.CaretBrushProperty;
                }
            }
            
            /// <summary>
            /// Set directly by the cell type after spins and inserted text. Changing it does not
            /// raise DirtyStateChanged.
            /// </summary>
            public bool IsDirty
            {
                get
                {
                    return this.isDirty;
                }
                set
                {
                    this.isDirty = value;
                }
            }

            public event EventHandler DirtyStateChanged;

            event EventHandler IFormulaEditor.FormulaChanged
            {
                add
                {
                }
                remove
                {
                }
            }

            event EventHandler IFormulaEditor.Clicked
            {
                add
                {
                }
                remove
                {
                }
            }

            /// <summary>
            /// Reads and writes Value by default and Text only when useTextAsValue is true,
            /// matching what IEditElement.GetValue returns.
            /// </summary>
            string IFormulaEditor.Text
            {
                get
                {
                    if ((this.useTextAsValue == false))
                    {
                        return this.Value;
                    }
                    return this.Text;
                }
                set
                {
                    if ((this.useTextAsValue == true))
                    {
                        this.Text = value;
                    }
                    else
                    {
                        this.Value = value;
                    }
                }
            }
            
            /// <summary>
            /// Raised from both OnTextChanged and the routed TextChanged handler, so one text
            /// change can raise it more than once.
            /// </summary>
            protected virtual void RaiseDirtyStateChanged(System.EventArgs e)
            {
                if ((this.DirtyStateChanged != null)) { this.DirtyStateChanged(this, e); }
            }
            
            /// <summary>
            /// The committed cell value comes from Text or Value, following the flag captured at
            /// construction.
            /// </summary>
            object IEditElement.GetValue()
            {
                if ((this.useTextAsValue == true))
                {
                    return this.Text;
                }
                return this.Value;
            }
            
            /// <summary>
            /// The force argument is ignored. Any pending input in the template's input container
            /// is completed when that container exists.
            /// </summary>
            void IEditElementInternal.ForceUpdateBinding(bool force)
            {
                if ((this.TemplateInputContainer != null)) { this.TemplateInputContainer.CompleteTextInput(); }
            }
            
            /// <summary>
            /// Spinning runs the field editing commands against this editor, so the active field
            /// decides what a step changes.
            /// </summary>
            void IAllowSpinElement.SpinUp()
            {
                FieldsEditingCommands.SpinUp.Execute(null, this);
            }
            
            void IAllowSpinElement.SpinDown()
            {
                FieldsEditingCommands.SpinDown.Execute(null, this);
            }
            
            /// <summary>
            /// Always passes true to DecideExitKey with the given state.
            /// </summary>
            internal override void ApplyCellState(EditStateInfo state)
            {
                EditBaseCellType.DecideExitKey(this, true, state);
            }
            
            /// <summary>
            /// Besides the base handling, the dirty state is reported and TextChanged subscribers
            /// of IFormulaEditor are told.
            /// </summary>
            protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
            {
                base.OnTextChanged(e);
                this.RaiseDirtyStateChanged(System.EventArgs.Empty);
                if ((this.EditorTextChanged != null)) { this.EditorTextChanged(this, System.EventArgs.Empty); }
            }
            
            private void OnTextChangedRouted(object sender, System.Windows.RoutedEventArgs e)
            {
                this.RaiseDirtyStateChanged(System.EventArgs.Empty);
            }
            
            /// <summary>
            /// SelectEntireText and ApplyStyleForRange are accepted and ignored by this editor.
            /// </summary>
            public void SelectEntireText()
            {
            }
            
            public void ApplyStyleForRange(int start, int length, System.Windows.Media.Brush foreground)
            {
            }
            
            System.Windows.TextWrapping ITextEditor.TextWrappingForMeasure
            {
                get
                {
                    return System.Windows.TextWrapping.NoWrap;
                }
            }
            
            /// <summary>
            /// The formula-related properties report fixed values: no formula support, no caret
            /// position (-1), and a true StartWithEqualSign.
            /// </summary>
            public bool IsSupportedFormula
            {
                get
                {
                    return false;
                }
            }
            
            public int CurrentPosition
            {
                get
                {
                    return -1;
                }
            }
            
            public bool FormulaAsRelative
            {
                get
                {
                    return false;
                }
            }
            
            public bool IsAppendingMode
            {
                get
                {
                    return false;
                }
                set
                {
                }
            }
            
            public bool IncludeReferenceSource
            {
                get
                {
                    return false;
                }
            }
            
            public bool FocusOnWorkingSheet
            {
                get
                {
                    return false;
                }
            }
            
            public bool CanChangeReferenceSource
            {
                get
                {
                    return false;
                }
            }
            
            public bool IncludeStructureObjectReference
            {
                get
                {
                    return false;
                }
            }
            
            public bool StartWithEqualSign
            {
                get
                {
                    return true;
                }
            }
            
            /// <summary>
            /// True when any field in the editor's set has an open drop-down. A null set or null
            /// field collection gives false.
            /// </summary>
            internal bool IsDropDownOpen
            {
                get
                {
                    MaskFieldCollection _effective = ((this.FieldSet == null) 
                                ? null : this.FieldSet.Fields);
                    if ((_effective != null))
                    {
                        for (int index = 0, count = _effective.Count; (index < count); index = (index + 1))
                        {
                            IDropDown _effectiveValue = (_effective[index] as IDropDown);
                            if (((_effectiveValue != null) 
                                        && _effectiveValue.IsDropDownOpen))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            
            /// <summary>
            /// Marking the event handled while a drop-down is open stops the pointer from hovering
            /// rows behind the list.
            /// </summary>
            protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
            {
                base.OnMouseMove(e);
                // prevent background row from hovering 
                if ((this.IsDropDownOpen == true))
                {
                    e.Handled = true;
                }
            }
            
            System.Windows.FlowDirection ITextEditor.FlowDirection
            {
                get
                {
                    return this.FlowDirection;
                }
            }
            
            System.Windows.Media.Brush IFormulaEditor.Foreground
            {
                get
                {
                    return this.Foreground;
                }
            }
        }
    }
}
