// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A rectangular block of cells of one worksheet (zero-based row and column indexes).</summary>
    public partial interface IRange
    {
        IRange this[string reference] { get; }

        IRange this[int row, int column] { get; }

        IRange this[int row, int column, int row2, int column2] { get; }

        IWorksheet Worksheet { get; }

        int Row { get; }

        int Column { get; }

        int Row2 { get; }

        int Column2 { get; }

        int RowCount { get; }

        int ColumnCount { get; }

        /// <summary>The value of the first cell (a formula's result); setting it fills every cell.</summary>
        object Value { get; set; }

        /// <summary>The formula of the first cell ("=..."), or its value as text.</summary>
        string Formula { get; set; }

        string Text { get; }

        string NumberFormat { get; set; }

        /// <summary>Null when the cells differ.</summary>
        bool? Locked { get; set; }

        bool? MergeCells { get; set; }

        void Merge();

        void UnMerge();

        void Clear();
    }
}
