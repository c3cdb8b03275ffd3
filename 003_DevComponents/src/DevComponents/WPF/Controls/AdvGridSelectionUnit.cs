namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// What a click selects in AdvGrid.
    /// </summary>
    public enum AdvGridSelectionUnit
    {
        Row,
        Cell,
        CellOrRowHeader
    }
}
