// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    public partial interface IWorksheet
    {
        string Name { get; }

        IWorkbook Workbook { get; }

        int RowCount { get; set; }

        int ColumnCount { get; set; }

        /// <summary>All cells of the sheet; index it with "A1:B2", [row, column] or [row, column, row2, column2].</summary>
        IRange Cells { get; }

        IRange Range(int row, int column, int row2, int column2);

        IRange Range(Reference[] references);

        IRange Range(Reference reference);

        ITables Tables { get; }

        WorksheetType Type { get; }

        WorksheetView View { get; }

        IRange Selection { get; }

        IRange ActiveCell { get; }

        void Activate();

        int Index { get; }

        AutoFilter AutoFilter { get; }

        Outline Outline { get; }

        SubWorksheet RowHeader { get; }

        SubWorksheet ColumnHeader { get; }

        IRange Rows { get; }

        IRange Columns { get; }

        void Calculate();

        void InsertRows(int row, int count);
    }
}
