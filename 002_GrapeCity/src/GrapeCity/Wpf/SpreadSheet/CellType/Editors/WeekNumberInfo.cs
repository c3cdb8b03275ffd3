using System.Globalization;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The week of the year shown beside one row of a month page.
    /// </summary>
    public class WeekNumberInfo
    {
        private readonly int _weekNumber;

        public WeekNumberInfo(int weekNumber)
        {
            _weekNumber = weekNumber;
        }

        public int WeekNumber
        {
            get { return _weekNumber; }
        }

        public override string ToString()
        {
            return _weekNumber.ToString(CultureInfo.CurrentCulture);
        }
    }
}
