/*
 * One control serves several rule kinds, chosen once in the constructor by the type, operator,
 * top/bottom, percent and above/below arguments. It builds only the inputs that kind needs and
 * leaves the other input fields null. ValidateValue, Load and ExecuteInternal all depend on which
 * fields exist or on _type, so a constructor branch and these methods must stay in agreement.
 * ExecuteInternal turns the inputs and the chosen preset style into a top/bottom, average or
 * cell-value rule.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.UI;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The "highlight cells" and "top/bottom" rule dialogs: cells greater than, less than,
    /// between or equal to values, cells containing a text, the top or bottom N (or N%) values,
    /// and the values above or below the average; each with a style from the preset list.
    /// </summary>
    internal class HighlightRuleFormatControl : BaseRuleFormatControl
    {
        private readonly FormatConditionType _type;
        private readonly FormatConditionOperator _operator;
        private readonly bool _isPercent;
        private readonly TopBottom _topBottom;
        private readonly bool _isAbove;
        /// <summary>
        /// Null unless the type is CellValue or SpecificText.
        /// </summary>
        private readonly FormulaSelection _value1;
        /// <summary>
        /// Set only for CellValue with the Between operator.
        /// </summary>
        private readonly FormulaSelection _value2;
        /// <summary>
        /// Set only for TopBottom rules.
        /// </summary>
        private readonly Spinner _rank;
        private readonly BuiltInRuleStylesComboBox _styles;

        internal HighlightRuleFormatControl(BelnoRex spread, Reference[] ranges, FormatConditionType type, FormatConditionOperator formatOperator,
            bool isPercent, TopBottom topBottom, bool isAbove)
            : base(spread, ranges)
        {
            _type = type;
            _operator = formatOperator;
            _isPercent = isPercent;
            _topBottom = topBottom;
            _isAbove = isAbove;
            var rm = ResourceManagers.ConditionalFormatting;

            var inputs = new StackPanel { Orientation = Orientation.Horizontal };
            switch (type)
            {
                case FormatConditionType.CellValue:
                case FormatConditionType.SpecificText:
                    _value1 = new FormulaSelection { MinWidth = 140 };
                    inputs.Children.Add(_value1);
                    // Only Between takes two values; every other comparison, and the text rule,
                    // uses one box.
                    if (type == FormatConditionType.CellValue && formatOperator == FormatConditionOperator.Between)
                    {
                        _value2 = new FormulaSelection { MinWidth = 140 };
                        inputs.Children.Add(new TextBlock { Text = rm.GetString("HighlightRule_And"), Margin = new Thickness(6, 0, 6, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center });
                        inputs.Children.Add(_value2);
                    }
                    break;
                case FormatConditionType.TopBottom:
                    // A percent rank runs from 1 to 100 and a count from 1 to 1000; both start at
                    // 10.
                    _rank = new Spinner { Minimum = 1, Maximum = isPercent ? 100 : 1000, Value = 10, Width = 70 };
                    inputs.Children.Add(_rank);
                    if (isPercent)
                    {
                        inputs.Children.Add(new TextBlock { Text = "%", Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center });
                    }
                    break;
                // Above and below average need no input, only the style list.
                case FormatConditionType.Averages:
                    break;
                default:
                    // Any other type is refused before the control is built.
                    throw new NotSupportedException(type.ToString());
            }
            _styles = new BuiltInRuleStylesComboBox { MinWidth = 200, Margin = new Thickness(6, 0, 0, 0) };
            inputs.Children.Add(new TextBlock { Text = rm.GetString("CellValueRuleFormatControl_With"), Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center });
            inputs.Children.Add(_styles);

            var root = new StackPanel { Margin = new Thickness(4) };
            root.Children.Add(new TextBlock { Text = rm.GetString(DescriptionKey(type, formatOperator, topBottom, isAbove)), Margin = new Thickness(0, 0, 0, 6) });
            root.Children.Add(inputs);
            Content = root;
            InitComboBoxStyle(_styles);
        }

        /// <summary>
        /// The resource key of the sentence above the inputs.
        /// </summary>
        internal static string DescriptionKey(FormatConditionType type, FormatConditionOperator formatOperator, TopBottom topBottom, bool isAbove)
        {
            switch (type)
            {
                case FormatConditionType.CellValue:
                    // The operator's enum name becomes part of the key: Between gives
                    // "HighlightRule_Between".
                    return "HighlightRule_" + formatOperator;
                case FormatConditionType.SpecificText:
                    return "HighlightRule_TextContains";
                case FormatConditionType.TopBottom:
                    return topBottom == TopBottom.Top ? "HighlightRule_Top" : "HighlightRule_Bottom";
                default:
                    // Every other type ends up here, so this branch serves the Averages rules.
                    return isAbove ? "HighlightRule_AboveAverage" : "HighlightRule_BelowAverage";
            }
        }

        /// <summary>
        /// A comparison needs its values, each a valid value or formula for the first cell of the
        /// ranges; the text of a text rule must not be empty.
        /// </summary>
        public override bool ValidateValue()
        {
            // Visits both value boxes in order and skips those this rule kind lacks. Top/bottom
            // and average rules have no boxes, so they always pass.
            foreach (FormulaSelection box in new[] { _value1, _value2 })
            {
                if (box == null)
                {
                    continue;
                }
                string message = null;
                if (string.IsNullOrEmpty(box.Text))
                {
                    message = ResourceManagers.ConditionalFormatting.GetString("IconValueControl.Empty.Value");
                }
                else if (_type == FormatConditionType.CellValue)
                {
                    try
                    {
                        // Without ranges, the check falls back to a reference built from zeros.
                        Reference first = Ranges != null && Ranges.Length > 0 ? Ranges[0] : new Reference(0, 0, 0, 0);
                        SpreadsheetHelper.CheckValidFormula(Spread.ActiveSheet, box.Text, first.Row, first.Column, CfValueType.CellValue, _type, true);
                    }
                    catch (Exception ex)
                    {
                        message = ex.Message;
                    }
                }
                if (message != null)
                {
                    // The first failing box gets the message and the focus, and the later boxes
                    // are not checked.
                    MessageBox.Show(message, DESIGNER_CAPTION, MessageBoxButton.OK, MessageBoxImage.Error);
                    box.Focus();
                    return false;
                }
            }
            return true;
        }

        internal override void Load(IFormatCondition condition)
        {
            base.Load(condition);
            if (_value1 != null)
            {
                _value1.Text = condition.Formula1;
            }
            if (_value2 != null)
            {
                _value2.Text = condition.Formula2;
            }
            if (_rank != null)
            {
                // Only a top/bottom control has a spinner, so the condition must be an ITop10 here
                // for the cast to succeed.
                _rank.Value = ((ITop10)condition).Rank;
            }
        }

        internal override void ExecuteInternal(out ICfRuleData rule)
        {
            switch (_type)
            {
                case FormatConditionType.TopBottom:
                    // An empty spinner falls back to 10, its starting value, and the rank is cut
                    // to an integer.
                    rule = new TopBottomRuleData(_topBottom, (int)(_rank.Value ?? 10), _isPercent);
                    break;
                case FormatConditionType.Averages:
                    rule = new AverageRuleData(_isAbove);
                    break;
                default:
                    // Reached for CellValue and SpecificText, which both always have _value1.
                    // Formula2 stays null unless the operator is Between.
                    rule = new CellValueRuleData(_type)
                    {
                        Operator = _operator,
                        Formula1 = _value1.Text,
                        Formula2 = _value2 != null ? _value2.Text : null,
                    };
                    break;
            }
            // Every kind gets its format from GetStyleFormat after the rule is built.
            rule.Format = GetStyleFormat();
        }
    }
}
