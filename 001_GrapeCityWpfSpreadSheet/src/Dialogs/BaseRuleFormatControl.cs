using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The base of the "format cells that ..." rule controls: it keeps the sheet and ranges the
    /// rule is for, offers the preset styles, and on OK adds the rule the control builds to the
    /// active sheet.
    /// </summary>
    internal abstract class BaseRuleFormatControl : UserControl, IDialogControl
    {
        /// <summary>
        /// The caption of the rule dialogs' messages.
        /// </summary>
        internal static readonly string DESIGNER_CAPTION = UI.ResourceManagers.Constants.DefaultDialogTitle;

        private readonly BelnoRex _spread;
        private readonly Reference[] _ranges;
        private BuiltInRuleStylesComboBox _styleCombo;

        protected BaseRuleFormatControl(BelnoRex spread, Reference[] ranges)
        {
            _spread = spread;
            _ranges = ranges;
        }

        internal BelnoRex Spread
        {
            get { return _spread; }
        }

        internal Reference[] Ranges
        {
            get { return _ranges; }
        }

        public ICommand Command { get; set; }

        /// <summary>
        /// The rule made on OK.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Fills the style list with the preset styles and Custom Format, the first preset
        /// chosen.
        /// </summary>
        protected void InitComboBoxStyle(BuiltInRuleStylesComboBox comboBox)
        {
            _styleCombo = comboBox;
            comboBox.AttachOwner(_spread);
            comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The format of the chosen style; empty without a style list.
        /// </summary>
        protected StyleFormat GetStyleFormat()
        {
            return _styleCombo != null ? _styleCombo.SelectedStyleFormat : StyleFormat.Empty;
        }

        internal abstract void ExecuteInternal(out ICfRuleData rule);

        /// <summary>
        /// Shows a rule being edited: its format as the custom style.
        /// </summary>
        internal virtual void Load(IFormatCondition condition)
        {
            if (_styleCombo == null)
            {
                return;
            }
            foreach (object item in _styleCombo.Items)
            {
                var style = item as Controls.CellStyle.BuiltInRuleStyle;
                if (style != null && style.IsCustom)
                {
                    style.Format = condition.Format;
                    _styleCombo.SelectedItem = style;
                }
            }
        }

        public virtual bool ValidateValue()
        {
            return true;
        }

        /// <summary>
        /// Builds the rule and adds it to the ranges of the active sheet; the control tells its host
        /// that the workbook changed.
        /// </summary>
        public bool Execute()
        {
            ICfRuleData rule;
            ExecuteInternal(out rule);
            Value = rule;
            if (rule != null && _spread != null && _ranges != null)
            {
                var workbook = (Workbook)_spread.Workbook;
                rule.Create((Worksheet)workbook.ActiveSheet, _ranges).Execute(workbook);
                _spread.InvalidateLayout();
                _spread.OnWorkbookChanged();
            }
            return true;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
        }

        void IDialogControl.OnClosing()
        {
        }

        public void OnShown()
        {
        }
    }
}
