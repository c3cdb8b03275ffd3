/*
 * Describes the month field of a date editor. For its pattern it creates the editing entity and
 * the segment the user works in: either a two-digit number bounded by the entity's range, or a
 * list of the current culture's month names. It also answers the drop-down interface by forwarding
 * to a list drop-down that is built the first time it is needed.
 */
using System.Globalization;
using System.Windows.Input;
using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The month, typed as a number or picked by its abbreviated or full name.
    /// </summary>
    public class DateMonthField : DateInputField, IDropDown
    {
        /// <summary>
        /// Opens or closes the list of months (Ctrl+Up, Ctrl+Down).
        /// </summary>
        internal static readonly RoutedCommand ToggleDropDownCommand = new RoutedCommand("ToggleMonthDropDown", typeof(DateMonthField));

        private readonly MonthPattern _pattern;
        private ChoiceListDropDown _dropDown;

        public DateMonthField()
            : this(MonthPattern.Number)
        {
        }

        public DateMonthField(MonthPattern pattern)
        {
            _pattern = pattern;
        }

        public MonthPattern Pattern
        {
            get { return _pattern; }
        }

        internal override DateTimeEntity CreateEntity(DateTimeEditor model)
        {
            return new MonthEditor(model, _pattern);
        }

        internal override AbstractSegment CreateSegment(DateTimeEntity entity)
        {
            if (_pattern == MonthPattern.Number)
            {
                // Two digits, limited to the entity's MinValue and MaxValue.
                return new IntegerSegment(2, entity.MinValue, entity.MaxValue);
            }
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            // Exactly twelve choices are built; a thirteenth month that a culture may name is not
            // offered.
            ListSegment.ChoiceItem[] items = new ListSegment.ChoiceItem[12];
            for (int month = 1; month <= 12; month++)
            {
                string name = _pattern == MonthPattern.MonthName ? format.GetMonthName(month) : format.GetAbbreviatedMonthName(month);
                // Each choice carries its month number as its value, so month 1's name goes to
                // index 0 with value 1.
                items[month - 1] = new ListSegment.ChoiceItem(name, month, null);
            }
            return new ListSegment(items);
        }

        bool IDropDown.AllowDropDownOpen
        {
            get { return DropDown.AllowDropDownOpen; }
        }

        bool IDropDown.AutoOpenDropDown
        {
            // The list never opens by itself; it opens only when asked.
            get { return false; }
        }

        bool IDropDown.IsDropDownOpen
        {
            get { return DropDown.IsOpen; }
            set { DropDown.IsOpen = value; }
        }

        private ChoiceListDropDown DropDown
        {
            // Created on first access, so a field whose list is never used never builds one.
            get { return _dropDown ?? (_dropDown = new ChoiceListDropDown(this)); }
        }
    }
}
