using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A named holiday the drop-down calendar marks.
    /// </summary>
    public interface IHoliday
    {
        string Name { get; }

        /// <summary>
        /// Whether the holiday falls on the date.
        /// </summary>
        bool IsHoliday(DateTime date);
    }
}
