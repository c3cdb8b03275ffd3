/*
 * Edits where the active sheet's outline puts its summary row and summary column. The constructor
 * copies the current placement into two check boxes, and Validate writes the boxes back to the
 * same sheet's outline settings.
 */
#nullable disable
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Spreadsheet;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Design;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// OutlineSettingControl.xaml 的交互逻辑
    /// </summary>
    internal partial class OutlineSettingControl : UserControl, IDialogControl, IValueProvider
    {
        /// <summary>
        /// Set only by the one-argument constructor, and the active sheet is looked up through it
        /// at each use.
        /// </summary>
        private readonly BelnoRex _designHost;
        private ICommand _dialogCommand;
        private object _dialogValue;

        public OutlineSettingControl()
        {
            InitializeComponent();
        }

        public OutlineSettingControl(BelnoRex belnoRex) : this()
        {
            _designHost = belnoRex;
            grbDirection.Header = ResourceHelper.GetResource("OutlineSettingControl_Direction");
            cbRowBelow.Content= ResourceHelper.GetResource("OutlineSettingControl_CheckBoxRowBelow");
            cbColRight.Content = ResourceHelper.GetResource("OutlineSettingControl_CheckBoxColRight");
            // A checked box means Below for rows and Right for columns, and any other current
            // value leaves the box unchecked.
            cbRowBelow.IsChecked = _designHost.Workbook.ActiveSheet.Outline.SummaryRow == SummaryRow.Below;
            cbColRight.IsChecked = _designHost.Workbook.ActiveSheet.Outline.SummaryColumn == SummaryColumn.Right;
        }

        public ICommand Command
        {
            get { return _dialogCommand; }
            set { _dialogCommand = value; }
        }

        public object Value
        {
            get { return _dialogValue; }
            set { _dialogValue = value; }
        }

        public bool Validate()
        {
            // An unchecked or indeterminate box maps to Left or Above. Confirming writes both
            // settings even when they are unchanged, and Validate never rejects the input.
            _designHost.Workbook.ActiveSheet.Outline.SummaryColumn = cbColRight.IsChecked==true ? SummaryColumn.Right : SummaryColumn.Left;
            _designHost.Workbook.ActiveSheet.Outline.SummaryRow = cbRowBelow.IsChecked == true ? SummaryRow.Below : SummaryRow.Above;
            return true;
        }
    }
}
