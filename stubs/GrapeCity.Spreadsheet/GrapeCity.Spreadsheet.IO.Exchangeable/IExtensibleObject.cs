// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet.IO.Exchangeable
{
    /// <summary>An engine object that carries extensions.</summary>
    public partial interface IExtensibleObject<T>
    {
        ExtensionCollection<T> Extensions { get; }
    }
}
