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

        IFont Font { get; }

        IBorders Borders { get; }

        IInterior Interior { get; }

        HorizontalAlignment HorizontalAlignment { get; set; }

        VerticalAlignment VerticalAlignment { get; set; }

        bool WrapText { get; set; }

        bool ShrinkToFit { get; set; }

        int IndentLevel { get; set; }

        /// <summary>Text rotation in degrees (-90..90, 255 for stacked text).</summary>
        int Orientation { get; set; }

        /// <summary>Height in pixels of the first row; setting sizes every row.</summary>
        double RowHeight { get; set; }

        /// <summary>Width in pixels of the first column; setting sizes every column.</summary>
        double ColumnWidth { get; set; }

        /// <summary>The whole rows of the range.</summary>
        IRange Rows { get; }

        /// <summary>The whole columns of the range.</summary>
        IRange Columns { get; }

        long Count { get; }

        IAreas Areas { get; }

        bool IsWholeRow { get; }

        bool IsWholeColumn { get; }

        /// <summary>The cell type of the first cell; setting gives it to every cell.</summary>
        ICellType CellType { get; set; }

        /// <summary>The named style of the first cell.</summary>
        IStyle Style { get; }

        void ApplyStyle(string styleName);

        /// <summary>The block filled by the array formula of the first cell, or null.</summary>
        IRange CurrentArray { get; }

        /// <summary>Makes a table of the range.</summary>
        ITable CreateTable(bool hasHeaders);

        /// <summary>Makes the range the sheet's selection, its first cell active.</summary>
        void Select();
    }
}
