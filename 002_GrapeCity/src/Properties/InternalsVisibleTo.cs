using System.Runtime.CompilerServices;

// The unit tests run the editing rules of this assembly's internal classes.
[assembly: InternalsVisibleTo("Spreadsheet.Tests")]
// The designer builds the collection dialog beside its property grid; the dialog reads SR.
[assembly: InternalsVisibleTo("SpreadSheetDesigner")]
// The viewer registers the cell types, so those of the files it opens come back.
[assembly: InternalsVisibleTo("XLSX_Viewer_WPF")]
