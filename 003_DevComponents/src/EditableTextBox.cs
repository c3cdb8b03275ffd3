/*
 * Declares a TextBox subclass that adds nothing to its base.
 */
using System.Windows.Controls;

internal class EditableTextBox : TextBox
{
}
