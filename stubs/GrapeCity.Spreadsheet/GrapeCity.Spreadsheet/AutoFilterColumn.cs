// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>One column of a filter, counted from the filter's first column.</summary>
    public partial class AutoFilterColumn
    {
        private readonly AutoFilter _filter;
        private readonly int _index;

        internal AutoFilterColumn(AutoFilter filter, int index)
        {
            _filter = filter;
            _index = index;
        }

        /// <summary>The criterion set on the column, or null when it filters nothing.</summary>
        public ColumnFilter ActiveFilter
        {
            get { return _filter.GetColumnFilter(_index); }
        }

        /// <summary>
        /// The distinct contents of the column's data rows (hidden rows too when includeHidden), at
        /// most maximum values.
        /// </summary>
        public FilterData GetFilterData(bool includeHidden, int maximum)
        {
            var range = _filter.Range;
            var sheet = _filter.Worksheet;
            var texts = new List<string>();
            var dates = new List<DateTime>();
            var fills = new List<Fill>();
            var colors = new List<Color>();
            int numbers = 0, dateCount = 0, textCount = 0;
            bool noFill = false, autoColor = false;
            for (int row = range.Row + 1; row <= range.Row2; row++)
            {
                if (!includeHidden && sheet.Xl.Row(row + 1).IsHidden)
                {
                    continue;
                }
                var cell = sheet.Xl.Cell(row + 1, range.Column + _index + 1);
                var value = cell.Value;
                if (value.IsDateTime)
                {
                    dateCount++;
                    if (!dates.Contains(value.GetDateTime().Date)) dates.Add(value.GetDateTime().Date);
                }
                else if (value.IsNumber)
                {
                    numbers++;
                }
                else if (!value.IsBlank)
                {
                    textCount++;
                }
                var text = NumberFormatter.CellText(cell);
                if (texts.Count < maximum && !texts.Contains(text))
                {
                    texts.Add(text);
                }
                var fill = XlStyles.ToFill(cell.Style.Fill);
                if (fill.IsNoFill()) noFill = true;
                else if (!fills.Contains(fill)) fills.Add(fill);
                var color = FontColorOf(cell);
                if (color.IsAutoColor()) autoColor = true;
                else if (!colors.Contains(color)) colors.Add(color);
            }
            if (noFill) fills.Add(Fill.NoFill);
            if (autoColor) colors.Add(Color.Auto);
            var type = dateCount >= numbers && dateCount >= textCount && dateCount > 0 ? FilterDataType.DateTime
                : numbers >= textCount && numbers > 0 ? FilterDataType.Number : FilterDataType.Text;
            // In this stub, Icons is always empty, even when the column's cells show icon-set
            // icons, so no icon is ever offered to filter by; a real filter lists those icons.
            return new FilterData
            {
                Type = type,
                Values = texts.OrderBy(t => t.Length == 0).ThenBy(t => t, StringComparer.CurrentCulture).ToArray(),
                DateValues = dates.OrderBy(d => d).ToArray(),
                Fills = fills.ToArray(),
                FontColors = colors.ToArray(),
                Icons = new CfIcon[0],
            };
        }

        /// <summary>The cell's font color; an undefined color or plain dark text counts as automatic.</summary>
        internal static Color FontColorOf(IXLCell cell)
        {
            var color = XlStyles.ToColor(cell.Style.Font.FontColor);
            if (color.IsNoDefinedColor() || (color.Type == ColorType.Theme && color.Index == (int)GrapeCity.Core.ThemeColors.Dark1 && color.Tint == 0))
            {
                return Color.Auto;
            }
            return color;
        }
    }
}
