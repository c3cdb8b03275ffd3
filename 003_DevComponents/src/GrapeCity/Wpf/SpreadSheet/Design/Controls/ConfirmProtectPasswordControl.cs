using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Design.Common;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// Asks for the structure password a second time. On OK it writes into result[0] whether the
    /// two entries agree, and protects the workbook's structure with the password when they do;
    /// cancelling leaves result[0] null.
    /// </summary>
    internal class ConfirmProtectPasswordControl : UserControl, IDialogControl
    {
        private readonly BelnoRex _designHost;
        private readonly string _password;
        private readonly bool?[] _result;
        private readonly PasswordBox tbPassword = new PasswordBox { MinWidth = 220, Margin = new Thickness(0, 4, 0, 0) };

        public ConfirmProtectPasswordControl(BelnoRex belnoRex, string password, bool?[] result)
        {
            _designHost = belnoRex;
            _password = password;
            _result = result;

            var panel = new StackPanel();
            panel.Children.Add(new Label { Content = ResourceHelper.GetResource("ProtectStructureControl.ConfirmPasswordLabel"), Padding = new Thickness(0) });
            panel.Children.Add(tbPassword);
            Content = panel;
            Loaded += (s, e) => tbPassword.Focus();
        }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        public bool Validate()
        {
            bool same = tbPassword.Password == _password;
            _result[0] = same;
            if (same)
            {
                _designHost.Workbook.Protect(GrapeCity.Spreadsheet.WorkbookLocks.Structure, _password);
            }
            return true;
        }
    }
}
