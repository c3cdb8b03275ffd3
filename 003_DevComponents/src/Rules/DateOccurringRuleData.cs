using DateOccurrence = GrapeCity.Spreadsheet.TimePeriods;

/// <summary>
/// A rule that formats dates falling in a period; DateString is the period.
/// </summary>
internal class DateOccurringRuleData : RuleOwner
{
    public DateOccurringRuleData(DateOccurrence period)
    {
        DateString = period;
    }

    public DateOccurrence DateString { get; set; }
}
