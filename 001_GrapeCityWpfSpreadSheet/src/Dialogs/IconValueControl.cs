/*
 * Edits one row of an icon-set rule: the row's icon, an operator (>= or >), and a lower-bound
 * value with its type. It also shows a read-only sentence describing the range up to the upper
 * bound. The constructor seeds a default percent threshold from the icon's position among
 * _iconCounts icons. The owner later pushes the upper bound in through SetMaxValue, which
 * refreshes the sentence. Edits are reported through PropertyChanged under names such as MinValue,
 * IconChanged and MaxValue. Item and IsValid read the current control state back when the rule is
 * built, and icon position 0 has no threshold editor, so it yields a Min-typed item.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.UI;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    internal partial class IconValueControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Number of icons in the set. It is the divisor in the default percent thresholds and
        /// decides which position counts as the top row.
        /// </summary>
        private int _iconCounts = 3;
        /// <summary>
        /// Position of this row's icon, taken from the initial item's IconId. Position 0 has no
        /// lower-bound editor, and _iconCounts - 1 gets the plain "when value is" description.
        /// </summary>
        internal int _iconIndex;
        private string _maxValue;
        private bool _isGreaterThanOrEqualToMin = true;
        /// <summary>
        /// Whether the upper bound is inclusive; it chooses " &lt;= " or " &lt; " in the
        /// description.
        /// </summary>
        private bool _isLessThanOrEqualToMax;
        private BelnoRex _spread;
        private bool _isFormulaCondition;
        /// <summary>
        /// When set, the description shows the formula label in place of the upper-bound value.
        /// </summary>
        private bool _isPreviousConditionFormula;
        private CfValueType _maxValueType = CfValueType.Percent;
        private CfValueType _valueType = CfValueType.Percent;
        private CfIcon _selectedIcon;

        Spreadsheet.Reference[] _references;

        internal IconValueControl(BelnoRex spreadSheet , IconSetConditionalFormattingItem initIconItem, int iconCounts,GrapeCity.Spreadsheet.Reference[] references, bool showLabel = false)
        {
            InitializeComponent();
            this.iconTb.Content = ResourceManagers.ConditionalFormatting.GetString("NewIconSetRule_Icon");
            this.valueTb.Content = ResourceManagers.ConditionalFormatting.GetString("NewIconSetRule_Value");
            this.typeTb.Content = ResourceManagers.ConditionalFormatting.GetString("ImportData_TableType");
            _spread = spreadSheet;
            _iconCounts = iconCounts;
            _iconIndex = initIconItem.Icon.IconId;
            _references = references;
            this.comboMinCfIcon.DataContext = this;
            this.comboMinCfIcon.AttachOwner(spreadSheet);
            // Rows past position 0 get the operator combo, the value box and the value-type combo.
            // Position 0 hides them and never fills the value-type combo, which Item and
            // MinValueType check for.
            if (initIconItem.Icon.IconId > 0)
            {
                InitMinOperatorCombo();
                // Losing focus announces MinValue again, so listeners pick up text the user typed.
                this.textBoxValue.LostFocus += TextBoxValue_LostFocus;
                InitComboScaleTypes();
            }
            else
            {
                this.comboMinOperator.Visibility = Visibility.Hidden;
                this.textBoxValue.Visibility = Visibility.Hidden;
                this.comboIconValueTypes.Visibility = Visibility.Hidden;
            }

            if (showLabel)
            {
                this.iconTb.Visibility = Visibility.Visible;
                this.valueTb.Visibility = Visibility.Visible;
                this.typeTb.Visibility = Visibility.Visible;
            }
            else
            {
                this.iconTb.Visibility = Visibility.Collapsed;
                this.valueTb.Visibility = Visibility.Collapsed;
                this.typeTb.Visibility = Visibility.Collapsed;

            }

            // Runs before the SelectedItemChanged subscription below, so seeding the icon combo
            // does not raise IconChanged.
            InitValues(initIconItem);
            _selectedIcon = GrapeCity.Spreadsheet.CfIcon.NoIcon;

            this.comboMinCfIcon.SelectedItemChanged += ComboMinCfIcon_SelectedColorChanged;
        }

        private void InitValues(IconSetConditionalFormattingItem initIconItem)
        {
            int iconIndex = initIconItem.Icon.IconId;
            // Default lower bound from the row's position. With 3 icons and index 1, 100 - 200 /
            // 3.0 = 33.33, which rounds to 33; index 0 gives 0 and index 2 gives 67. Math.Round
            // sends halves to even, so 8 icons at index 1 give 12.5 → 12.
            int minvalue = (int)Math.Round(100 - 100 * (_iconCounts - iconIndex) / (double)_iconCounts);
            this.textBoxValue.Text = minvalue.ToString(CultureInfo.InvariantCulture);

            _isGreaterThanOrEqualToMin = true;

            // The upper bound is the next index's lower bound. With 3 icons and index 1, round(100
            // - 100 / 3.0) = 67, and the top index gives 100.
            int maxvalue = (int)Math.Round(100 - 100 * (_iconCounts - (iconIndex + 1)) / (double)_iconCounts);
            _isLessThanOrEqualToMax = false;
            // _valueType already starts as Percent, so on first load this assignment changes
            // nothing and raises no notification.
            IconValueType = CfValueType.Percent;

            // Selects the icon from the item's icon set at this row's position.
            this.comboMinCfIcon.SelectedItem = new GrapeCity.Spreadsheet.CfIcon(initIconItem.IconSetType, iconIndex );
            _maxValue = maxvalue.ToString(CultureInfo.InvariantCulture);
            UpdateIconText();
        }

        private string GetMaxValueDescription(string value, CfValueType valueType)
        {
            // A value with a leading "=" or the Formula type is described with the formula label,
            // without parsing it.
            if (value.StartsWith("=") || valueType == CfValueType.Formula)
            {
                return ResourceManagers.ConditionalFormatting.GetString("CellValueRule_Formula");
            }
            // Otherwise the text is parsed against the active sheet at row 0, column 0. Only a
            // numeric result is shown as written, so "67" appears as 67, and anything else falls
            // back to the formula label.
            var cfValue = ConditionalFormatting.GetCfValue(_spread.ActiveSheet, 0, 0, value, GrapeCity.Spreadsheet.UI.ParseInputMode.Auto, valueType);
            if (cfValue.Value != null && cfValue.Value.ValueType == GrapeCity.CalcEngine.PrimitiveValueType.Number)
            {
                return _maxValue;
            }
            return ResourceManagers.ConditionalFormatting.GetString("CellValueRule_Formula");
        }

        private void UpdateIconText()
        {
            string description = "";
            // Three cases: the top row gets the plain "when value is" text, row 0 uses expression
            // 1, and middle rows use expression 2. Rows 0 and middle both compare against the
            // upper bound.
            if (_iconIndex == _iconCounts - 1)
            {
                description = ResourceManagers.ConditionalFormatting.GetString("IncoValue_WhenValueIs");
            }
            else if (_iconIndex == 0)
            {
                string comparison1 = _isLessThanOrEqualToMax ? " <= " : " < ";
                string maxValueString = GetMaxValueDescription(_maxValue, _maxValueType);
                // IsPreviousFormulaConditon replaces the upper-bound text with the formula label,
                // whatever GetMaxValueDescription returned.
                description = string.Format(ResourceManagers.ConditionalFormatting.GetString("IconValue_Expression1"), comparison1, IsPreviousFormulaConditon?ResourceManagers.ConditionalFormatting.GetString("NewDataBarRule_Formula"):maxValueString);
            }
            else
            {
                string maxValueString = GetMaxValueDescription(_maxValue, _maxValueType);
                string comparison2 = _isLessThanOrEqualToMax ? " <= " : " < ";
                description = string.Format(ResourceManagers.ConditionalFormatting.GetString("IconValue_Expression2"), comparison2, IsPreviousFormulaConditon ? ResourceManagers.ConditionalFormatting.GetString("NewDataBarRule_Formula") : maxValueString);
            }
            this.textblockIconDescription.Text = description;
        }

        #region Operator Combo

        private void InitMinOperatorCombo()
        {
            this.comboMinOperator.Items.Add(">=");
            this.comboMinOperator.Items.Add(">");
            // >= is selected before the handler is attached, so this default never reaches
            // IsGreaterThanOrEqualToMin, which already starts true.
            this.comboMinOperator.SelectedIndex = 0;
            this.comboMinOperator.SelectionChanged += ComboMinOperator_SelectionChanged;
        }

        private void ComboMinOperator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 means >= and index 1 means >. The property setter writes the index back, and
            // its equality check ends that round trip.
            IsGreaterThanOrEqualToMin = comboMinOperator.SelectedIndex == 0;
        }

        #endregion

        private void TextBoxValue_LostFocus(object sender, System.EventArgs e)
        {
            this.RaisePropertyChanged("MinValue");
        }

        private void TextBoxValue_DialogClosed(object sender, System.EventArgs e)
        {
            this.RaisePropertyChanged("MinValue");
        }

        #region Icon Style Combo

        private void InitComboScaleTypes()
        {
            comboIconValueTypes.Items.Add(new CfValueTypeItem(ResourceManagers.ConditionalFormatting.GetString("CellValueRule_Number"), CfValueType.Number));
            comboIconValueTypes.Items.Add(new CfValueTypeItem(ResourceManagers.ConditionalFormatting.GetString("CellValueRule_Percent"), CfValueType.Percent));
            comboIconValueTypes.Items.Add(new CfValueTypeItem(ResourceManagers.ConditionalFormatting.GetString("CellValueRule_Formula"), CfValueType.Formula));
            comboIconValueTypes.Items.Add(new CfValueTypeItem(ResourceManagers.ConditionalFormatting.GetString("CellValueRule_Percentile"), CfValueType.Percentile));

            comboIconValueTypes.DisplayMemberPath = "Text";
            comboIconValueTypes.SelectedValuePath = "CfValueType";
            // Percent is selected before the handler is attached, which matches the Percent
            // default of _valueType without running the value reset in
            // ComboScaleValueTypes_SelectionChanged.
            comboIconValueTypes.SelectedIndex = 1;
            comboIconValueTypes.SelectionChanged += ComboScaleValueTypes_SelectionChanged;
        }

        private bool ingoreChanged;

        private void ComboMinCfIcon_SelectedColorChanged(object sender, RoutedEventArgs e)
        {
            // While ChangeComboMinCfIcon holds the flag, icon changes neither raise IconChanged
            // nor update _selectedIcon.
            if (!ingoreChanged)
            {
                RaisePropertyChanged("IconChanged");
                _selectedIcon = (GrapeCity.Spreadsheet.CfIcon)comboMinCfIcon.SelectedItem;
            }
       
        }
        internal GrapeCity.Spreadsheet.CfIcon SelectedIcon
        {
            get
            {
                // Reads the combo directly, so it reflects every change, including ones made
                // through ChangeComboMinCfIcon.
                return (GrapeCity.Spreadsheet.CfIcon)this.comboMinCfIcon.SelectedItem;
            }
            set
            {
                this.comboMinCfIcon.SelectedItem = value;
            }
        }

        internal void ChangeComboMinCfIcon(GrapeCity.Spreadsheet.CfIcon icon)
        {
            // The flag is on only for the duration of this assignment, so
            // ComboMinCfIcon_SelectedColorChanged skips any notification raised during it.
            ingoreChanged = true;
            comboMinCfIcon.SelectedItem = icon;
            ingoreChanged = false;
        }

        private void ComboScaleValueTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var valueTye = (comboIconValueTypes.SelectedItem as CfValueTypeItem).CfValueType;
            IconValueType = valueTye;
            // Switching the type replaces the typed value with that type's default. Number gives
            // "0", Percent and Percentile give the same position-based figure as InitValues (33
            // for index 1 of 3), and Formula clears the box and marks the row as a formula
            // condition.
            switch (valueTye)
            {
                case CfValueType.Number:
                    _isFormulaCondition = false;
                    MinValue = "0";
                    break;
                case CfValueType.Percent:
                case CfValueType.Percentile:
                    _isFormulaCondition = false;
                    int colorMinValue = (int)Math.Round(100 - 100 * (_iconCounts - _iconIndex) / (double)_iconCounts);
                    MinValue = colorMinValue.ToString(CultureInfo.InvariantCulture);
                    break;
                case CfValueType.Formula:
                    _isFormulaCondition = true;
                    MinValue = ""; 
                    break;
                default:
                    _isFormulaCondition = false;
                    break;
            }
            RaisePropertyChanged("MinValue");
        }

        #endregion

        /// <summary>
        /// Stores the upper bound, its type and whether it is inclusive, in that order, because
        /// UpdateIconText reads all three before MaxValue is announced.
        /// </summary>
        internal void SetMaxValue(string maxValue, Spreadsheet.CfValueType maxValueType, bool isLessThanOrEqualToMax)
        {
            _maxValue = maxValue;
            _maxValueType = maxValueType;
            _isLessThanOrEqualToMax = isLessThanOrEqualToMax;
            UpdateIconText();
            this.RaisePropertyChanged("MaxValue");
        }

        public string MaxValue
        {
            get { return _maxValue; }
            // Unlike SetMaxValue, this setter stores the value without refreshing the description
            // or raising a notification.
            set
            {
                _maxValue = value;
            }
        }

        public bool IsLessThanOrEqualToMax
        {
            get { return _isLessThanOrEqualToMax; }
            set
            {
                // Refreshes the description and notifies only on an actual change.
                if (IsLessThanOrEqualToMax != value)
                {
                    _isLessThanOrEqualToMax = value;
                    UpdateIconText();
                    RaisePropertyChanged("IsLessThanOrEqualToMax");
                }
            }
        }

        /// <summary>
        /// Checks the lower bound against the active sheet relative to baseRow and baseColumn. When
        /// showMessageValid is false it only returns the result, with no message box or focus
        /// change.
        /// </summary>
        internal bool IsValid(int baseRow, int baseColumn, bool showMessageValid)
        {
            Worksheet activeSheet = _spread.ActiveSheet;
            var minValueType = (comboIconValueTypes.SelectedItem as CfValueTypeItem).CfValueType;
            try
            {
                // Empty text fails. The message key depends on whether the chosen type is Formula.
                if (string.IsNullOrEmpty(textBoxValue.Text))
                {
                    if (showMessageValid)
                    {
                        System.Windows.MessageBox.Show(ResourceManagers.ConditionalFormatting.GetString(
                            minValueType == CfValueType.Formula ? "IconValueControl.Empty.Formula" : "IconValueControl.Empty.Value"),
                            BaseRuleFormatControl.DESIGNER_CAPTION, MessageBoxButton.OK, MessageBoxImage.Error);
                        textBoxValue.Focus();
                    }
                    return false;
                }
             
                // Any exception thrown by this check is caught below; its message is shown if
                // requested, and the result becomes false.
                SpreadsheetHelper.CheckValidFormula(activeSheet, textBoxValue.Text, baseRow, baseColumn, minValueType, Spreadsheet.FormatConditionType.IconSet, true);
            }
            catch (Exception ex)
            {
                if (showMessageValid)
                {
                    System.Windows.MessageBox.Show(ex.Message.ToString(), BaseRuleFormatControl.DESIGNER_CAPTION, MessageBoxButton.OK, MessageBoxImage.Error);
                    textBoxValue.Focus();
                }
                return false;
            }

            return true;
        }

        internal IconItem Item
        {
            get
            {
                // Without a value-type item (row 0) the row yields an empty Min-typed bound. The
                // last argument is true when the operator is ">", meaning the lower bound is
                // exclusive.
                if (!(comboIconValueTypes.SelectedItem is CfValueTypeItem))
                {
                    return new IconItem((GrapeCity.Spreadsheet.CfIcon)comboMinCfIcon.SelectedItem, "", CfValueType.Min, !IsGreaterThanOrEqualToMin);
                }
                // SelectedValue holds the item's CfValueType because SelectedValuePath is set to
                // that property.
                return new IconItem((GrapeCity.Spreadsheet.CfIcon)comboMinCfIcon.SelectedItem, textBoxValue.Text, (CfValueType)(((System.Windows.Controls.ComboBox)(comboIconValueTypes)).SelectedValue), !IsGreaterThanOrEqualToMin);
            }
        }

        public CfValueType MinValueType
        {
            get
            {
                // Same fallback as Item: row 0, whose value-type combo is empty, reports Min.
                if (!(comboIconValueTypes.SelectedItem is CfValueTypeItem))
                {
                    return CfValueType.Min;
                }
                return ((CfValueTypeItem)comboIconValueTypes.SelectedItem).CfValueType;
            }
        }

        public string MinValue
        {
            get
            {
                return textBoxValue.Text;
            }
            set
            {
                // A null value leaves the text unchanged, but MinValue is still announced.
                if (value != null)
                {
                    textBoxValue.Text = value;
                }
                RaisePropertyChanged("MinValue");
            }
        }

        public bool IsGreaterThanOrEqualToMin
        {
            get { return _isGreaterThanOrEqualToMin; }
            set
            {
                if (IsGreaterThanOrEqualToMin != value)
                {
                    _isGreaterThanOrEqualToMin = value;
                    // Updating the combo fires ComboMinOperator_SelectionChanged, which assigns
                    // the same value here again and stops at the check above.
                    comboMinOperator.SelectedIndex = value ? 0 : 1;
                    RaisePropertyChanged("IsGreaterThanOrEqualToMin");
                }
            }
        }

        public CfValueType IconValueType
        {
            get { return _valueType; }
            set
            {
                if (IconValueType != value)
                {
                    _valueType = value;
                    // Changing the index fires ComboScaleValueTypes_SelectionChanged, which resets
                    // MinValue to the new type's default; the check above stops its write-back
                    // from looping. The notification is raised under the name ScaleValueType.
                    comboIconValueTypes.SelectedIndex = GetIconValueSelectedIndex(value);
                    RaisePropertyChanged("ScaleValueType");
                }
            }
        }

        /// <summary>
        /// only get control's setting
        /// </summary>
        internal bool IsFormulaCondition
        {
            // Set only by ComboScaleValueTypes_SelectionChanged, so it stays false until the user
            // picks a value type.
            get { return _isFormulaCondition; }
        }

        internal bool IsPreviousFormulaConditon
        {
            get { return _isPreviousConditionFormula; }
            set { _isPreviousConditionFormula=value; }
        }


        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string property)
        {
            // Does nothing when there are no subscribers.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }

        #endregion

        #region Types Convert

        private int GetIconValueSelectedIndex(CfValueType type)
        {
            // The positions match the order in which InitComboScaleTypes adds items. Any other
            // type, such as Min, falls back to index 0 (Number).
            switch (type)
            {
                case CfValueType.Number:
                    return 0;
                case CfValueType.Percent:
                    return 1;
                case CfValueType.Formula:
                    return 2;
                case CfValueType.Percentile:
                    return 3;
                default:
                    return 0;
            }
        }

        #endregion
    }
}
