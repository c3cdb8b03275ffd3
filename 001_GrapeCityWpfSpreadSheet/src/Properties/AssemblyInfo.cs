using System.Runtime.CompilerServices;

// The cell types, the designer and the tests use the control's internal members.
[assembly: InternalsVisibleTo("GrapeCity.Wpf.SpreadSheet.CellType")]
[assembly: InternalsVisibleTo("SpreadSheetDesigner")]
[assembly: InternalsVisibleTo("Spreadsheet.Tests")]

