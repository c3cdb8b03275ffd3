/*
 * Lets the user choose whether a conditional format applies to duplicate values or to unique
 * values, together with a cell style. The choice is held only as the combo's index, 0 for
 * duplicate and 1 for unique. Load sets that index from an existing rule, and ExecuteInternal
 * turns it back into a DuplicateRuleData.
 */
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.Controls.CellStyle;
using GrapeCity.Wpf.SpreadSheet.UI;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    partial class DuplicateValuesFormatControl : BaseRuleFormatControl
    {
        /// <summary>
        /// Passes null to the base constructor for both the spreadsheet and the ranges.
        /// </summary>
        public DuplicateValuesFormatControl(): this(null,null)
        {
                   
        }

        public DuplicateValuesFormatControl(BelnoRex spreadSheet, GrapeCity.Spreadsheet.Reference[] ranges)
            : base(spreadSheet, ranges)
        {
            InitializeComponent();
            this.textBlockDescription.Text = ResourceManagers.ConditionalFormatting.GetString("DuplicateValuesFormatDialog_FormatCellsThatContain");
            this.textWith.Text = ResourceManagers.ConditionalFormatting.GetString("DuplicateValuesFormatControl.TextWidth");
            Init();
        }

        #region Init Combo Items

        private void Init()
        {
            InitOccuringTypesCombo();
            InitComboBoxStyle(comboBoxStyleInfos);
        }

        private void InitOccuringTypesCombo()
        {
            comboBoxDumplicateTypes.Items.Add(ResourceManagers.ConditionalFormatting.GetString("DuplicateValuesFormatDialog_Duplicate"));
            comboBoxDumplicateTypes.Items.Add(ResourceManagers.ConditionalFormatting.GetString("DuplicateValuesFormatDialog_Unique"));
            // Duplicate is the default. The items must stay in the order Duplicate then Unique,
            // because Load and ExecuteInternal map them by index.
            comboBoxDumplicateTypes.SelectedIndex = 0;

            comboBoxDumplicateTypes.IsEditable = false;
        }


        #endregion

        internal override void Load(Spreadsheet.IFormatCondition condition)
        {
            base.Load(condition);
            // Any value other than Unique is shown as Duplicate (index 0). This cast requires the
            // condition to implement IUniqueValues.
            comboBoxDumplicateTypes.SelectedIndex = ((Spreadsheet.IUniqueValues)condition).DupeUnique == Spreadsheet.DupeUnique.Unique ? 1 : 0;
        }

        internal override void ExecuteInternal(out ICfRuleData rule)
        {
            var cfData = new DuplicateRuleData(comboBoxDumplicateTypes.SelectedIndex == 0? Spreadsheet.DupeUnique.Duplicate: Spreadsheet.DupeUnique.Unique);
            cfData.Format = GetStyleFormat();
            rule = cfData;
        }
    }
}
