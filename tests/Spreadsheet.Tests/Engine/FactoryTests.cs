using System.Collections.Generic;
using System.Globalization;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class FactoryTests
    {
        private sealed class HostWorkbook : Workbook
        {
            public readonly List<string> Created = new List<string>();

            public HostWorkbook(WorkbookSet set) : base(set, false)
            {
            }

            protected override void OnWorksheetCreated(Worksheet createdWorksheet, bool init = true, bool createEmptyChart = true)
            {
                base.OnWorksheetCreated(createdWorksheet, init, createEmptyChart);
                Created.Add(createdWorksheet.Name);
            }
        }

        private sealed class HostWorksheet : Worksheet
        {
            public HostWorksheet(string name, WorksheetType type, Factory factory) : base(name, type, factory)
            {
            }
        }

        private sealed class HostFactory : Factory
        {
            protected override Workbook GetWorkbook(WorkbookSet workbookSet, bool legacyMode)
            {
                return new HostWorkbook(workbookSet);
            }

            protected override Worksheet GetWorksheet(string worksheetName, WorksheetType sheetType = WorksheetType.Spread, Workbook workbook = null)
            {
                return new HostWorksheet(worksheetName, sheetType, this);
            }
        }

        [Fact]
        public void OpeningMakesTheHostsWorkbookAndSheetsAndTellsItOfEachSheet()
        {
            var set = new WorkbookSet(new HostFactory(), CultureInfo.InvariantCulture);

            var workbook = Assert.IsType<HostWorkbook>(set.Workbooks.Open(EngineFiles.EventBudgetPath, new ImportContext { Options = ImportOptions.Default }));

            Assert.Equal(new[] { "Budget" }, workbook.Created);
            Assert.IsType<HostWorksheet>(workbook.ActiveSheet);
            Assert.Equal("EventBudget.xlsx", workbook.Name);
        }
    }
}
