// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The validation rules of a sheet, kept in its ClosedXML worksheet (so they are read and saved with the file).</summary>
    public partial class DataValidations : ConditionalObjects<DataValidator, DataValidation, DataValidationExecutedResult>
    {
        private readonly Worksheet _sheet;

        internal DataValidations(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public override DataValidation this[int row, int column]
        {
            get
            {
                IXLDataValidation rule = _sheet.Xl.DataValidations.GetAllInRange(_sheet.Xl.Cell(row + 1, column + 1).AsRange().RangeAddress).FirstOrDefault();
                return rule == null ? null : new BuiltInDataValidation(_sheet, rule);
            }
        }

        /// <summary>Valid when the cell has no rule, or the value keeps to it.</summary>
        public override DataValidationExecutedResult Execute(int row, int column, object value)
        {
            var validation = this[row, column] as BuiltInDataValidation;
            return new DataValidationExecutedResult(validation == null || new DataValidator(validation).IsValid(row, column, value));
        }
    }
}
