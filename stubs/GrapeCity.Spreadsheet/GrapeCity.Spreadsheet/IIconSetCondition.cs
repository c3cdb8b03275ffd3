// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A rule that shows an icon by where a value falls among thresholds.</summary>
    public partial interface IIconSetCondition : IFormatCondition
    {
        /// <summary>Setting it gives one criterion per icon of the set, at even percent steps.</summary>
        IconSetType IconSet { get; set; }

        bool ReverseOrder { get; set; }

        bool ShowIconOnly { get; set; }

        /// <summary>One per icon from the lowest values up; the first one's threshold is not used.</summary>
        IconCriterion[] IconCriteria { get; }
    }
}
