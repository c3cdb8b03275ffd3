/*
 * Lets the user pick rows or columns and then groups or ungroups the active sheet's current
 * selection as an outline. The two-argument constructor stores the host and the ungroup flag and
 * sets the localized captions, while the parameterless one only loads the XAML. Validate builds
 * one RowColumnActionsCommand from the radio choice and the selection bounds, runs it through the
 * workbook set's command manager, and reports success.
 */
#nullable disable
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Design;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// OutlineRowColumnChoice.xaml 的交互逻辑
    /// </summary>
    internal partial class OutlineRowColumnChoice : UserControl, IDialogControl, IValueProvider
    {
        /// <summary>
        /// Only the two-argument constructor sets this, and Validate reads the workbook through it,
        /// so Validate needs that constructor.
        /// </summary>
        private readonly BelnoRex _designHost;
        /// <summary>
        /// True makes Validate ungroup and picks the ungroup title, while false makes it group.
        /// </summary>
        private bool _isUnGroup;
        private IDialogControl _dialogControl;
        private ICommand _dialogCommand;
        private object _dialogValue;

        public OutlineRowColumnChoice()
        {
            InitializeComponent();
        }

        public OutlineRowColumnChoice(BelnoRex belnoRex, bool isUnGroup) : this()
        {
            _designHost = belnoRex;
            _isUnGroup = isUnGroup;
            grbGroup.Header = ResourceHelper.GetResource(isUnGroup ? "OutlineRowColumnChoice.TitleUnGroup" : "OutlineRowColumnChoice.Title");
            rbRows.Content = ResourceHelper.GetResource("OutlineRowColumnChoice.Rows");
            rbColumns.Content = ResourceHelper.GetResource("OutlineRowColumnChoice.Columns");
        }

        public IDialogControl DialogControl
        {
            get { return _dialogControl; }
            set { _dialogControl = value; }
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
            RowColumnActionsCommand cmd;
            var wp = (Workbook)_designHost.Workbook;
            var sheet = wp.ActiveSheet;
            // The selection is read when the user confirms, not when the dialog opens.
            var selection = sheet.Selection;
            // The first argument is false for rows and true for columns, and the last is false
            // here and true in the grouping branch. When Rows is unchecked or its state is null,
            // the columns form is used, so selected columns 2..5 give (true, sheet, 2, 5, false).
            if (_isUnGroup)
            {
                cmd = rbRows.IsChecked == true ? new RowColumnActionsCommand(false, sheet, selection.Row, selection.Row2, false)
                    : new RowColumnActionsCommand(true, sheet, selection.Column, selection.Column2, false);
            }
            else
            {
                cmd = rbRows.IsChecked == true ? new RowColumnActionsCommand(false, sheet, selection.Row, selection.Row2, true)
                    : new RowColumnActionsCommand(true, sheet, selection.Column, selection.Column2, true);
            }
            // A refusal (protected rows or columns) shows its reason.
            Views.DataRibbonTabItem.ExecuteOutlineCommand(wp.WorkbookSet.CommandManager, cmd);

            // Returns true whatever the command's outcome.
            return true;
        }
    }
}
