using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
    public partial class EditingContentControl
    {
        /// <summary>
        /// Name of the template's text box that takes the typed text while editing.
        /// </summary>
        private const string EditingTextBoxName = "EditingTextBox";

        /// <summary>
        /// Opening the dialog flag shows the dialog window once the change has settled; the flag is
        /// cleared when the dialog closes (or when there is no dialog to show).
        /// </summary>
        private void _IsDialogWindowOpenChanged(bool isOpen)
        {
            if (!isOpen)
                return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _ShowDialogWindow();
                IsDialogWindowOpen = false;
            }), DispatcherPriority.Input);
        }

        /// <summary>
        /// Starting an edit seeds the text with InitialText (a typed first character) and moves the
        /// keyboard into the editing text box; ending it goes back to the display state. Either way the
        /// visual state follows and IsEditingChanged is raised.
        /// </summary>
        private void _IsEditingChanged(bool isEditing)
        {
            if (isEditing)
            {
                string initialText = InitialText;
                if (initialText != null && IsInCellEditingEnabled)
                {
                    ContentString = initialText;
                    _ContentModifiedPending = true;
                }
                InitialText = null;
                Dispatcher.BeginInvoke(new Action<bool>(_FocusEditingTextBox), DispatcherPriority.Input, initialText != null);
            }
            VisualStateManager.GoToState(this, isEditing ? "Editing" : "NotEditing", true);
            OnIsEditingChanged();
        }

        private void _FocusEditingTextBox(bool caretAtEnd)
        {
            if (!IsEditing)
                return;
            TextBox textBox = GetTemplateChild(EditingTextBoxName) as TextBox;
            if (textBox == null)
                return;
            textBox.Focus();
            if (caretAtEnd)
                textBox.CaretIndex = textBox.Text.Length;
            else
                textBox.SelectAll();
        }
    }
}
