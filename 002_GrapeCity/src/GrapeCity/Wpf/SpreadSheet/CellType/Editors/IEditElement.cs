namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// An element that edits a cell: it hands back the edited value and tells whether the user has
    /// changed it.
    /// </summary>
    internal interface IEditElement
    {
        bool IsDirty { get; set; }

        object GetValue();
    }
}
