using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Conditional;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class FormatConditionsTests
    {
        [Theory]
        [InlineData("SUM($B$4:$B$10)>1E5", FormatConditionType.IconSet, DataRestrictions.None)]
        [InlineData("B4>10", FormatConditionType.DataBar, DataRestrictions.RelativeReference)]
        [InlineData("B4>10", FormatConditionType.Expression, DataRestrictions.None)]
        [InlineData("$B$4:$B$5", FormatConditionType.CellValue, DataRestrictions.MultiReference)]
        [InlineData("[Other.xlsx]Sheet1!$A$1", FormatConditionType.Expression, DataRestrictions.ExternalReference)]
        [InlineData("{1,2}", FormatConditionType.Expression, DataRestrictions.ArrayOrUnion)]
        [InlineData("#REF!+1", FormatConditionType.Expression, DataRestrictions.ConstantError)]
        [InlineData("Budget*2", FormatConditionType.Expression, DataRestrictions.UndefiendName)]
        [InlineData("SUM(B4", FormatConditionType.Expression, DataRestrictions.Invalid)]
        public void FormulasAreCheckedAgainstTheRules(string formula, FormatConditionType type, DataRestrictions expected)
        {
            Worksheet sheet = EngineFiles.Open(EngineFiles.EventBudgetPath).ActiveSheet;
            Assert.Equal(expected, FormatConditions.GetDataRestriction(sheet, new Expression(formula), type));
        }
    }
}
