namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// The entries of the style galleries' context menu: Apply replaces the formatting, Choice0
    /// applies and keeps it, Choice2 modifies, Choice3 duplicates, Choice5 sets the default, and
    /// Delete deletes the style.
    /// </summary>
    internal enum PopupAction
    {
        Apply,
        Choice0,
        Choice2,
        Choice3,
        Choice5,
        Delete,
    }
}
