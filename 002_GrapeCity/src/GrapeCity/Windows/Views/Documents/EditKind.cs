namespace GrapeCity.Windows.Views.Documents
{
    /// <summary>
    /// Kind of text edit an undo record restores; Empty marks a record with nothing to undo.
    /// </summary>
    internal enum EditKind
    {
        Empty,
        Insert,
        Delete,
        Replace,
        Overwrite,
        Change,
    }
}
