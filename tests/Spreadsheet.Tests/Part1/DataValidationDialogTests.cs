/*
 * Exercises DataValidationRuleData as the data validation dialog uses it. Check returns an error
 * key or null. Create builds a command that the set's CommandManager runs, so it can be undone.
 * The constructor from a BuiltInDataValidation refills the dialog's fields. Rules are saved as
 * OpenXml, opened in a new set and checked through DataValidations.Execute. One test also reads
 * the sheet XML inside the package.
 */
using System.Globalization;
using System.IO;
using System.IO.Compression;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class DataValidationDialogTests
    {
        private static Worksheet Sheet(out WorkbookSet set)
        {
            set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            return (Worksheet)set.Workbooks.Add().ActiveSheet;
        }

        private static void Ok(WorkbookSet set, Worksheet sheet, DataValidationRuleData rule, Reference range)
        {
            // As the dialog's OK: the bounds are checked, then the rule goes on the selection.
            Assert.Null(rule.Check());
            Assert.True(set.CommandManager.Execute(rule.Create(sheet, new[] { range }), sheet.Workbook, true).Success);
        }

        [Fact]
        public void RulesSetInTheDialogHoldInTheFileOpenAgainInItAndClearAllTakesThemAway()
        {
            var sheet = Sheet(out var set);
            // The whole-number rule covers B2:B5 (rows 1–4, column 1) and the list covers C2
            // alone.
            Ok(set, sheet, new DataValidationRuleData { Type = DataValidationType.WholeNumber, Operator = DataValidationOperator.Between, Formula1 = "1", Formula2 = "10", ErrorTitle = "Number", ErrorMessage = "From 1 to 10." }, new Reference(1, 1, 4, 1));
            Ok(set, sheet, new DataValidationRuleData { Type = DataValidationType.List, Formula1 = "Red,Green,Blue", InputTitle = "Colour", InputMessage = "Pick one." }, new Reference(1, 2, 1, 2));

            var stream = new MemoryStream();
            Assert.True(sheet.Workbook.SaveAs(stream, FileFormat.OpenXml));
            stream.Position = 0;
            sheet = (Worksheet)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Open(stream, new ImportContext { Options = ImportOptions.Default }).ActiveSheet;

            // B3 refuses 50 with a Stop alert and takes 7; C2 offers its three colours and its message.
            Assert.False(sheet.DataValidations.Execute(2, 1, 50.0).IsValid);
            Assert.True(sheet.DataValidations.Execute(2, 1, 7.0).IsValid);
            var b3 = (BuiltInDataValidation)sheet.DataValidations[2, 1];
            // No alert style was set, so Stop is the default a saved and reopened rule carries.
            Assert.Equal((DataValidationErrorStyle.Stop, "From 1 to 10."), (b3.AlertStyle, b3.ErrorMessage));
            var c2 = (BuiltInDataValidation)sheet.DataValidations[1, 2];
            // The comma-separated source is split into three items. The dropdown and input prompt
            // are on without being set.
            Assert.Equal(new[] { "Red", "Green", "Blue" }, c2.GetListItems());
            Assert.Equal((true, true, "Pick one."), (c2.InCellDropdown, c2.ShowInput, c2.InputMessage));

            // Opened on B3, the dialog shows its rule.
            var shown = new DataValidationRuleData(b3);
            Assert.Equal((DataValidationType.WholeNumber, DataValidationOperator.Between, "1", "10"), (shown.Type, shown.Operator, shown.Formula1, shown.Formula2));
            Assert.Equal("Red,Green,Blue", new DataValidationRuleData(c2).Formula1);

            // Clear All and OK on B3 take its rule away; B2 keeps its own, and undo puts B3's back.
            var set2 = sheet.WorkbookSet;
            // Empty rule data is the dialog after Clear All. Applied to B3 alone, it splits
            // B2:B5's rule, so B2 keeps its rule.
            Ok(set2, sheet, new DataValidationRuleData(), new Reference(2, 1, 2, 1));
            Assert.Null(sheet.DataValidations[2, 1]);
            Assert.NotNull(sheet.DataValidations[1, 1]);
            // Undo restores B3's rule, so 50 is refused again.
            Assert.True(set2.CommandManager.Undo().Success);
            Assert.False(sheet.DataValidations.Execute(2, 1, 50.0).IsValid);
        }

        [Fact]
        public void BoundsThatAreNotOfTheKindAllowedAreRefused()
        {
            DataValidationRuleData Whole(string minimum, string maximum) => new DataValidationRuleData { Type = DataValidationType.WholeNumber, Operator = DataValidationOperator.Between, Formula1 = minimum, Formula2 = maximum };
            // Min "abc" is not a number and "1.5" is not whole. Min 10 above max 1 is refused.
            // Whitespace counts as empty. A formula bound such as =A1 passes Check unevaluated.
            // Text length cannot be negative. An empty list source is refused.
            Assert.Equal("InvalidValue", Whole("abc", "10").Check());
            Assert.Equal("InvalidValue", Whole("1.5", "10").Check());
            Assert.Equal("MinimumAboveMaximum", Whole("10", "1").Check());
            Assert.Equal("EmptyValue", Whole("1", " ").Check());
            Assert.Null(Whole("=A1", "10").Check());
            Assert.Equal("InvalidValue", new DataValidationRuleData { Type = DataValidationType.TextLength, Operator = DataValidationOperator.GreaterThan, Formula1 = "-1" }.Check());
            Assert.Equal("EmptyValue", new DataValidationRuleData { Type = DataValidationType.List, Formula1 = "" }.Check());
        }

        [Fact]
        public void FormulasAreWrittenAsTheFileKeepsThemAndStillCheckedAndValuesItCannotHoldAreRefused()
        {
            var sheet = Sheet(out var set);
            // A1=5 is the lower bound of B2's rule. A2 and A3 supply the list source for C2.
            sheet.Cells["A1:A3"].Value = new object[,] { { 5.0 }, { "Red" }, { "Blue" } };
            Ok(set, sheet, new DataValidationRuleData { Type = DataValidationType.WholeNumber, Operator = DataValidationOperator.Between, Formula1 = "=A1", Formula2 = "10" }, new Reference(1, 1, 1, 1));
            Ok(set, sheet, new DataValidationRuleData { Type = DataValidationType.List, Formula1 = "=$A$2:$A$3" }, new Reference(1, 2, 1, 2));

            // A rule's source, formula or value past the file's 255 characters is refused and changes nothing.
            var tooLong = new DataValidationRuleData { Type = DataValidationType.List, Formula1 = new string('x', 254) };
            Assert.Null(tooLong.Check());
            Assert.NotNull(set.CommandManager.Execute(tooLong.Create(sheet, new[] { new Reference(1, 2, 1, 2) }), sheet.Workbook, true).CustomData);
            Assert.Equal("=$A$2:$A$3", ((BuiltInDataValidation)sheet.DataValidations[1, 2]).Formula1);

            var stream = new MemoryStream();
            Assert.True(sheet.Workbook.SaveAs(stream, FileFormat.OpenXml));
            stream.Position = 0;
            // ZipArchive disposes its stream by default. Reading from a copy of the bytes leaves
            // stream open for the Open call below.
            using (var zip = new ZipArchive(new MemoryStream(stream.ToArray())))
            {
                string xml = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()).ReadToEnd();
                // The package stores formulas without their leading =.
                Assert.Contains("formula1>A1<", xml);
                Assert.Contains("formula1>$A$2:$A$3<", xml);
            }
            sheet = (Worksheet)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Open(stream, new ImportContext { Options = ImportOptions.Default }).ActiveSheet;

            // B2's lower bound is =A1, which is 5. So 3 is refused and 7 is taken.
            Assert.False(sheet.DataValidations.Execute(1, 1, 3.0).IsValid);
            Assert.True(sheet.DataValidations.Execute(1, 1, 7.0).IsValid);
            var c2 = (BuiltInDataValidation)sheet.DataValidations[1, 2];
            // The range source A2:A3 yields its cells' values as the list.
            Assert.Equal(new[] { "Red", "Blue" }, c2.GetListItems());
            // Reopened rules show their formulas with = again, as they were typed.
            Assert.Equal(("=A1", "=$A$2:$A$3"), (new DataValidationRuleData((BuiltInDataValidation)sheet.DataValidations[1, 1]).Formula1, new DataValidationRuleData(c2).Formula1));
        }

        [Fact]
        public void DatesAndTimesAreKeptAsNumbersAndShownAsTyped()
        {
            // Date and time text in the dialog is read with the current culture. It is set to
            // invariant, month first, for this test and restored in finally so other tests keep
            // theirs.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var sheet = Sheet(out var set);
                var dates = new DataValidationRuleData { Type = DataValidationType.Date, Operator = DataValidationOperator.Between, Formula1 = "01/31/2024", Formula2 = "01/01/2024" };
                // 31 January as minimum and 1 January as maximum gives MinimumAboveMaximum.
                Assert.Equal("MinimumAboveMaximum", dates.Check());
                dates.Formula2 = "12/31/2024";
                Ok(set, sheet, dates, new Reference(0, 0, 0, 0));
                Ok(set, sheet, new DataValidationRuleData { Type = DataValidationType.Time, Operator = DataValidationOperator.LessThan, Formula1 = "12:00" }, new Reference(0, 1, 0, 1));

                var date = (BuiltInDataValidation)sheet.DataValidations[0, 0];
                // Dates are stored as serial numbers, yet a date value in between is accepted. The
                // dialog shows the stored number as the date text typed.
                Assert.Equal(("45322", "45657"), (date.Formula1, date.Formula2));
                Assert.True(sheet.DataValidations.Execute(0, 0, new System.DateTime(2024, 6, 1)).IsValid);
                Assert.Equal("01/31/2024", new DataValidationRuleData(date).Formula1);
                var time = (BuiltInDataValidation)sheet.DataValidations[0, 1];
                // 12:00 is half a day, stored as 0.5, and shown back with seconds as 12:00:00.
                Assert.Equal(("0.5", "12:00:00"), (time.Formula1, new DataValidationRuleData(time).Formula1));

                // A number before the first date opens as it is.
                Ok(set, sheet, new DataValidationRuleData { Type = DataValidationType.Date, Operator = DataValidationOperator.GreaterThan, Formula1 = "-700000" }, new Reference(0, 2, 0, 2));
                Assert.Equal("-700000", new DataValidationRuleData((BuiltInDataValidation)sheet.DataValidations[0, 2]).Formula1);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
