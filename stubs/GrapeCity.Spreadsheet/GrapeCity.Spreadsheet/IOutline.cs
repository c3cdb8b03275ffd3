// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>Where the summary rows and columns of outline groups sit.</summary>
    public partial interface IOutline
    {
        SummaryRow SummaryRow { get; }

        SummaryColumn SummaryColumn { get; }
    }
}
