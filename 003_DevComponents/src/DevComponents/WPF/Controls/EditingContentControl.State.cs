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
        /// Name of the settings editors' template part that holds the EditingTemplate while editing.
        /// </summary>
        private const string EditingContentName = "EditingContent";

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
        /// Starting an edit seeds the text with InitialText (a typed first character) where the
        /// template's editing text box shows it, and then moves the keyboard into the editor; ending
        /// it goes back to the display state. Either way the visual state follows and
        /// IsEditingChanged is raised.
        /// </summary>
        private void _IsEditingChanged(bool isEditing)
        {
            if (isEditing)
            {
                // A commit compares with the value the edit starts from.
                _changeCommittedEventArgs = null;
                string initialText = InitialText;
                if (initialText != null && IsInCellEditingEnabled && GetTemplateChild(EditingTextBoxName) is TextBox)
                {
                    ContentString = initialText;
                    _ContentModifiedPending = true;
                }
                InitialText = null;
                Dispatcher.BeginInvoke(new Action<string>(_FocusEditingTextBox), DispatcherPriority.Input, initialText);
            }
            VisualStateManager.GoToState(this, isEditing ? "Editing" : "NotEditing", true);
            OnIsEditingChanged();
        }

        /// <summary>
        /// Focuses the editing text box; a settings editor's template has none and shows its own
        /// editor (spinner, date picker, list, check box) in the EditingContent part, whose first
        /// tab stop takes the keyboard and, when it is a text box, the typed first character.
        /// </summary>
        private void _FocusEditingTextBox(string initialText)
        {
            if (!IsEditing)
                return;
            TextBox textBox = GetTemplateChild(EditingTextBoxName) as TextBox;
            if (textBox != null)
            {
                textBox.Focus();
            }
            else
            {
                UIElement editor = GetTemplateChild(EditingContentName) as UIElement;
                if (editor == null || !editor.MoveFocus(new TraversalRequest(FocusNavigationDirection.First)))
                    return;
                textBox = Keyboard.FocusedElement as TextBox;
                if (textBox == null)
                    return;
                if (initialText != null && IsInCellEditingEnabled)
                    textBox.Text = initialText;
            }
            if (initialText != null)
                textBox.CaretIndex = textBox.Text.Length;
            else
                textBox.SelectAll();
        }
    }
}
