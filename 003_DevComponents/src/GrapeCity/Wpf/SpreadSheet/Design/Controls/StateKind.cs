namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// What the cell-style dialog was opened for: Kind0 creates a new style from the selection,
    /// Kind1 modifies an existing style, Kind2 duplicates one.
    /// </summary>
    internal enum StateKind
    {
        Kind0,
        Kind1,
        Kind2,
    }
}
