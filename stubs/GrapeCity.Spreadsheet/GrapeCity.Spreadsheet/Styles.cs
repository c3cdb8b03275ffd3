// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The named cell styles of a workbook.</summary>
    public partial class Styles
    {
        private readonly Workbook _workbook;

        public Styles(Workbook workbook)
        {
            _workbook = workbook;
        }

        public Workbook Workbook
        {
            get { return _workbook; }
        }

        /// <summary>Width in pixels of the row header when nothing else decides it.</summary>
        protected virtual int GetDefaultRowHeaderWidth()
        {
            return 35;
        }
    }
}
