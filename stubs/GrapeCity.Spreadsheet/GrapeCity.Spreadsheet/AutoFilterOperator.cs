// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>How a filter column picks the rows it shows.</summary>
    public enum AutoFilterOperator
    {
        /// <summary>Rows whose cell shows one of the listed values.</summary>
        Values,
        /// <summary>Rows meeting both criteria (or the one given).</summary>
        And,
        /// <summary>Rows holding one of the largest numbers; the first criterion is how many.</summary>
        Top10Items,
        /// <summary>Rows holding a number above the column's average.</summary>
        AboveAverage,
        /// <summary>Rows holding a number below the column's average.</summary>
        BelowAverage,
        /// <summary>Rows whose cell has the fill given as the first criterion.</summary>
        CellColor,
        /// <summary>Rows whose cell has the font color given as the first criterion.</summary>
        FontColor,
    }
}
