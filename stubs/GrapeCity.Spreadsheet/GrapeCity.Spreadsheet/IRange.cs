// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A rectangular block of cells of one worksheet (zero-based row and column indexes).</summary>
    public partial interface IRange
    {
        IRange this[string reference] { get; }

        IRange this[int row, int column] { get; }

        /// <summary>The index-th row of Rows, column of Columns, or cell (row by row) of any other range.</summary>
        IRange this[int index] { get; }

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

        /// <summary>The first cell as shown; setting enters the text as if typed.</summary>
        string Text { get; set; }

        string NumberFormat { get; set; }

        bool? Locked { set; }

        bool? MergeCells { get; }

        void Merge();

        void UnMerge();

        IFont Font { get; }

        IBorders Borders { get; }

        IInterior Interior { get; }

        HorizontalAlignment HorizontalAlignment { set; }

        VerticalAlignment VerticalAlignment { set; }

        bool WrapText { set; }

        bool ShrinkToFit { set; }

        int IndentLevel { get; set; }

        /// <summary>Text rotation in degrees (-90..90, 255 for stacked text).</summary>
        int Orientation { set; }

        /// <summary>Height in pixels of the first row; setting sizes every row.</summary>
        double RowHeight { set; }

        /// <summary>Width in pixels of the first column; setting sizes every column.</summary>
        double ColumnWidth { set; }

        /// <summary>The whole rows of the range.</summary>
        IRange Rows { get; }

        /// <summary>The whole columns of the range.</summary>
        IRange Columns { get; }

        IAreas Areas { get; }

        /// <summary>The cell type of the first cell; setting gives it to every cell.</summary>
        ICellType CellType { get; set; }

        /// <summary>The named style of the first cell.</summary>
        IStyle Style { get; }

        void ApplyStyle(string styleName);

        /// <summary>The block filled by the array formula of the first cell, or null.</summary>
        IRange CurrentArray { get; }

        /// <summary>Gives the cells the Normal format back, keeping values.</summary>
        void ClearFormats();

        /// <summary>Puts the range on the workbook set's clipboard.</summary>
        void Copy();

        /// <summary>Puts the range on the clipboard to be moved by the next paste.</summary>
        void Cut();

        /// <summary>Pastes the clipboard range at the range's first cell.</summary>
        void Paste(ManipulationOptions options = ManipulationOptions.All);

        /// <summary>Sorts the rows of the range by the keys (sheet columns), leaving a header row in place when hasHeaders.</summary>
        void Sort(SortField[] sortFields, bool hasHeaders, bool caseSensitive);

        /// <summary>Turns the sheet's filter on over the range, or off when it is on.</summary>
        void AutoFilter();

        /// <summary>The address text, e.g. "B4:B10" or "$B$4" (R1C1 style relative to relativeTo's first cell).</summary>
        string Address(bool rowAbsolute, bool columnAbsolute, GrapeCity.CalcEngine.ReferenceStyle referenceStyle, bool external, IRange relativeTo);

        /// <summary>The table holding the range's first cell, or null.</summary>
        ITable Table { get; }

        /// <summary>Makes a table of the range.</summary>
        ITable CreateTable(bool hasHeaders);

        /// <summary>Makes the range the sheet's selection, its first cell active.</summary>
        void Select();

        /// <summary>The sheet's conditional-format rules touching the range; rules added are for the range.</summary>
        IFormatConditions FormatConditions { get; }

        /// <summary>
        /// Merges the range (each row apart when across), first taking apart merges it overlaps
        /// when replaceOverlapping, and centres the merged text when center.
        /// </summary>
        void Merge(bool across, bool replaceOverlapping, bool center);
    }
}
