using System.Runtime.CompilerServices;

// The tests reach the designer's internal rules (recent-file lists, selection names, margin
// presets) directly.
[assembly: InternalsVisibleTo("Spreadsheet.Tests")]
