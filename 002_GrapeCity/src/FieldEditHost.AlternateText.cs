/// <summary>
/// A segment document can stand as the holder of an alternate text; a change of that text
/// redraws the document.
/// </summary>
internal partial class FieldEditHost
{
    internal void UpdateAlternateView()
    {
        UpdateDisplayedText();
    }
}
