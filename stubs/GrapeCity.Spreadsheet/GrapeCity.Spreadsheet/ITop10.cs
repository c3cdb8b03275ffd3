// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A rule on the highest or lowest values: Rank cells, or Rank percent of them.</summary>
    public partial interface ITop10 : IFormatCondition
    {
        TopBottom TopBottom { get; set; }

        int Rank { get; set; }

        bool Percent { get; set; }
    }
}
