namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A cell editor whose typed text may still wait in its input part: the spreadsheet asks it
    /// to finish the text before it reads the value.
    /// </summary>
    internal interface IEditElementInternal
    {
        void ForceUpdateBinding(bool force);
    }
}
