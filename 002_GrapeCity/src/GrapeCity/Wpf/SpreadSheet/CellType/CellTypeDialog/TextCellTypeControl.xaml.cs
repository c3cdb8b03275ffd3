/*
 * A WPF panel that edits one TextCellType in place. The constructor that takes a cell type
 * localizes every caption, fills the enum combo boxes, stores the cell type, and then copies its
 * settings into the controls. ValidateValue copies the controls back onto that same object, and
 * Value returns it. Loading must follow InitComboboxItemSource and the assignment of cellType,
 * because combo selections need their items and the load methods read cellType. The parameterless
 * constructor only builds the XAML and sets no cell type.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// TextCellTypeControl.xaml の相互作用ロジック
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    internal partial class TextCellTypeControl : UserControl, ICellTypeValidateSupportControl
    {
        /// <summary>
        /// The cell type being edited, shared by the load methods and ValidateValue; settings are
        /// written straight onto it, and Value hands back this same reference.
        /// </summary>
        private TextCellType cellType;

        /// <summary>
        /// 初始化TextCellTypeControl类的新实例
        /// </summary>
        public TextCellTypeControl()
        {
            // Only the XAML is loaded here, so cellType stays unset and no captions or items are
            // filled.
            this.InitializeComponent();
        }

        /// <summary>
        /// 初始化TextCellTypeControl类的新实例，并且指定TextCellType值
        /// </summary>
        /// <param name="value">TextCellType值</param>
        public TextCellTypeControl(TextCellType value)
        {
            // The order matters: captions and combo items come first, and cellType must be
            // assigned before InitFormat and InitControlValue dereference it.
            InitializeComponent();
            InitText();
            InitComboboxItemSource();
            this.cellType = value;
            InitFormat();
            InitControlValue();
        }

        private void InitComboboxItemSource()
        {
            // Enum.GetValues yields boxed enum members, so SelectedItem can be set from a cell
            // property and cast straight back to the enum in ValidateValue.
            this.maxLengthUnitCombo.ItemsSource = Enum.GetValues(typeof(LengthUnit));
            this.textWrappingCombo.ItemsSource = Enum.GetValues(typeof(System.Windows.TextWrapping));
            this.editModeCombo.ItemsSource = Enum.GetValues(typeof(EditMode));
            this.acceptsCrLfCombo.ItemsSource = Enum.GetValues(typeof(CrLfMode));
        }

        private void InitText()
        {
            // Every caption comes from SR.GetString. Some keys are reused, such as the max-length
            // group and its label, and the two watermark-null labels.
            this.formatTab.Header = SR.GetString("CellTypeDialog_Format");
            this.generalTab.Header = SR.GetString("CellTypeDialog_General");
            this.maxLengthGroup.Header = SR.GetString("CellTypeDialog_TextCell_MaxLength");
            this.maxLengthLabel.Content = SR.GetString("CellTypeDialog_TextCell_MaxLength");
            this.maxLengthUnitLabel.Content = SR.GetString("CellTypeDialog_TextCell_MaxLengthUnit");
            this.recommendedValueGroup.Header = SR.GetString("CellTypeDialog_RecommendedValue");
            this.showRecommendedValueCheck.Content = SR.GetString("CellTypeDialog_ShowRecommendedValue");
            this.recommendedValueLabel.Content = SR.GetString("CellTypeDialog_RecommendedValue");
            this.otherGroup.Header = SR.GetString("CellTypeDialog_Other");
            this.exitOnLastCharCheck.Content = SR.GetString("CellTypeDialog_ExitOnLastChar");
            this.isReadOnly.Content = SR.GetString("CellTypeDialog_IsReadOnly");
            this.multilineCheck.Content = SR.GetString("CellTypeDialog_TextCell_Multiline");
            this.autoConvertCheck.Content = SR.GetString("CellTypeDialog_AutoConvert");
            this.autoWordSelectionCheck.Content = SR.GetString("CellTypeDialog_TextCell_AutoWordSelection");
            this.acceptsReturnCheck.Content = SR.GetString("CellTypeDialog_TextCell_AcceptsReturn");
            this.textWrappingLabel.Content = SR.GetString("CellTypeDialog_TextWrapping");
            this.editModeLabel.Content = SR.GetString("CellTypeDialog_EditMode");
            this.acceptsCrLfLabel.Content = SR.GetString("CellTypeDialog_TextCell_AcceptsCrLf");
            this.appearanceTab.Header = SR.GetString("CellTypeDialog_Appearance");
            this.selectionGroup.Header = SR.GetString("CellTypeDialog_Selection");
            this.selectionBrushLabel.Content = SR.GetString("CellTypeDialog_SelectionBrush");
            this.selectionOpacityLabel.Content = SR.GetString("CellTypeDialog_SelectionOpacity");
            this.displayGroup.Header = SR.GetString("CellTypeDialog_Display");
            this.textTrimmingLabel.Content = SR.GetString("CellTypeDialog_TextTrimming");
            this.noTrimmingRadio.Content = SR.GetString("CellTypeDialog_TextTrimming_None");
            this.tTrimming_CharacterEllipsis.Content = SR.GetString("CellTypeDialog_TextTrimming_CharacterEllipsis");
            this.tTrimming_WordEllipsis.Content = SR.GetString("CellTypeDialog_TextTrimming_WordEllipsis");
            this.watermarkTab.Header = SR.GetString("CellTypeDialog_Watermark");
            watermarkEditGroup.Header = SR.GetString("CellTypeDialog_Watermark_EditWatermark");
            watermarkNullLabel.Content = SR.GetString("CellTypeDialog_Watermark_Null");
            watermarkNullForegroundLabel.Content = SR.GetString("CellTypeDialog_Watermark_NullForeground");
            this.watermarkDisplayGroup.Header = SR.GetString("CellTypeDialog_Watermark_DisplayWatermark");
            watermarkDisplayNullLabel.Content = SR.GetString("CellTypeDialog_Watermark_Null");
            watermarkDisplayNullForegroundLabel.Content = SR.GetString("CellTypeDialog_Watermark_NullForeground");
            this.imeTab.Header = SR.GetString("CellTypeDialog_IME");
        }

        private void InitFormat()
        {
            // Describes the string Format property of TextCellType so formatList can edit it as a
            // property value.
            PropertyEditValue p = new PropertyEditValue(new PropertyDescriptorInfo(new OwnerTypeInfo(typeof(TextCellType), "TextCellType"), typeof(string), "Format"));
            // A null or empty format is loaded as a null property value with an empty original
            // format. Any other format is loaded as itself in both places.
            if (string.IsNullOrEmpty(this.cellType.Format))
            {
                p.Value = null;
                this.formatList.OriginalFormat = "";
            }
            else
            {
                p.Value = this.cellType.Format;
                this.formatList.OriginalFormat = string.IsNullOrEmpty(this.cellType.Format) ? "" : this.cellType.Format;
            }
            this.formatList.PropertyValue = p;
        }

        private void InitControlValue()
        {
            // This replaces the OriginalFormat set by InitFormat with the raw Format, so a null
            // Format leaves it null rather than "".
            this.formatList.OriginalFormat = this.cellType.Format;
            this.maxLength.Value = this.cellType.MaxLength;
            this.maxLengthUnitCombo.SelectedItem = this.cellType.MaxLengthUnit;
            this.showRecommendedValueCheck.IsChecked = this.cellType.ShowRecommendedValue;
            this.recommendedValueBox.Text = this.cellType.RecommendedValue;
            this.exitOnLastCharCheck.IsChecked = this.cellType.ExitOnLastChar;
            this.multilineCheck.IsChecked = this.cellType.Multiline;
            this.autoWordSelectionCheck.IsChecked = this.cellType.AutoWordSelection;
            this.isReadOnly.IsChecked = this.cellType.IsReadOnly;
            this.autoConvertCheck.IsChecked = this.cellType.AutoConvert;
            this.acceptsReturnCheck.IsChecked = this.cellType.AcceptsReturn;
            this.textWrappingCombo.SelectedItem = this.cellType.TextWrapping;
            this.acceptsCrLfCombo.SelectedItem = this.cellType.AcceptsCrLf;
            // Each combo box gets its value by matching the boxed enum against the items from
            // InitComboboxItemSource.
            this.editModeCombo.SelectedItem = this.cellType.EditMode;
            // GcNumber works in decimal, so the double opacity is converted here and converted
            // back on save; the NaN an empty box was saved as shows as an empty box again.
            this.selectionOpacity.Value = double.IsNaN(this.cellType.SelectionOpacity) ? (decimal?)null : (decimal)this.cellType.SelectionOpacity;
            // A TextTrimming value outside these three cases leaves every trimming radio
            // unchecked.
            switch (cellType.TextTrimming)
            {
                case System.Windows.TextTrimming.None:
                    this.noTrimmingRadio.IsChecked = true;
                    break;
                case System.Windows.TextTrimming.CharacterEllipsis:
                    this.tTrimming_CharacterEllipsis.IsChecked = true;
                    break;
                case System.Windows.TextTrimming.WordEllipsis:
                    this.tTrimming_WordEllipsis.IsChecked = true;
                    break;
            }
            watermarkNullBox.Text = cellType.WatermarkNull;
            watermarkDisplayNullBox.Text = cellType.WatermarkDisplayNull;
            // Exactly one of the enable/disable radios is checked, chosen by IsInputMethodEnabled.
            if (cellType.IsInputMethodEnabled)
            {
                this.imeUserControl.InputMethodEnableButton.IsChecked = true;
            }
            else
            {
                this.imeUserControl.InputMehtodDisableButton.IsChecked = true;
            }
            //设置输入法状态
            switch (cellType.ImeState)
            {
                case InputMethodState.Off:
                    this.imeUserControl.ImeStateOffButton.IsChecked = true;
                    break;
                case InputMethodState.On:
                    this.imeUserControl.ImeStateOnButton.IsChecked = true;
                    break;
                case InputMethodState.DoNotCare:
                    this.imeUserControl.ImeStateDoNotCareButton.IsChecked = true;
                    break;
            }
            // Only the first name in the input scope is shown. A null scope or an empty Names list
            // leaves the combo selection untouched.
            if (cellType.InputScope != null && cellType.InputScope.Names.Count > 0)
            {
                // The cast to InputScopeName assumes the stored name is of that type; its
                // NameValue is what the combo items hold.
                this.imeUserControl.inputScopeCombo.SelectedItem = (cellType.InputScope.Names[0] as InputScopeName).NameValue;
            }


            //设置Ime转换候补设置
            for (int i = 0; i < this.imeUserControl.conversionModeList.Items.Count; i++)
            {
                // Each item's Name must parse as an ImeConversionModeValues member, or Enum.Parse
                // throws. For example, a mode of A|B selects the items named A and B and no
                // others.
                FlagEnumItem item = this.imeUserControl.conversionModeList.Items[i] as FlagEnumItem;
                ImeConversionModeValues a = (ImeConversionModeValues)Enum.Parse(typeof(ImeConversionModeValues), item.Name);
                // HasFlag on a zero-valued member is always true, so an item whose flag is zero
                // would always be selected.
                if (cellType.ImeConversionMode.HasFlag(a))
                {
                    item.IsSelected = true;
                }
            }
            // None is the zero value, which HasFlag would match for any mode. The first item,
            // which stands for None, is therefore selected only on an exact match, and the loop
            // for the other items starts at index 1.
            if (cellType.ImeSentenceMode == ImeSentenceModeValues.None)
            {
                (imeUserControl.sentenceModeList.Items[0] as FlagEnumItem).IsSelected = true;
            }
            else
            {
                //注意,从ImeSentenceMode.Predict开始
                for (int i = 1; i < this.imeUserControl.sentenceModeList.Items.Count; i++)
                {
                    FlagEnumItem item = this.imeUserControl.sentenceModeList.Items[i] as FlagEnumItem;
                    ImeSentenceModeValues a = (ImeSentenceModeValues)Enum.Parse(typeof(ImeSentenceModeValues), item.Name);
                    if (cellType.ImeSentenceMode.HasFlag(a))
                    {
                        item.IsSelected = true;
                    }
                }
            }
        }

        #region ICellTypeValidateSupportControl コンポーネント

        /// <summary>
        /// 原始属性的值
        /// </summary>
        public object Value
        {
            get
            {
                // This returns the live object that ValidateValue has already modified, not a
                // copy.
                return this.cellType;
            }
        }

        /// <summary>
        /// 验证属性值,并且在属性值验证通过的前提下应用属性到目标
        /// </summary>
        /// <returns>验证保存成功是返回true</returns>
        public bool ValidateValue()
        {
            // Called before formatList.PropertyValue is read below.
            this.formatList.ApplySettings();
            // A null format value skips this assignment, so the cell keeps its previous Format.
            if (this.formatList.PropertyValue.Value != null)
            {
                this.cellType.Format = this.formatList.PropertyValue.Value.ToString();
            }
            // The nullable decimal is unwrapped and truncated toward zero, so 12.7 becomes 12. An
            // empty box makes .Value throw InvalidOperationException.
            this.cellType.MaxLength = (int)this.maxLength.Value.Value;
            this.cellType.MaxLengthUnit = (LengthUnit)this.maxLengthUnitCombo.SelectedItem;
            // GetValueOrDefault treats an indeterminate (null) checkbox as false, so every bool
            // property below becomes true only when its box is checked.
            this.cellType.ShowRecommendedValue = this.showRecommendedValueCheck.IsChecked.GetValueOrDefault();
            this.cellType.RecommendedValue = this.recommendedValueBox.Text;
            this.cellType.ExitOnLastChar = this.exitOnLastCharCheck.IsChecked.GetValueOrDefault();
            this.cellType.Multiline = this.multilineCheck.IsChecked.GetValueOrDefault();
            this.cellType.AutoWordSelection = this.autoWordSelectionCheck.IsChecked.GetValueOrDefault();
            this.cellType.IsReadOnly = this.isReadOnly.IsChecked.GetValueOrDefault();
            this.cellType.AutoConvert = this.autoConvertCheck.IsChecked.GetValueOrDefault();
            this.cellType.AcceptsReturn = this.acceptsReturnCheck.IsChecked.GetValueOrDefault();
            this.cellType.TextWrapping = (System.Windows.TextWrapping)this.textWrappingCombo.SelectedItem;
            this.cellType.AcceptsCrLf = (CrLfMode)this.acceptsCrLfCombo.SelectedItem;
            this.cellType.EditMode = (EditMode)this.editModeCombo.SelectedItem;
            // This is the reverse of the load conversion. An empty box is stored as NaN, and 0.5m
            // is stored as 0.5.
            this.cellType.SelectionOpacity = this.selectionOpacity.Value != null ? (double)this.selectionOpacity.Value.Value : double.NaN;
            // The radios are tested in this order. If none is checked, TextTrimming keeps its
            // earlier value.
            if (this.noTrimmingRadio.IsChecked.GetValueOrDefault())
            {
                this.cellType.TextTrimming = System.Windows.TextTrimming.None;
            }
            else if (this.tTrimming_CharacterEllipsis.IsChecked.GetValueOrDefault())
            {
                this.cellType.TextTrimming = System.Windows.TextTrimming.CharacterEllipsis;
            }
            else if (this.tTrimming_WordEllipsis.IsChecked.GetValueOrDefault())
            {
                this.cellType.TextTrimming = System.Windows.TextTrimming.WordEllipsis;
            }
            // An empty watermark box is stored as null, not "", and the display watermark below
            // follows the same rule.
            cellType.WatermarkNull = string.IsNullOrEmpty(watermarkNullBox.Text) ? null : watermarkNullBox.Text;
            cellType.WatermarkDisplayNull = string.IsNullOrEmpty(watermarkDisplayNullBox.Text) ? null : watermarkDisplayNullBox.Text;
            //设置是否启用Ime
            cellType.IsInputMethodEnabled = this.imeUserControl.InputMethodEnableButton.IsChecked.GetValueOrDefault();
            // DoNotCare is tested first, then On, then Off. With no IME-state radio checked,
            // ImeState is left unchanged.
            if (this.imeUserControl.ImeStateDoNotCareButton.IsChecked.GetValueOrDefault())
            {
                this.cellType.ImeState = InputMethodState.DoNotCare;
            }
            else if (this.imeUserControl.ImeStateOnButton.IsChecked.GetValueOrDefault())
            {
                this.cellType.ImeState = InputMethodState.On;
            }
            else if (this.imeUserControl.ImeStateOffButton.IsChecked.GetValueOrDefault())
            {
                this.cellType.ImeState = InputMethodState.Off;
            }
            InputScope scope = new InputScope();
            // With nothing selected, the cell's existing InputScope stays as it was. Otherwise it
            // is replaced by a new scope holding just the selected name.
            if (this.imeUserControl.inputScopeCombo.SelectedIndex != -1)
            {
                scope.Names.Add(new InputScopeName((InputScopeNameValue)this.imeUserControl.inputScopeCombo.SelectedItem));
                cellType.InputScope = scope;
            }
            //IME转换设定
            cellType.ImeConversionMode = 0;
            // The conversion mode is rebuilt from zero by OR-ing the parsed flag of every selected
            // item. Two selected items give their union, and none selected leaves 0.
            for (int i = 0; i < this.imeUserControl.conversionModeList.Items.Count; i++)
            {
                FlagEnumItem item = this.imeUserControl.conversionModeList.Items[i] as FlagEnumItem;
                if (item.IsSelected)
                {
                    cellType.ImeConversionMode |= (ImeConversionModeValues)Enum.Parse(typeof(ImeConversionModeValues), item.Name);
                }
            }
            //IME文章模式设定
            cellType.ImeSentenceMode = ImeSentenceModeValues.None;
            // The sentence mode is rebuilt the same way from None. Selecting only the None item
            // ORs in zero, which leaves the result at None.
            for (int i = 0; i < this.imeUserControl.sentenceModeList.Items.Count; i++)
            {
                FlagEnumItem item = this.imeUserControl.sentenceModeList.Items[i] as FlagEnumItem;
                if (item.IsSelected)
                {
                    cellType.ImeSentenceMode |= (ImeSentenceModeValues)Enum.Parse(typeof(ImeSentenceModeValues), item.Name);
                }
            }
            // No check here rejects input, so once every assignment has run the result is always
            // true.
            return true;
        }

        #endregion

    }
}
