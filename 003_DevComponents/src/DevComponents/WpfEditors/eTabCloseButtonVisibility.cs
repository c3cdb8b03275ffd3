namespace DevComponents.WpfEditors
{
    /// <summary>
    /// When tab close buttons are shown.
    /// </summary>
    public enum eTabCloseButtonVisibility
    {
        Visible,
        Hidden,
        SelectedTabOnly
    }
}
