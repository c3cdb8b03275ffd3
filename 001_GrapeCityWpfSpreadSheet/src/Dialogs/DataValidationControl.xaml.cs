/*
 * Edits the data validation rule of the selected cells. The constructor reads the rule at the
 * active cell into a DataValidationRuleData and shows it through Init. Every later read of the
 * form goes through GetRule, which builds a fresh rule object from the controls. UpdateSettings
 * uses that rule to show the fields its kind needs, and ValidateValue asks it to Check itself.
 * Execute turns it into a command over the selected ranges and runs it through the workbook set's
 * command manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The Data Validation dialog: the rule of the selected cells (what they allow, the input
    /// message, the error alert), opened on the active cell's rule. OK puts the rule on the
    /// selected cells with an undoable command; the dialog's value is then true.
    /// </summary>
    internal partial class DataValidationControl : UserControl, IDialogControl
    {
        /// <summary>
        /// The kinds and comparisons in the order of their lists.
        /// </summary>
        private static readonly DataValidationType[] Types =
        {
            DataValidationType.AnyValue, DataValidationType.WholeNumber, DataValidationType.Decimal, DataValidationType.List,
            DataValidationType.Date, DataValidationType.Time, DataValidationType.TextLength, DataValidationType.Custom
        };

        /// <summary>
        /// Same index-to-value mapping as Types, for the comparison list.
        /// </summary>
        private static readonly DataValidationOperator[] Operators =
        {
            DataValidationOperator.Between, DataValidationOperator.NotBetween, DataValidationOperator.EqualTo, DataValidationOperator.NotEqualTo,
            DataValidationOperator.GreaterThan, DataValidationOperator.LessThan, DataValidationOperator.GreaterThanOrEqualTo, DataValidationOperator.LessThanOrEqualTo
        };

        private readonly BelnoRex _spread;

        private System.Resources.ResourceManager resourceManager => UI.ResourceManagers.DataValidation;

        public ICommand Command { get; set; }

        public object Value { get; set; }

        public DataValidationControl(BelnoRex spread)
        {
            _spread = spread;
            InitializeComponent();
            InitResources();

            Worksheet sheet = spread.ActiveSheet;
            sheet.View.GetActiveCell(out int row, out int column);
            // A negative active row or column is raised to 0, so -1,-1 reads the first cell; a
            // sheet without validations, or a rule of another kind, gives null and the dialog
            // starts from an empty rule.
            var validation = sheet.DataValidations?[Math.Max(row, 0), Math.Max(column, 0)] as BuiltInDataValidation;
            Init(validation == null ? new DataValidationRuleData() : new DataValidationRuleData(validation));

            // Attached after the first Init, which already calls UpdateSettings itself.
            cmbAllow.SelectionChanged += (s, e) => UpdateSettings();
            cmbOperator.SelectionChanged += (s, e) => UpdateSettings();
            // Clear All only resets the form; the cells keep their rule until OK.
            btnClearAll.Click += (s, e) => Init(new DataValidationRuleData());
        }

        private void InitResources()
        {
            tabSettings.Header = resourceManager.GetString("tabSettings.Text");
            tabInputMessage.Header = resourceManager.GetString("tabInputMessage.Text");
            tabErrorAlert.Header = resourceManager.GetString("tabErrorAlert.Text");
            lblAllow.Content = resourceManager.GetString("lblAllow.Text");
            lblOperator.Content = resourceManager.GetString("lblOperator.Text");
            chkIgnoreBlank.Content = resourceManager.GetString("chkIgnoreBlank.Text");
            chkInCellDropdown.Content = resourceManager.GetString("chkInCellDropdown.Text");
            chkShowInput.Content = resourceManager.GetString("chkShowInput.Text");
            lblInputTitle.Content = resourceManager.GetString("lblTitle.Text");
            lblInputMessage.Content = resourceManager.GetString("lblInputMessage.Text");
            chkShowError.Content = resourceManager.GetString("chkShowError.Text");
            lblAlertStyle.Content = resourceManager.GetString("lblAlertStyle.Text");
            // Both title labels share the same resource key.
            lblErrorTitle.Content = resourceManager.GetString("lblTitle.Text");
            lblErrorMessage.Content = resourceManager.GetString("lblErrorMessage.Text");
            btnClearAll.Content = resourceManager.GetString("btnClearAll.Text");
            foreach (DataValidationType type in Types)
            {
                cmbAllow.Items.Add(resourceManager.GetString("Allow." + type));
            }
            foreach (DataValidationOperator op in Operators)
            {
                cmbOperator.Items.Add(resourceManager.GetString("Operator." + op));
            }
            // The alert style index is cast straight to and from DataValidationErrorStyle in Init
            // and GetRule, so this order has to follow the enum's numeric values.
            foreach (DataValidationErrorStyle style in new[] { DataValidationErrorStyle.Stop, DataValidationErrorStyle.Warning, DataValidationErrorStyle.Information })
            {
                cmbAlertStyle.Items.Add(resourceManager.GetString("AlertStyle." + style));
            }
        }

        /// <summary>
        /// Shows a rule; the rule of no cell (Clear All) allows any value.
        /// </summary>
        private void Init(DataValidationRuleData rule)
        {
            // Array.IndexOf gives -1 for a type not in Types, which leaves the list without a
            // selection; GetRule then reads that as index 0, AnyValue.
            cmbAllow.SelectedIndex = Array.IndexOf(Types, rule.Type);
            // An operator not in the list falls back to the first entry, Between.
            cmbOperator.SelectedIndex = Math.Max(0, Array.IndexOf(Operators, rule.Operator));
            txtValue1.Text = rule.Formula1 ?? string.Empty;
            txtValue2.Text = rule.Formula2 ?? string.Empty;
            chkIgnoreBlank.IsChecked = rule.IgnoreBlank;
            chkInCellDropdown.IsChecked = rule.InCellDropdown;
            chkShowInput.IsChecked = rule.ShowInput;
            txtInputTitle.Text = rule.InputTitle ?? string.Empty;
            txtInputMessage.Text = rule.InputMessage ?? string.Empty;
            chkShowError.IsChecked = rule.ShowError;
            cmbAlertStyle.SelectedIndex = (int)rule.AlertStyle;
            txtErrorTitle.Text = rule.ErrorTitle ?? string.Empty;
            txtErrorMessage.Text = rule.ErrorMessage ?? string.Empty;
            UpdateSettings();
        }

        /// <summary>
        /// Every combo index is raised to at least 0, so a list with no selection reads as its
        /// first entry.
        /// </summary>
        private DataValidationRuleData GetRule()
        {
            return new DataValidationRuleData
            {
                Type = Types[Math.Max(0, cmbAllow.SelectedIndex)],
                Operator = Operators[Math.Max(0, cmbOperator.SelectedIndex)],
                Formula1 = txtValue1.Text,
                Formula2 = txtValue2.Text,
                IgnoreBlank = chkIgnoreBlank.IsChecked == true,
                InCellDropdown = chkInCellDropdown.IsChecked == true,
                ShowInput = chkShowInput.IsChecked == true,
                InputTitle = txtInputTitle.Text,
                InputMessage = txtInputMessage.Text,
                ShowError = chkShowError.IsChecked == true,
                AlertStyle = (DataValidationErrorStyle)Math.Max(0, cmbAlertStyle.SelectedIndex),
                ErrorTitle = txtErrorTitle.Text,
                ErrorMessage = txtErrorMessage.Text,
            };
        }

        /// <summary>
        /// Shows the settings the chosen kind has: a comparison with one or two values, a list
        /// source with its drop-down, or a formula.
        /// </summary>
        private void UpdateSettings()
        {
            // Fields are set to Hidden rather than Collapsed, so they keep their layout space and
            // the form does not shift when the kind changes.
            DataValidationRuleData rule = GetRule();
            bool comparison = rule.IsComparison;
            bool any = rule.Type == DataValidationType.AnyValue;
            chkIgnoreBlank.IsEnabled = !any;
            lblOperator.Visibility = cmbOperator.Visibility = comparison ? Visibility.Visible : Visibility.Hidden;
            lblValue1.Visibility = txtValue1.Visibility = any ? Visibility.Hidden : Visibility.Visible;
            lblValue2.Visibility = txtValue2.Visibility = comparison && rule.HasTwoValues ? Visibility.Visible : Visibility.Hidden;
            chkInCellDropdown.Visibility = rule.Type == DataValidationType.List ? Visibility.Visible : Visibility.Hidden;
            // Value 1 is labelled Source for a list, Formula for a custom rule, Minimum for a
            // two-value comparison such as Between, and Value otherwise; value 2 is always
            // labelled Maximum but is visible only with two values.
            string label = "lblValue.Text";
            if (rule.Type == DataValidationType.List)
            {
                label = "lblSource.Text";
            }
            else if (rule.Type == DataValidationType.Custom)
            {
                label = "lblFormula.Text";
            }
            else if (rule.HasTwoValues)
            {
                label = "lblMinimum.Text";
            }
            lblValue1.Content = resourceManager.GetString(label);
            lblValue2.Content = resourceManager.GetString("lblMaximum.Text");
        }

        /// <summary>
        /// The values must be bounds of the kind allowed, and the minimum not above the maximum.
        /// </summary>
        public bool ValidateValue()
        {
            // Check returns a resource key for the problem, or null when the rule is acceptable.
            string error = GetRule().Check();
            if (error != null)
            {
                MessageBox.Show(resourceManager.GetString(error), UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                // Switches to the Settings tab and focuses the first value so the user lands on
                // the field in question.
                tabControl.SelectedItem = tabSettings;
                txtValue1.Focus();
                return false;
            }
            return true;
        }

        public bool Execute()
        {
            Workbook workbook = (Workbook)_spread.Workbook;
            var command = GetRule().Create(_spread.ActiveSheet, BuiltInDialogs.SelectedRanges(_spread));
            var result = workbook.WorkbookSet.CommandManager.Execute(command, workbook, true);
            // A failure without a reason closes the dialog with Value false; a failure with a
            // reason keeps it open.
            if (!result.Success && result.CustomData != null)
            {
                // A rule the engine can't keep shows its reason, and the dialog stays open.
                BuiltInCommands.ShowRefusal(result.CustomData.ToString());
                return false;
            }
            Value = result.Success;
            return true;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
            dialog.Title = resourceManager.GetString("Title");
        }

        void IDialogControl.OnClosing()
        {
        }

        public void OnShown()
        {
            // Puts the keyboard in the Allow list when the dialog opens.
            cmbAllow.Focus();
        }
    }
}
