namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Which of the Left and Right keys move focus out of an editor when the caret is already at
    /// that end of its text.
    /// </summary>
    public enum ExitOnLeftRightKey
    {
        None,
        Left,
        Right,
        Both,
    }
}
