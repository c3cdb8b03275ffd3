namespace GrapeCity.Windows.Text
{
    /// <summary>
    /// Object whose state can be captured and put back, for undo and canceled edits.
    /// </summary>
    internal interface ISnapable
    {
        object SaveState();

        void RestoreState(object state);
    }
}
