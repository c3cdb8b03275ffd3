using System.Runtime.CompilerServices;

// The cell types (part 2) and the designer (part 3) use the control's internal members, and the
// tests check internal rules such as the layout model's index mapping.
[assembly: InternalsVisibleTo("GrapeCity.Wpf.SpreadSheet.CellType")]
[assembly: InternalsVisibleTo("SpreadSheetDesigner")]
[assembly: InternalsVisibleTo("Spreadsheet.Tests")]
