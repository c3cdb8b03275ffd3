/*
 * Fills the year and decade pages of a GcDropDownCalendar: GenerateHeaderInfo gives the title text
 * and GenerateCalendarInfos the twelve cells. Both choose the page from the owner's DisplayMode,
 * and any mode other than Decade is treated as the year page. Each cell is made by CreateInfo,
 * which marks it out of range against the owner's MinDate and MaxDate and asks the owner whether
 * its span holds selected or highlighted days.
 */
using System;
using System.Globalization;
using GrapeCity.Windows.InputMan.Internal;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Builds what the year and decade pages of a drop-down calendar show: the header and twelve
    /// cells, the months of the year, or the ten years of the decade with one year either side.
    /// </summary>
    internal class CalendarButtonGenerator
    {
        internal const string YearHeaderFormat = "yyyy";
        private const int Cells = 12;

        private readonly GcDropDownCalendar _owner;

        public CalendarButtonGenerator(GcDropDownCalendar owner)
        {
            _owner = owner;
        }

        public HeaderInfo GenerateHeaderInfo(DateTime date)
        {
            CalendarMode mode = _owner.DisplayMode == CalendarMode.Decade ? CalendarMode.Decade : CalendarMode.Year;
            DateRange range = CalendarHelper.GetPeriodRange(date.Date, CalendarHelper.ToCalendarLevel(mode));
            string text;
            if (mode == CalendarMode.Year)
            {
                text = YearHeaderStr.GetText(date.Year, date.Month, YearHeaderFormat, mode, false);
            }
            else
            {
                text = YearHeaderStr.GetText(range.Start.Year, 1, YearHeaderFormat, mode, false) + "-" + YearHeaderStr.GetText(range.End.Year, 1, YearHeaderFormat, mode, false);
            }
            return new HeaderInfo(text);
        }

        /// <summary>
        /// Twelve cells in reading order; cells outside years 1 to 9999 get null.
        /// </summary>
        public CalendarInfo[] GenerateCalendarInfos(DateTime date)
        {
            CalendarInfo[] infos = new CalendarInfo[Cells];
            DateTime min = _owner.MinDate.Date;
            DateTime max = _owner.MaxDate.Date;
            if (_owner.DisplayMode == CalendarMode.Decade)
            {
                // Starts one year before the decade so that the first and last cells are the
                // neighbouring years: for 2024, 2024 - 4 - 1 = 2019, which gives cells 2019 to
                // 2030, with 2019 and 2030 flagged as trailing.
                int firstYear = date.Year - date.Year % 10 - 1;
                for (int i = 0; i < Cells; i++)
                {
                    int year = firstYear + i;
                    // DateTime cannot hold these years, so in the first decade the cells for years
                    // -1 and 0 stay null, and for 9995 the last cell, year 10000, stays null.
                    if (year < 1 || year > 9999)
                    {
                        continue;
                    }
                    DateTime start = new DateTime(year, 1, 1);
                    DateTime end = new DateTime(year, 12, 31);
                    infos[i] = CreateInfo(start, end, year.ToString(CultureInfo.CurrentCulture), i == 0 || i == Cells - 1, min, max);
                }
            }
            else
            {
                string[] names = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames;
                for (int i = 0; i < Cells; i++)
                {
                    DateTime start = new DateTime(date.Year, i + 1, 1);
                    DateTime end = new DateTime(date.Year, i + 1, DateTime.DaysInMonth(date.Year, i + 1));
                    infos[i] = CreateInfo(start, end, names[i], false, min, max);
                }
            }
            return infos;
        }

        private CalendarInfo CreateInfo(DateTime start, DateTime end, string text, bool trailing, DateTime min, DateTime max)
        {
            // A cell is out of range only when its whole span misses the limits, ending before
            // MinDate or starting after MaxDate; a year that overlaps either limit stays enabled.
            CalendarInfo info = new CalendarInfo(start, end, text, trailing, end < min || start > max);
            info.HasSelectedDays = _owner.IsSelectedDayInRange(start, end);
            info.HasHighlightedDays = _owner.IsHighlightedDate(start, end);
            return info;
        }
    }
}
