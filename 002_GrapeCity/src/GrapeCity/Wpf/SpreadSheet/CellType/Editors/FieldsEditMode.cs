namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Which side of a field typing fills from.
    /// </summary>
    public enum FieldsEditMode
    {
        Unfixed,
        LeftSide,
        RightSide,
    }
}
