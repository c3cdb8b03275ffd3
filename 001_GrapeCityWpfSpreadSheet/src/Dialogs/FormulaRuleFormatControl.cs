/*
 * Builds the formula rule editor as one row: a formula box, a "with" label and the preset style
 * list. ValidateValue has to pass before ExecuteInternal turns the formula text and the chosen
 * style into a FormulaRuleData. Load fills the box from an existing condition after the base class
 * has loaded its own part.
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
    /// The formula rule editor: the cells for which the formula (written for the first cell of
    /// the ranges) is true get a style from the preset list.
    /// </summary>
    internal class FormulaRuleFormatControl : BaseRuleFormatControl
    {
        private readonly FormulaSelection _formula = new FormulaSelection { MinWidth = 300 };
        private readonly BuiltInRuleStylesComboBox _styles = new BuiltInRuleStylesComboBox { MinWidth = 200, Margin = new Thickness(6, 0, 0, 0) };

        internal FormulaRuleFormatControl(BelnoRex spread, Reference[] ranges)
            : base(spread, ranges)
        {
            var rm = ResourceManagers.ConditionalFormatting;
            var inputs = new StackPanel { Orientation = Orientation.Horizontal };
            inputs.Children.Add(_formula);
            inputs.Children.Add(new TextBlock { Text = rm.GetString("CellValueRuleFormatControl_With"), Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center });
            inputs.Children.Add(_styles);
            var root = new StackPanel { Margin = new Thickness(4) };
            root.Children.Add(new TextBlock { Text = rm.GetString("FormulaRule_Description"), Margin = new Thickness(0, 0, 0, 6) });
            root.Children.Add(inputs);
            Content = root;
            InitComboBoxStyle(_styles);
        }

        /// <summary>
        /// The formula must be given and be valid for the first cell of the ranges.
        /// </summary>
        public override bool ValidateValue()
        {
            // The message stays null while the formula is acceptable; any text set here blocks the
            // rule.
            string message = null;
            if (string.IsNullOrEmpty(_formula.Text))
            {
                message = ResourceManagers.ConditionalFormatting.GetString("IconValueControl.Empty.Formula");
            }
            else
            {
                try
                {
                    // With no ranges, the check uses a reference built from zeros, so a relative
                    // formula is still checked against some cell.
                    Reference first = Ranges != null && Ranges.Length > 0 ? Ranges[0] : new Reference(0, 0, 0, 0);
                    // An invalid formula throws, and the exception's message is shown unchanged.
                    SpreadsheetHelper.CheckValidFormula(Spread.ActiveSheet, _formula.Text, first.Row, first.Column, CfValueType.Formula, FormatConditionType.Expression, false);
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                }
            }
            if (message != null)
            {
                // Shows the error, puts the cursor back into the formula box and returns false.
                MessageBox.Show(message, DESIGNER_CAPTION, MessageBoxButton.OK, MessageBoxImage.Error);
                _formula.Focus();
                return false;
            }
            return true;
        }

        internal override void Load(IFormatCondition condition)
        {
            base.Load(condition);
            _formula.Text = condition.Formula1;
        }

        internal override void ExecuteInternal(out ICfRuleData rule)
        {
            // The formula text is stored unchanged; ValidateValue is the only place it was
            // checked.
            rule = new FormulaRuleData(_formula.Text);
            rule.Format = GetStyleFormat();
        }
    }
}
