// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A header or footer strip of a worksheet, with cells of its own.</summary>
    public partial class SubWorksheet : Worksheet
    {
        private readonly Worksheet _owner;
        private readonly WorksheetSubType _subType;

        internal SubWorksheet(Worksheet owner, WorksheetSubType subType, int rowCount, int columnCount)
            : base(owner.Name + "_" + subType, WorksheetType.SubWorksheet, owner.Factory)
        {
            _owner = owner;
            _subType = subType;
            RowCount = rowCount;
            ColumnCount = columnCount;
            Visible = true;
        }

        public Worksheet Owner
        {
            get { return _owner; }
        }

        public override WorksheetSubType SubType
        {
            get { return _subType; }
        }

        public override Workbook Workbook
        {
            get { return _owner.Workbook; }
        }

        public bool Visible { get; set; }
    }
}
