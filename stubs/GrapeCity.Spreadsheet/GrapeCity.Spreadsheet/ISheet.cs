// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    public partial interface ISheet
    {
        string Name { get; set; }

        int Index { get; }

        IWorkbook Workbook { get; }

        /// <summary>Protects the sheet; a null or empty password protects it without one.</summary>
        void Protect(string password);

        /// <summary>Removes protection; false when the password does not match.</summary>
        bool Unprotect(string password);

        void Activate();
    }
}
