// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The conditional-format rules that touch a range; adding makes a rule for the range.</summary>
    public partial interface IFormatConditions : IEnumerable<IFormatCondition>
    {
        /// <summary>A CellValue rule (comparison with formula1, and formula2 for Between) or a SpecificText rule (cells containing formula1).</summary>
        IFormatCondition Add(FormatConditionType type, FormatConditionOperator op, string formula1, string formula2);

        IFormatCondition AddTimePeriod(TimePeriods timePeriod);

        /// <summary>The top 10 values, to be changed through the result.</summary>
        ITop10 AddTop10();

        IAboveAverage AddAboveAverage();

        /// <summary>Duplicate values, to be changed through the result.</summary>
        IUniqueValues AddUniqueValues();

        IIconSetCondition AddIconSetCondition();

        /// <summary>A colour scale of two or three colours.</summary>
        IColorScale AddColorScale(int colorScaleType);

        IDatabar AddDatabar();

        /// <summary>Takes every rule touching the range off the sheet.</summary>
        void Delete();
    }
}
