using System.Runtime.CompilerServices;

// The unit tests run the editing rules of this assembly's internal classes.
[assembly: InternalsVisibleTo("Spreadsheet.Tests")]
