// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A named table style of a workbook.</summary>
    public partial interface ITableStyle
    {
        string Name { get; }

        string NameLocal { get; }

        bool BuiltIn { get; }

        TableStyleElements TableStyleElements { get; }

        ITableStyleElement this[TableStyleElementType elementType] { get; }

        void Delete();
    }
}
