// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Spreadsheet.UI;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>The kinds of change a command reports in its result's ActionCategory, as combinations of view categories.</summary>
    public static partial class CommandCategory
    {
        /// <summary>Cell values or formulas changed.</summary>
        public const ActionCategory Content = ActionCategory.Data;
    }
}
