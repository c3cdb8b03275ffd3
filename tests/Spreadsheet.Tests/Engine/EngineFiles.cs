using System;
using System.Globalization;
using System.IO;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;

namespace Spreadsheet.Tests.Engine
{
    /// <summary>Finds the viewer's EventBudget.xlsx and opens workbooks through the engine stand-in.</summary>
    internal static class EngineFiles
    {
        public static string EventBudgetPath
        {
            get
            {
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    var path = Path.Combine(dir.FullName, "004_XLSXViewerWPF", "EventBudget.xlsx");
                    if (File.Exists(path))
                    {
                        return path;
                    }
                }
                throw new FileNotFoundException("EventBudget.xlsx");
            }
        }

        public static Workbook Open(string path)
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            return (Workbook)set.Workbooks.Open(path, new ImportContext { Options = ImportOptions.Default });
        }
    }
}
