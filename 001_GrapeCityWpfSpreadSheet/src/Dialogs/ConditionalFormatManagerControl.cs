/*
 * Lists the conditional format rules of either the current selection or the whole active sheet,
 * and lets the user add, edit or delete them. Reload rebuilds the list from the active sheet
 * whenever the scope or a rule changes. Each row keeps the IFormatCondition it was built from, so
 * Edit and Delete act on that object directly. New and Edit both go through ShowRuleDialog, which
 * passes a replaced rule to CfRuleCommand.Replace only after the rule dialog returns true. The
 * _changed flag becomes the dialog's Value in both Execute and OnClosing, so the caller learns of
 * changes however the window is closed.
 */
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Services;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The conditional formatting rules manager: the rules of the selection or of the whole
    /// active sheet, each with its kind and the cells it applies to. New Rule adds a rule to the
    /// selection and Edit Rule replaces the chosen one in its place, both in the New Formatting Rule dialog
    /// (Edit Rule opens it on the rule's type, for the rule's cells); Delete Rule removes the
    /// chosen one at once. The dialog's value is true when a rule was added, changed or deleted.
    /// </summary>
    internal class ConditionalFormatManagerControl : UserControl, IDialogControl
    {
        /// <summary>
        /// A rule as the list shows it.
        /// </summary>
        private sealed class RuleRow
        {
            /// <summary>
            /// The engine's rule behind this row; Delete_Click and Edit_Click use it as is instead
            /// of looking the rule up again.
            /// </summary>
            public IFormatCondition Condition { get; set; }

            /// <summary>
            /// Display text for the rule's kind, taken from resources by condition type.
            /// </summary>
            public string Rule { get; set; }

            /// <summary>
            /// One address per area of the rule, joined by commas after a leading equals sign, so a
            /// rule on two areas reads as =first,second.
            /// </summary>
            public string AppliesTo { get; set; }
        }

        private readonly BelnoRex _spread;
        private readonly ComboBox _scope;
        private readonly ListView _rules;
        private readonly Button _delete;
        private readonly Button _edit;
        /// <summary>
        /// Set once any rule has been added, edited or deleted and never cleared, so it reports
        /// every change made while the window was open.
        /// </summary>
        private bool _changed;

        private static ResourceManager Resources
        {
            get { return UI.ResourceManagers.ConditionalFormatting; }
        }

        internal ConditionalFormatManagerControl(BelnoRex spread)
        {
            _spread = spread;
            _scope = new ComboBox { MinWidth = 180 };
            _scope.Items.Add(Resources.GetString("Manager_CurrentSelection"));
            _scope.Items.Add(Resources.GetString("Manager_ThisWorksheet"));
            _scope.SelectedIndex = 0;
            // The index is set before this handler is attached, so construction does not reload
            // here; the explicit Reload at the end of the constructor fills the list once.
            _scope.SelectionChanged += (s, e) => Reload();

            var view = new GridView();
            view.Columns.Add(new GridViewColumn { Header = Resources.GetString("Manager_Rule"), DisplayMemberBinding = new Binding("Rule"), Width = 200 });
            view.Columns.Add(new GridViewColumn { Header = Resources.GetString("Manager_AppliesTo"), DisplayMemberBinding = new Binding("AppliesTo"), Width = 180 });
            _rules = new ListView { View = view, Height = 200 };
            // Delete, like Edit, stays disabled until a row is selected.
            _delete = new Button { Content = Resources.GetString("Manager_DeleteRule"), Padding = new Thickness(8, 2, 8, 2), IsEnabled = false, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            _delete.Click += Delete_Click;
            var newRule = new Button { Content = Resources.GetString("Manager_NewRule"), Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 6, 0) };
            newRule.Click += New_Click;
            _edit = new Button { Content = Resources.GetString("Manager_EditRule"), Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 6, 0), IsEnabled = false };
            _edit.Click += Edit_Click;
            // Edit and Delete are enabled only while a row is selected; Reload clears the items,
            // which removes the selection and so disables both again.
            _rules.SelectionChanged += (s, e) => _delete.IsEnabled = _edit.IsEnabled = _rules.SelectedItem != null;

            var top = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 6) };
            top.Children.Add(new TextBlock { Text = Resources.GetString("Manager_ShowRulesFor"), VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(0, 0, 6, 0) });
            top.Children.Add(_scope);
            var root = new StackPanel();
            root.Children.Add(top);
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(newRule);
            buttons.Children.Add(_edit);
            buttons.Children.Add(_delete);
            root.Children.Add(buttons);
            root.Children.Add(_rules);
            _rules.Margin = new Thickness(0, 6, 0, 0);
            Content = root;
            // Fills the list for the initial scope, the current selection.
            Reload();
        }

        /// <summary>
        /// Rebuilds the list from scratch: scope index 0 reads the rules of the selected ranges,
        /// any other index reads those of every cell of the sheet.
        /// </summary>
        private void Reload()
        {
            _rules.Items.Clear();
            Worksheet sheet = _spread.ActiveSheet;
            IRange range = _scope.SelectedIndex == 0 ? sheet.Range(BuiltInDialogs.SelectedRanges(_spread)) : sheet.Cells;
            // Read once per reload so every address is written in the workbook's current reference
            // style.
            var style = _spread.Workbook.WorkbookSet.CalculationEngine.ReferenceStyle;
            foreach (IFormatCondition condition in range.FormatConditions)
            {
                IAreas areas = condition.AppliesTo.Areas;
                var addresses = new string[areas.Count];
                for (int i = 0; i < addresses.Length; i++)
                {
                    addresses[i] = areas[i].Address(true, true, style, false, null);
                }
                _rules.Items.Add(new RuleRow
                {
                    Condition = condition,
                    Rule = Resources.GetString("Manager_Type_" + condition.Type) ?? condition.Type.ToString(),
                    AppliesTo = "=" + string.Join(",", addresses),
                });
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var row = _rules.SelectedItem as RuleRow;
            if (row == null)
            {
                return;
            }
            // Deletes at once, with no confirmation; the layout is invalidated to redraw the
            // cells, the workbook is marked changed, and the list is rebuilt because this row now
            // refers to a removed rule.
            row.Condition.Delete();
            _changed = true;
            _spread.InvalidateLayout();
            _spread.OnWorkbookChanged();
            Reload();
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            // A new rule always targets the current selection, whatever scope is shown; passing
            // null as the replaced rule means nothing is removed when the dialog succeeds.
            ShowRuleDialog(new NewFormattingRuleControl(_spread, BuiltInDialogs.SelectedRanges(_spread), 0, 0), null);
        }

        /// <summary>
        /// The edited rule is added for the chosen rule's cells and takes the chosen one's place.
        /// </summary>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var row = _rules.SelectedItem as RuleRow;
            if (row == null)
            {
                return;
            }
            // Copies each area of the rule into a Reference, so the edited rule covers the rule's
            // own cells rather than the current selection.
            IAreas areas = row.Condition.AppliesTo.Areas;
            var ranges = new Reference[areas.Count];
            for (int i = 0; i < ranges.Length; i++)
            {
                IRange area = areas[i];
                ranges[i] = new Reference(area.Row, area.Column, area.Row2, area.Column2);
            }
            if (row.Condition.Type == FormatConditionType.SpecificText || row.Condition.Type == FormatConditionType.TimePeriod)
            {
                // The New Formatting Rule dialog makes no text or date rules; these are edited in
                // their own rule dialog.
                BaseRuleFormatControl rule = row.Condition.Type == FormatConditionType.TimePeriod
                    ? (BaseRuleFormatControl)new DateOccurringFormatControl(_spread, ranges)
                    : new HighlightRuleFormatControl(_spread, ranges, FormatConditionType.SpecificText, default(FormatConditionOperator), false, TopBottom.Top, true);
                // Fills the dialog from the existing rule before it is shown.
                rule.Load(row.Condition);
                ShowRuleDialog(rule, row.Condition);
                return;
            }
            int formatStyle;
            // Picks the category and format style that match the rule, so the New Formatting Rule
            // dialog opens on the rule's own type.
            int category = NewRuleCategory.Of(row.Condition, out formatStyle);
            ShowRuleDialog(new NewFormattingRuleControl(_spread, ranges, category, formatStyle, row.Condition), row.Condition);
        }

        /// <summary>
        /// Cancelling returns before anything is touched, so the original rule stays in place; only
        /// on success is the replaced rule passed on, the change recorded and the list rebuilt.
        /// </summary>
        private void ShowRuleDialog(IDialogControl control, IFormatCondition replaced)
        {
            var dialog = new DesignerDialog(control);
            DialogOwner.Assign(dialog, this);
            if (!dialog.ShowDialog())
            {
                return;
            }
            if (replaced != null)
            {
                CfRuleCommand.Replace(_spread.ActiveSheet, replaced);
            }
            _changed = true;
            _spread.InvalidateLayout();
            Reload();
        }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        public bool ValidateValue()
        {
            return true;
        }

        /// <summary>
        /// OK never fails here; the only result is whether anything changed.
        /// </summary>
        public bool Execute()
        {
            Value = _changed;
            return true;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
            dialog.Title = Resources.GetString("Manager_Title");
        }

        /// <summary>
        /// Deleted rules stay deleted however the window is closed.
        /// </summary>
        void IDialogControl.OnClosing()
        {
            Value = _changed;
        }

        public void OnShown()
        {
        }
    }
}
