/*
 * Edits a table name: the text is saved on focus gain, Escape restores it and returns focus to the
 * main spreadsheet, and any other key marks an edit, so losing focus raises OnExecute.
 */
using Fluent;
using System;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls;

internal class TableNameTextBox:TextBox
{
    string _oldText;
    public event EventHandler<EventArgs> OnExecute;
    protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        // Saved on each focus gain so that Escape can restore it.
        _oldText = Text;
        base.OnPreviewGotKeyboardFocus(e);
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            e.Handled = true;
            // Cleared first so that the focus loss that follows does not raise OnExecute.
            _isEdited = false;
            var win = this.GetTopParent<MainWindow>();
            win.MainSpread.Focus();
            Keyboard.Focus(win.MainSpread);
            Text = _oldText;
            InvalidateVisual();
        }else
        {
            _isEdited = true;
        }
    }

    bool _isEdited;
    protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnLostKeyboardFocus(e);
        if (_isEdited)
        {
            // The text itself is passed as the sender.
            OnExecute?.Invoke(this.Text, new EventArgs());
        }
        _isEdited = false;
    }
}
