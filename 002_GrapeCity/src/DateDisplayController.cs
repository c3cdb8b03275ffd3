/*
 * Builds date display fields for a date fields editor and decides whether an era must be shown for
 * a value outside the current calendar's supported range. ApplyDateText parses a format into a
 * private field collection, attaches each field to the editor and joins the field texts. While it
 * runs, isParsing makes NeedsEraDisplay check that private collection instead of the control's
 * DisplayFields. Parsed fields are cached per format string, so repeating a format only refreshes
 * field text. SetPreviousDateFields stores an earlier field set that NeedsEraDisplay consults
 * outside parsing.
 */
using System;
using System.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class DateDisplayController : DisplayFieldHolder
{
    /// <summary>
    /// Earlier field set stored by SetPreviousDateFields; outside parsing it can override an era
    /// decision made from the current DisplayFields.
    /// </summary>
    private DateDisplayFieldCollection? _previousDateFields;
    /// <summary>
    /// True only while ApplyDateText runs, because its finally block resets it; it selects which
    /// field collection NeedsEraDisplay checks.
    /// </summary>
    internal bool isParsing;
    /// <summary>
    /// Format last parsed by ApplyDateText; starts null, so the first call with a non-null format
    /// always parses.
    /// </summary>
    private string? _lastDateFormat;
    private DateDisplayFieldCollection _dateFields = new(new DateDisplayFieldSet());

    internal DateDisplayController(DateFieldsEditor owner)
        : base(owner)
    {
        owner.ValueHolder.ValueChanged += new EventHandler(this.OnValueChanged);
    }

    public DateTimeEditor DateValue => ((DateFieldsEditor)Owner).ValueHolder;

    /// <summary>
    /// Returns true only for a value outside CalendarProvider.Current's supported range; a null or
    /// in-range value gives false. An era is needed when the checked field set has an era or
    /// era-year field, or has no fields and the value's calendar type is JapaneseCalendar.
    /// </summary>
    public bool NeedsEraDisplay
    {
        get
        {
            if (isParsing)
            {
                if (DateValue != null)
                {
                    DateTime? value = DateValue.Value;
                    if (value.HasValue && (value.GetValueOrDefault() < CalendarProvider.Current.MinSupportedDateTime || value.GetValueOrDefault() > CalendarProvider.Current.MaxSupportedDateTime))
                    {
                        DateDisplayFieldCollection? dateDisplayFieldCollection = _dateFields;
                        if (dateDisplayFieldCollection != null)
                        {
                            return dateDisplayFieldCollection.ContainsField<DateEraDisplayField>() || dateDisplayFieldCollection.ContainsField<DateEraYearDisplayField>() || dateDisplayFieldCollection.Count <= 0 && DateValue.CalendarType == typeof(JapaneseCalendar);
                        }
                        return DateValue.CalendarType == typeof(JapaneseCalendar);
                    }
                }
            }
            else if (DateValue != null)
            {
                DateTime? value = DateValue.Value;
                if (value.HasValue && (value.GetValueOrDefault() < CalendarProvider.Current.MinSupportedDateTime || value.GetValueOrDefault() > CalendarProvider.Current.MaxSupportedDateTime))
                {
                    // When DisplayFields is not a DateDisplayFieldCollection, including when it is
                    // null, the answer rests on the calendar type alone.
                    if (DisplayFields is DateDisplayFieldCollection dateDisplayFieldCollection2)
                    {
                        bool flag = dateDisplayFieldCollection2.ContainsField<DateEraDisplayField>() || dateDisplayFieldCollection2.ContainsField<DateEraYearDisplayField>() || DisplayFields.Count <= 0 && DateValue.CalendarType == typeof(JapaneseCalendar);
                        if (flag)
                        {
                            // The previous set is consulted only after the current fields call for
                            // an era, so it can turn true into false but never false into true.
                            if (_previousDateFields != null)
                            {
                                return _previousDateFields.ContainsField<DateEraDisplayField>() || _previousDateFields.ContainsField<DateEraYearDisplayField>() || _previousDateFields.Count <= 0 && DateValue.CalendarType == typeof(JapaneseCalendar);
                            }
                            return flag;
                        }
                    }
                    else
                    {
                        return DateValue.CalendarType == typeof(JapaneseCalendar);
                    }
                }
            }
            return false;
        }
    }

    internal override FieldCollection DisplayFields
    {
        get
        {
            // Null when the owner's UI scope is not a GcDateTime or has no DisplayFieldSet.
            if (Owner.UiScope is GcDateTime gcDateTime && gcDateTime.DisplayFieldSet != null)
            {
                return gcDateTime.DisplayFieldSet.DisplayFields;
            }
            return null!;
        }
    }

    /// <summary>
    /// A null argument first empties the stored collection and then drops it; a non-null argument
    /// simply replaces the reference.
    /// </summary>
    internal void SetPreviousDateFields(DateDisplayFieldCollection? membersOfFormatSolution)
    {
        if (membersOfFormatSolution == null && _previousDateFields != null)
        {
            // Clear empties the object that was passed in earlier, so any other holder of that
            // collection sees it emptied too.
            _previousDateFields.Clear();
            _previousDateFields = null;
        }
        else
        {
            _previousDateFields = membersOfFormatSolution;
        }
    }

    private void OnValueChanged(object? sender, EventArgs e)
    {
    }

    public string ApplyDateText(string formatSolution)
    {
        isParsing = true;
        try
        {
            StringBuilder stringBuilder;
            if (formatSolution != _lastDateFormat)
            {
                _lastDateFormat = formatSolution;
                // Before the old fields are dropped, each input field's local PromptChar value is
                // removed so the property goes back to its default.
                for (int i = 0; i < _dateFields.Count; i++)
                {
                    if (_dateFields[i] is DateInputDisplayField dateInputDisplayField)
                    {
                        dateInputDisplayField.ClearValue(DateInputDisplayField.PromptCharProperty);
                    }
                }
                _dateFields.Clear();
                DateDisplayField[] array = DateFormatParser.ParseDateFormat(formatSolution);
                if (array != null && array.Length != 0)
                {
                    for (int j = 0; j < array.Length; j++)
                    {
                        // Each parsed field is attached to the owner and marked as an alternate
                        // field before it joins the collection.
                        array[j].Attach(Owner);
                        array[j].IsAlternateField = true;
                        _dateFields.Add(array[j]);
                    }
                }
            }
            // Runs on every call, cached or not, so the text follows the current value; for
            // example, fields whose texts are "A", "-" and "B" give "A-B".
            stringBuilder = new StringBuilder();
            for (int k = 0; k < _dateFields.Count; k++)
            {
                _dateFields[k].UpdateFieldText();
                stringBuilder.Append(_dateFields[k].FieldText);
            }
            return stringBuilder.ToString();
        }
        finally
        {
            // Resetting in finally means an exception from parsing or formatting cannot leave
            // NeedsEraDisplay reading the parse-time collection.
            isParsing = false;
        }
    }
}
