// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The distinct contents of a filter column: texts, dates, fills, font colors and icons.</summary>
    public partial struct FilterData
    {
        public FilterDataType Type { get; set; }

        /// <summary>Distinct values as shown, in order; an empty string stands for blanks.</summary>
        public string[] Values { get; set; }

        public DateTime[] DateValues { get; set; }

        /// <summary>Distinct cell fills; a cell without fill comes last as NoFill.</summary>
        public Fill[] Fills { get; set; }

        /// <summary>Distinct font colors; automatic comes last.</summary>
        public Color[] FontColors { get; set; }

        public CfIcon[] Icons { get; set; }
    }
}
