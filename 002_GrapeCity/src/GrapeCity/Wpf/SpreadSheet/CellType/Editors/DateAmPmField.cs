/*
 * Makes the editable AM/PM part of a date-time input: an AmPmEditor entity holds the value, and a
 * two-choice list segment takes the typing.
 */
using System.Globalization;
using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// AM or PM, picked by the current culture's designators.
    /// </summary>
    public class DateAmPmField : DateInputField
    {
        internal override DateTimeEntity CreateEntity(DateTimeEditor model)
        {
            return new AmPmEditor(model);
        }

        internal override AbstractSegment CreateSegment(DateTimeEntity entity)
        {
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            // AM carries 0 and PM carries 1; the designators are read when the segment is made, so
            // a later culture change needs a new segment.
            return new ListSegment(new ListSegment.ChoiceItem[]
            {
                new ListSegment.ChoiceItem(format.AMDesignator, 0, null),
                new ListSegment.ChoiceItem(format.PMDesignator, 1, null),
            });
        }
    }
}
