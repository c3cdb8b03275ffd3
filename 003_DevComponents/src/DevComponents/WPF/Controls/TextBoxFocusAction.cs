namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// What happens to a text box's text when it gets focus.
    /// </summary>
    public enum TextBoxFocusAction
    {
        None,
        SelectAll,
        DeleteAll
    }
}
