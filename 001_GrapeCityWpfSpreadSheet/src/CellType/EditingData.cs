namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// What an edit puts into a cell: either a value or a formula. OriginalTex keeps the text that
    /// was typed, and NumberFormatId the number format the typing implied, so a bound column can
    /// coerce the text to its own type.
    /// </summary>
    public struct EditingData
    {
        /// <summary>
        /// An edit that leaves the cell empty.
        /// </summary>
        public static readonly EditingData Empty = new EditingData();

        public object Value;

        public string Formula;

        public string OriginalTex;

        public int NumberFormatId;

        /// <summary>
        /// Gets whether the edit puts a formula.
        /// </summary>
        public bool IsFormula => !string.IsNullOrEmpty(Formula);

        public static EditingData FromValue(object value)
        {
            EditingData data = new EditingData();
            data.Value = value;
            data.OriginalTex = value as string;
            return data;
        }

        public static EditingData FromFormula(string formula)
        {
            EditingData data = new EditingData();
            data.Formula = formula;
            data.OriginalTex = formula;
            return data;
        }
    }
}
