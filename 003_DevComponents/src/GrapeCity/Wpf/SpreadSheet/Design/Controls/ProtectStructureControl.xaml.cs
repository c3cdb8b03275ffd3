/*
 * Dialog content for protecting or unprotecting the workbook structure with an optional password.
 * In protect mode, a non-empty password goes through a second, confirming dialog whose answer
 * decides whether Validate succeeds, while an empty one locks the structure with no password. In
 * unprotect mode, a non-empty password is passed to Unprotect and a wrong one is reported. The
 * password box takes focus once the control has loaded.
 */
#nullable disable
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Dialogs;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Design;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    using MessageBox = System.Windows.MessageBox;

    /// <summary>
    /// ProtectStructureControl.xaml 的交互逻辑
    /// </summary>
    internal partial class ProtectStructureControl : UserControl, IDialogControl, IValueProvider
    {
        private readonly BelnoRex _designHost;
        /// <summary>
        /// Set by the constructor, and true sends Validate into its unprotect branch.
        /// </summary>
        private bool IsUnprotect;
        private ICommand _dialogCommand;
        private object _dialogValue;

        public ProtectStructureControl()
        {
            InitializeComponent();
        }

        public ProtectStructureControl(BelnoRex belnoRex, bool isUnprotect) : this()
        {
            _designHost = belnoRex;
            IsUnprotect = isUnprotect;
            lblPassword.Content = ResourceHelper.GetResource("ProtectStructureControl.lblPassword");
            Loaded += (s, e) => tbPassword.Focus();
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
            var wp = _designHost.Workbook;
            if (!IsUnprotect)
            {
                if (!string.IsNullOrEmpty(tbPassword.Password))
                {
                    // The answer has three states: true accepts, false means the retyped password
                    // differed, and null refocuses the box and selects its text with no message.
                    var index = HandlePasswordCofirm(tbPassword.Password);
                    if (index==true)
                    {
                        return true;
                    }
                    else if (index==false)
                    {
                        // The mismatch message offers OK and Cancel, but the button pressed is
                        // ignored: either way the text is selected for retyping and false is
                        // returned.
                        MessageBox.Show(
                            ResourceHelper.GetResource("ProtectStructureControl.ConfirmPasswordNotIdentical"),
                            ResourceHelper.GetResource("ProtectStructureControl.Title"),
                            MessageBoxButton.OKCancel);
                        tbPassword.Focus();
                        tbPassword.SelectAll();
                        return false;
                    }
                    else
                    {
                        tbPassword.Focus();
                        tbPassword.SelectAll();
                        return false;
                    }
                }
                else
                {
                    // With an empty password the structure is locked with a null password, and
                    // control falls through to the final return true.
                    _designHost.Workbook.Protect(GrapeCity.Spreadsheet.WorkbookLocks.Structure, null);
                }
            }
            else
            {
                // An empty password skips Unprotect entirely and still returns true.
                if (!string.IsNullOrEmpty(tbPassword.Password))
                {
                    if (wp.Unprotect(tbPassword.Password))
                    {
                        return true;
                    }
                    else
                    {
                        MessageBox.Show(
                            ResourceHelper.GetResource("ProtectStructureControl.passwordWrongMessage"),
                            ResourceHelper.GetResource("ProtectStructureControl.Title"),
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }

            return true;
        }

        private bool? HandlePasswordCofirm(string password)
        {
            // A one-element array is passed to ConfirmProtectPasswordControl so it can hand back
            // its answer. Its slot starts as null and is read after the modal ShowDialog returns.
            var result = new bool?[1];
            var dlg = new DialogWindow();
            var control = new ConfirmProtectPasswordControl(_designHost, password, result);
            dlg.Title= ResourceHelper.GetResource("ProtectStructureControl.ConfirmPasswordTitle");
            ((IDialogHost)dlg).DialogControl = control;
            dlg.ShowDialog();
            return result[0];
        }
    }
}
