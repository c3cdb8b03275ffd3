using System;
using System.IO;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class DataValidationsTests
    {
        [Fact]
        public void WholeNumberRuleRefusesDecimalsAndValuesOutsideItsBounds()
        {
            // A file with a rule on B2:B5, as a workbook made elsewhere would hold it.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (var book = new XLWorkbook())
            {
                var rule = book.AddWorksheet("Sheet1").Range("B2:B5").CreateDataValidation();
                rule.WholeNumber.Between(1, 10);
                rule.IgnoreBlanks = true;
                book.SaveAs(path);
            }
            var sheet = EngineFiles.Open(path).ActiveSheet;
            File.Delete(path);
            Assert.Null(EngineFiles.Open(EngineFiles.EventBudgetPath).ActiveSheet.DataValidations);

            DataValidations validations = sheet.DataValidations;
            Assert.Null(validations[0, 0]);
            Assert.True(validations.Execute(0, 0, "anything").IsValid);
            Assert.True(validations.Execute(2, 1, "7").IsValid);
            Assert.False(validations.Execute(2, 1, 7.5).IsValid);
            Assert.False(validations.Execute(2, 1, 11.0).IsValid);
            Assert.True(validations.Execute(2, 1, DataValidation.Null).IsValid);
        }
    }
}
