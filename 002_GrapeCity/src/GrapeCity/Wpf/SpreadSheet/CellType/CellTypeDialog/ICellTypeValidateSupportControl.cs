namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// A page of the cell type dialog that edits one cell type: it checks and writes back what the
    /// user entered before the dialog applies anything.
    /// </summary>
    public interface ICellTypeValidateSupportControl
    {
        /// <summary>
        /// What the page edits.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Writes the entered settings back; false keeps the dialog open with nothing applied.
        /// </summary>
        bool ValidateValue();
    }
}
