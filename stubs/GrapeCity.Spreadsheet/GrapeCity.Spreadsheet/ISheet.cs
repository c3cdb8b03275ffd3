// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    public partial interface ISheet
    {
        IWorkbook Workbook { get; }

        /// <summary>Protects the sheet; a null or empty password protects it without one.</summary>
        void Protect(string password);

        void Activate();
    }
}
