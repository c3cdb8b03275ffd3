/// <summary>
/// Binds the base alternate text manager to a date fields editor and adds no behaviour of its own.
/// </summary>
internal class CellAlternateTextManager : EditorAlternateTextManager
{
    public CellAlternateTextManager(DateFieldsEditor owner, AlternateTextHolder alternateTextHolder)
        : base(owner, alternateTextHolder)
    {
    }
}
