/*
 * Lets the user pick a relative date period, such as yesterday or next month, for a time-period
 * conditional format rule, along with a cell style. The constructor fills the period combo with
 * ten localized items, fills the style combo, then sets the labels. Load shows an existing rule by
 * selecting its period, and ExecuteInternal reads the selection and style back into a new rule
 * data object. Both of them depend on the combo having been filled first.
 */
using System.Text;
using GrapeCity.Wpf.SpreadSheet.UI;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    partial class DateOccurringFormatControl : BaseRuleFormatControl
    {
        public DateOccurringFormatControl(BelnoRex obsaTor, Spreadsheet.Reference[] ranges)
            : base(obsaTor, ranges)
        {
            // Creates the named controls that Init and InitResources fill next, so it has to run
            // before either of them.
            InitializeComponent();
            Init();
            InitResources();
        }

        #region Init Combo Items

        private void Init()
        {
            // The period combo and the style combo are filled here; InitComboBoxStyle is supplied
            // by BaseRuleFormatControl.
            InitOccuringTypesCombo();
            InitComboBoxStyle(comboBoxStyleInfos);
        }

        private void InitResources()
        {
            textBlockDescription.Text = ResourceManagers.ConditionalFormatting.GetString("DateOccurringFormatDialog_FormatCellsThatContainADateOccuring");
            textBlockWith.Text = ResourceManagers.ConditionalFormatting.GetString("CellValueRuleFormatControl_With");
        }

        private void InitOccuringTypesCombo()
        {
            comboBoxOccuringTypes.Items.Add(new DateOperatorItem(ResourceManagers.ConditionalFormatting.GetString("DateOccurringFormatDialog_Yesterday"), GrapeCity.Spreadsheet.TimePeriods.Yesterday));
            comboBoxOccuringTypes.Items.Add(new DateOperatorItem(ResourceManagers.ConditionalFormatting.GetString("DateOccurringFormatDialog_Today"), GrapeCity.Spreadsheet.TimePeriods.Today));
            comboBoxOccuringTypes.Items.Add(new DateOperatorItem(ResourceManagers.ConditionalFormatting.GetString("DateOccurringFormatDialog_Tomorrow"), GrapeCity.Spreadsheet.TimePeriods.Tomorrow));
            comboBoxOccuringTypes.Items.Add(new DateOperatorItem(ResourceManagers.ConditionalFormatting.GetString("DateOccurringFormatDialog_InTheLast7Days"), GrapeCity.Spreadsheet.TimePeriods.Last7Days));
            comboBoxOccuringTypes.Items.Add(new DateOperatorItem(ResourceManagers.ConditionalFormatting.GetString("DateOccurringFormatDialog_LastWeek"), GrapeCity.Spreadsheet.TimePeriods.LastWeek));
            comboBoxOccuringTypes.Items.Add(new DateOperatorItem(ResourceManagers.ConditionalFormatting.GetString("DateOccurringFormatDialog_ThisWeek"), GrapeCity.Spreadsheet.TimePeriods.ThisWeek));
            comboBoxOccuringTypes.Items.Add(new DateOperatorItem(ResourceManagers.ConditionalFormatting.GetString("DateOccurringFormatDialog_NextWeek"), GrapeCity.Spreadsheet.TimePeriods.NextWeek));
            comboBoxOccuringTypes.Items.Add(new DateOperatorItem(ResourceManagers.ConditionalFormatting.GetString("DateOccurringFormatDialog_LastMonth"), GrapeCity.Spreadsheet.TimePeriods.LastMonth));
            comboBoxOccuringTypes.Items.Add(new DateOperatorItem(ResourceManagers.ConditionalFormatting.GetString("DateOccurringFormatDialog_ThisMonth"), GrapeCity.Spreadsheet.TimePeriods.ThisMonth));
            comboBoxOccuringTypes.Items.Add(new DateOperatorItem(ResourceManagers.ConditionalFormatting.GetString("DateOccurringFormatDialog_NextMonth"), GrapeCity.Spreadsheet.TimePeriods.NextMonth));
            // Items display their Text, and SelectedValue is matched against each item's
            // DateOccurringType, which is the lookup that Load relies on.
            comboBoxOccuringTypes.DisplayMemberPath = "Text";
            comboBoxOccuringTypes.SelectedValuePath = "DateOccurringType";
            // Yesterday is preselected, so a new rule starts with a period chosen even if the user
            // changes nothing.
            comboBoxOccuringTypes.SelectedIndex = 0;
            comboBoxOccuringTypes.IsEditable = false;
        }


        #endregion

        /// <summary>
        /// Shows a TimePeriod rule being edited: its format and its period.
        /// </summary>
        internal override void Load(Spreadsheet.IFormatCondition condition)
        {
            base.Load(condition);
            // The condition is cast to FormatCondition to read its TimePeriod, and the combo then
            // selects the item whose DateOccurringType equals that period.
            comboBoxOccuringTypes.SelectedValue = ((Spreadsheet.FormatCondition)condition).TimePeriod;
        }

        internal override void ExecuteInternal(out ICfRuleData rule)
        {
            // The rule is created with the TimePeriod type. Its operator comes from the selected
            // item's DateOperator, and its look comes from GetStyleFormat.
            var cfData = new CellValueRuleData(Spreadsheet.FormatConditionType.TimePeriod);
            var dateOperatorItem = comboBoxOccuringTypes.SelectedItem as DateOperatorItem;
            cfData.dateOperator = dateOperatorItem.DateOperator;
            cfData.Format = GetStyleFormat();
            rule = cfData;
        }
    }
}
